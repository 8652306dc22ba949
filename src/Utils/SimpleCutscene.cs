/*
 * Runs a camera cutscene that orbits a pivot transform around a look-at target. Init captures the
 * camera and pivot, snaps the pivot to 1.5 units above the ground beneath it, and can disable the
 * player. Each Update rotates the pivot, raises or lowers it based on sphere casts against
 * raycastMask, aims it at the target and copies its pose to the camera. When the accumulated time
 * reaches duration, StopCutscene notifies the listener, re-enables the player and clears state,
 * which halts Update. Awake overwrites the static instance, so the most recently awakened
 * component is the one it refers to.
 */
using UnityEngine;

namespace Utils
{
    public class SimpleCutscene : MonoBehaviour
    {
        public static SimpleCutscene instance;
        public ICutscene listener;

        private Camera cam;

        private Transform lookAt;
        private Transform camPos;

        private Vector3 cameraRotDirection;

        float duration;
        float speed;
        float currentDuration;
        bool isInitialized;

        Vector3 startingPos;
        Vector3 rayOrigin;
        private float heightDifference;

        [SerializeField]      
        private LayerMask raycastMask;

        /// <summary>
        /// Length of the sideways probe. It grows by detectionStep on each blocked frame, stays
        /// below maxDetectionDistance, and goes back to the value saved in tempDetectionDistance
        /// once the path is clear.
        /// </summary>
        private float detectionDistance = 4;
        private float maxDetectionDistance = 8;
        private float detectionStep = 0.2f;
        private float maxHeight;
        private float tempDetectionDistance;

        private void Awake()
        {
            SimpleCutscene.instance = this;
        }

        /// <summary>
        /// Only the sign of direction matters: a positive value orbits around world up, and zero or
        /// a negative value orbits around down. The player is locked only when both a listener and
        /// PlayerActivator.instance exist, the same condition StopCutscene uses to unlock.
        /// </summary>
        public void Init(Camera cam, Transform lookAt, Transform camPos, ICutscene listener, float duration, float speed, float direction, float maxHeight = 3)
        {
            //Set Values
            this.cam = cam;
            // Detaches the camera so that the world pose written each frame is not moved by a
            // former parent.
            this.cam.transform.SetParent(null);
            
            this.lookAt = lookAt;
            this.camPos = camPos;

            this.listener = listener;
            this.duration = duration;
            this.currentDuration = 0;
            this.speed = speed;

            cameraRotDirection = direction > 0 ? Vector3.up : Vector3.down;
            this.tempDetectionDistance = detectionDistance;

            this.maxHeight = maxHeight;

            // Recorded before the ground snap below, so later height checks use the pivot's
            // original height.
            startingPos = camPos.position;

            if (listener != null && PlayerActivator.instance != null)
            {
                LockPlayerInteractions();
            }

            // Casts down from 1000 units above the start over exactly those 1000 units, so it
            // finds ground only between that height and startingPos.
            if (Physics.Raycast(startingPos + Vector3.up * 1000f, Vector3.down, out RaycastHit hit, Vector3.Distance(startingPos, startingPos + Vector3.up * 1000f), (int)raycastMask))
            {
                this.camPos.position = hit.point + Vector3.up * 1.5f;
            }

            this.isInitialized = true;
        }

        private void Deinitialize()
        {
            cam = null;
            lookAt = null;
            camPos = null;
            listener = null;
            this.duration = 0;
            this.speed = 0;
            this.maxHeight = 0;
            this.isInitialized = false;
        }

        public void LockPlayerInteractions()
        {
            PlayerActivator.instance.DeactivatePlayer();
        }

        public void UnlockPlayerInteractions()
        {
            PlayerActivator.instance.ActivatePlayer();
        }

        public void Update()
        {
            if (isInitialized == false)
            {
                return;
            }

            ProceedCameraMove();
        }

        public void ProceedCameraMove()
        {
            if (isInitialized == false)
            {
                Debug.Log("SimpleCutscene :: ProceedCameraMove() - <color=red>Movement not initialized</color>");
                return;
            }

            this.CheckCameraCollisionsWithObjects();

            this.camPos.LookAt(lookAt.position);

            this.cam.transform.position = this.camPos.position;
            this.cam.transform.rotation = this.camPos.rotation;

            currentDuration += Time.deltaTime;
            // The last pose is applied before stopping. A duration of 0 ends the cutscene on the
            // first frame.
            if (currentDuration >= duration)
            {
                StopCutscene();
            }
        }

        public void StopCutscene()
        {
            if (listener != null)
            {
                listener.OnCutsceneFinished();
                if (PlayerActivator.instance != null)
                {
                    UnlockPlayerInteractions();
                }
            }

            // Clears isInitialized, so later Update calls return immediately.
            Deinitialize();
        }

        private void CheckCameraCollisionsWithObjects()
        {
            // RotateAround takes degrees, so speed is in degrees per second. For example, speed 30
            // at 60 fps turns about 0.5 degrees per frame.
            camPos.RotateAround(lookAt.position, cameraRotDirection, Time.deltaTime * speed);

            rayOrigin = camPos.position + Vector3.up * 1000f;

            // The first cast drops a 1.5-radius sphere from 1000 units above the pivot down to it
            // to find geometry overhead. The second looks sideways along the direction of travel
            // within detectionDistance. Because of short-circuiting, the side cast runs only when
            // the first one misses, and hit is then left empty.
            if (Physics.SphereCast(rayOrigin, 1.5f, Vector3.down, out RaycastHit hit, Vector3.Distance(camPos.position, rayOrigin), (int)raycastMask) ||
                Physics.SphereCast(camPos.position, 1.5f, cameraRotDirection.y * -camPos.transform.right, out RaycastHit rightHit, detectionDistance, 
                (int)raycastMask))
            {
                // Tilts the pivot around its own right axis at half the orbit speed to move the
                // camera past the obstacle.
                camPos.RotateAround(lookAt.position, camPos.transform.right, Time.deltaTime * (speed /2)) ;

                // Starting at 4 with steps of 0.2, the probe reaches about 7.8 and then holds
                // there, because reaching 8 subtracts the step again.
                detectionDistance += detectionStep;
                if (detectionDistance >= maxDetectionDistance)
                {
                    detectionDistance -= detectionStep;
                }

                // Only the side cast hit, so there is no ground point to measure the height
                // against.
                if (hit.collider == null)
                {
                    return;
                }

                heightDifference = Mathf.Abs(hit.point.y - camPos.position.y);

                // If the pivot is too far from the surface below, the orbit direction reverses,
                // which also flips the direction of the side probe.
                if (heightDifference > maxHeight)
                {
                    cameraRotDirection *= -1;
                    return;
                }
            }
            else 
            {
                // On a clear frame, if the pivot is more than 1 unit above its start height and a
                // radius-3 sphere overlaps nothing on any layer, the pivot tilts back down at full
                // speed. The test point is lerped toward the start height by 2*deltaTime, which is
                // about 3% at 60 fps.
                if(camPos.position.y > startingPos.y + 1f && Physics.OverlapSphere(Vector3.Lerp(camPos.position, new Vector3(camPos.position.x, this.startingPos.y, camPos.position.z), 2 * Time.deltaTime), 3).Length == 0)
                {
                    camPos.RotateAround(lookAt.position, -camPos.transform.right, Time.deltaTime * speed);
                    detectionDistance = tempDetectionDistance;
                    return;
                }
                

                detectionDistance = tempDetectionDistance;
            }
        }
    }
}
