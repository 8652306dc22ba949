/*
 * Moves a vehicle's rigidbody in special cases. It rights the vehicle when it is enabled tilted
 * past a threshold, parks it far below the map when it is hidden, drops it onto ground ahead of
 * the camera, and lets it be entered again after a crash once a delay has passed. Every move goes
 * through the LightVehicleEnabler on the same object, which is fetched lazily. Only one post-crash
 * coroutine may be pending at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.Rover;
using UnityEngine;

[RequireComponent(typeof(LightVehicleEnabler))]
public class LightVehicleTeleporter : MonoBehaviour
{
    [Tooltip("Angle threhsold at which vehicle rotation will be adjusted after EnableVehicle()")]
    [SerializeField] private float tiltAngleThreshold = 90f;
    [SerializeField] private Vector3 teleportVehicleRotation = new Vector3(0f, 0f, 0f);
    [SerializeField] private Vector3 teleportVehiclePositionShift = new Vector3(0f, 3f, 0f);
    [SerializeField] private float stopVehicleWithDelayAfterCrash = 3f;
    [SerializeField] private bool doRepositionOnEnable = true;
    [Header("Hidden")]
    [SerializeField] private Vector3 hiddenPosition = new Vector3(0f, -9999f, 0f);
    [SerializeField] private Vector3 hiddenRotation = new Vector3(0f, 0f, 0f);
    [Header("SpawnVehicleOn")]
    [SerializeField] private List<string> canSpawnRayLayersToDetect = new List<string>(){ "MapMagic" };

    private LightVehicleEnabler enabler;
    /// <summary>
    /// Caches the sibling enabler on first use; RequireComponent ensures the object has one.
    /// </summary>
    private LightVehicleEnabler Enabler
    {
        get
        {
            if(enabler == null)
            {
                enabler = GetComponent<LightVehicleEnabler>();
            }
            return enabler;
        }
    }
    private Coroutine positionAfterCrashCoroutine;

    public void AdjustPositionAndRotationOnVehicleEnable()
    {
        if (!doRepositionOnEnable)
        {
            return;
        }

        // Compares the up axis of the grounded-ray origin with world up. With the default
        // threshold of 90, a vehicle lying exactly on its side is left alone, while one tilted
        // further is lifted by the shift (3 units up by default) and given the fixed rotation.
        if (Vector3.Angle(Enabler.isGroundedRayOrigin.up, Vector3.up) > tiltAngleThreshold)
        {
            Enabler.VehicleRigidbody.transform.position += teleportVehiclePositionShift;
            Enabler.VehicleRigidbody.transform.rotation = Quaternion.Euler(teleportVehicleRotation);
        }
    }

    public void HideVehicle()
    {
        // Hiding is refused while the player is inside or while physics still drives the body, so
        // only a parked, kinematic vehicle is moved to the hidden spot.
        if (!Enabler.VehicleRigidbody.isKinematic || Enabler.isInside)
        {
            throw new System.Exception("Cannot hide a vehicle that is active or non-kinematic.");
        }
        Enabler.VehicleRigidbody.transform.position = hiddenPosition;
        Enabler.VehicleRigidbody.transform.rotation = Quaternion.Euler(hiddenRotation);
    }

    public void SpawnVehicleInFrontOfPlayer()
    {
        var cameraTransform = Camera.main.transform;
        // The point 10 units ahead of the camera is raised to a height of 99999, so the downward
        // ray starts above the terrain.
        var spawnPosression = cameraTransform.forward * 10f + cameraTransform.position;

        spawnPosression = new Vector3(spawnPosression.x, 99999f, spawnPosression.z);
        Ray ray = new Ray(spawnPosression, -Vector3.up);
        var found = false;
        Vector3 hitPoint = new Vector3();

        // Layers are tried in list order, and the first layer the ray hits decides the spawn
        // point.
        foreach (var layerToCheck in canSpawnRayLayersToDetect)
        {
            if(Physics.Raycast(ray.origin, ray.direction, out RaycastHit hitInfo, float.PositiveInfinity, 1 << LayerMask.NameToLayer(layerToCheck)))
            {
                hitPoint = hitInfo.point;
                found = true;
                break;
            }

            
        }

        if (!found)
        {
            Debug.LogError("=== Vehicle cannot be spawned here, look for an appropriate ground layer.");
            return;
        }

        Enabler.VehicleRigidbody.position = hitPoint + teleportVehiclePositionShift;
        Enabler.VehicleRigidbody.transform.rotation = Quaternion.Euler(teleportVehicleRotation);
    }

    public void PositionAfterCrash()
    {
        // A second call while the delay is pending throws. The field is cleared only at the end of
        // the coroutine.
        if (positionAfterCrashCoroutine != null)
        {
            throw new System.Exception("Coroutine already started.");
        }
        positionAfterCrashCoroutine = StartCoroutine(PositionAfterCrashCoroutine());
    }

    IEnumerator PositionAfterCrashCoroutine()
    {
        // Entry is blocked for the delay. After that, collisions between the local player and the
        // vehicle colliders are turned back on, and the body becomes kinematic again unless it is
        // attached to another vehicle.
        Enabler.CanLightVehicleBeEnabled = false;
        yield return new WaitForSeconds(stopVehicleWithDelayAfterCrash);
        var localPlayerCollider = UltimateSurvival.GameController.LocalPlayer.GetComponent<Collider>();
        foreach (var coll in Enabler.VehicleColliders)
        {
            Physics.IgnoreCollision(localPlayerCollider, coll, false);
        }
        if (!Enabler.IsAttachedToAnotherVehicle)
        {
            Enabler.SetVehicleRigidbodyKinematicCarryingRigidbodies(true);
        }
        Enabler.CanLightVehicleBeEnabled = true;
        positionAfterCrashCoroutine = null;
    }
}
