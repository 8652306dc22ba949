/*
 * Scene component holding the cable for a pickup tutorial step; it can replace that cable with the
 * first drag cable found around the local player's ray origin.
 */
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class TutorialPickupCableSupporter : MonoBehaviour
{
    public Transform cableTransform;

    public BuildingCable cable;

    
    private void Start()
    {
        // Read once from the inspector-set transform, so a cable found later by FindCable does not
        // update this field.
        cable = cableTransform.GetComponent<BuildingCable>();
    }


    public void FindCable(float searchRadius)
    {
        var sphereOverlapResult =
            Physics.OverlapSphere(GameController.LocalPlayer.GetComponent<RaycastManagerFromObj>().fromObj.position, searchRadius);

        var foundCollider = sphereOverlapResult.Where(collider => collider.GetComponent<PowerDragCable>() != null).FirstOrDefault();

        if (foundCollider != null)
        {
            cableTransform = foundCollider.transform;
            return;
        }
    }
}
