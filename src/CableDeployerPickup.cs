/*
 * Spawns the cable prefab at this object's position, rotated like the local player, and sets its
 * building cable to placed.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class CableDeployerPickup : MonoBehaviour
{
    public GameObject cablePrefab;
    void Start()
    {
        var cable = Instantiate(cablePrefab, transform.position, GameController.LocalPlayer.transform.rotation).GetComponent<BuildingCable>();
        cable.SetState(PieceState.Placed, false, false);
    }
}
