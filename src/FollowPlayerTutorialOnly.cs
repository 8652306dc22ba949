/*
 * Keeps this object at the local player's position plus a fixed offset, finding the player once in
 * Start and moving after other updates in LateUpdate.
 */
using UltimateSurvival;
using UnityEngine;

public class FollowPlayerTutorialOnly : MonoBehaviour
{
    [SerializeField]
    private Transform target;
    [SerializeField]
    private Vector3 offset;

    private void Start() => target = GameController.LocalPlayer.transform;

    private void LateUpdate() => transform.position = target.transform.position + offset;
}
