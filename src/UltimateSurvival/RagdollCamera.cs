/*
 * Moves a camera after a ragdolled body. Each frame it turns toward the body, eases toward a
 * travel point above it and steers around obstacles. Once it settles or a timer runs out, it
 * starts a fade to dark through CameraBlend. Init arms the look and move flags and the timer,
 * UpdateTravelPos sets where the camera heads, and bodyStopped is a public flag that Init clears.
 */
using UnityEngine;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Utils.Keys;

namespace UltimateSurvival
{
    public class RagdollCamera : MonoBehaviour
    {
        private float cameraFollowSpeed = 10;
        private Transform lookAtPosition;
        private Vector3 targetPos;
        private Vector3 startPos;
        private float rotStartTime = 0;
        private float posStartTime = 0;
        private float blendDuration;
        private Quaternion startRot;
        private Vector3 travelPos;

        public bool proceedLook;
        public bool proceedMove;
        public bool blendCamera;
        public bool bodyStopped;

        private CameraBlend cameraBlend;
        private ICameraBlend blendListener;

        /// <summary>
        /// Seconds left before the fade is forced; Init sets this to 7.
        /// </summary>
        private float maxtime = 2f;

        public void Init(Transform lookPos, float duration, ICameraBlend blendListener)
        {
            proceedLook = true;
            proceedMove = true;
            blendCamera = false;
            bodyStopped = false;
            this.blendListener = blendListener;
            maxtime = 7;
        }

        void Update()
        {
            // Rotation runs before position, so it uses the targetPos left from the previous
            // frame, which MakePositionCalculations then overwrites with the ragdoll controller's
            // position.
            MakeRotationCalculations();
            MakePositionCalculations();
            CheckCollisionsWithObjects();
            BlendCameraDark();
        }

        public void CalculateTargets(Transform pos)
        {
            // The Transform passed in is replaced by the ragdoll's centerAnglePosition.
            pos = MonoSingleton<PlayerRagdollController>.Instance.Ragdoll.centerAnglePosition;
            targetPos = pos.transform.position;

            var magn = Vector3.zero;
            magn = targetPos - this.transform.position;
            // Only when the body is more than 7 units away does the camera ease toward it here,
            // covering Time.deltaTime * 0.5 of the gap per call.
            if ((targetPos - this.transform.position).magnitude > 7f)
            {
                magn.y += 1;
                magn.Scale(Vector3.one * (7f / magn.magnitude));
                this.transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 0.5f);
            }
            magn.y += 1;
        }

        public void UpdateTravelPos(Transform pos)
        {
            var travelPos = pos.position;
            // The travel point sits 1.5 units above the given transform.
            travelPos.y += 1.5f;
            this.travelPos = travelPos;
        }

        public void MakeRotationCalculations()
        {
            if (proceedLook)
            {
                var lookTarget = Quaternion.LookRotation(targetPos - this.transform.position);
                // Rotation is applied only when the target and the travel point differ by more
                // than 0.1 on x or y.
                if (Mathf.Abs((targetPos - travelPos).x) > 0.1f || Mathf.Abs((targetPos - travelPos).y) > 0.1f)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, lookTarget, Time.deltaTime * cameraFollowSpeed);
                }
            }
        }

        public void MakePositionCalculations()
        {
            targetPos = MonoSingleton<PlayerRagdollController>.Instance.transform.position;
            if (proceedMove)
            {
                // Covers a fraction of the remaining gap each frame, so the camera slows as it
                // nears travelPos.
                this.transform.position = Vector3.Lerp(transform.position, travelPos, Time.deltaTime * 0.5f);
            }
        }

        public void BlendCameraDark()
        {
            var dist = Vector3.Distance(travelPos, this.transform.position);
            if (proceedMove)
            {
                maxtime -= Time.deltaTime;
                // Fires when the camera is within 1 unit of travelPos and the body has stopped, or
                // when maxtime runs out. For example, at 60 fps the 7 seconds set by Init last
                // about 420 frames.
                if ((dist < 1 && bodyStopped) || maxtime <= 0)
                {
                    // Clearing proceedMove stops both the movement and this check, so the fade
                    // starts only once; CameraBlend.instance must exist by this point.
                    proceedMove = false;
                    CameraBlend.instance.Init(true, blendListener, Values.UtilsValues.CAMERA_BLEND_DURATION);
                }
            }
        }

        public void CheckCollisionsWithObjects()
        {
            // Casts a sphere of radius 0.5 for 1.5 units toward the target; the camera reacts only
            // when it is more than 4 units from the target.
            if (Physics.SphereCast(this.transform.position, 0.5f, targetPos - this.transform.position, out var hit, 1.5f))
            {
                if ((this.transform.position - targetPos).magnitude>4f)
                {
                    // If the hit is nearer the target than the camera is, the camera eases toward
                    // the hit point, offset by 30% of the target-to-travel vector. Otherwise it
                    // eases toward travelPos, pushed further away from the hit.
                    if((this.transform.position - targetPos).magnitude > (targetPos-hit.point).magnitude)
                    {
                        this.transform.position = Vector3.Lerp(transform.position, hit.point + (travelPos - targetPos) * 0.3f, Time.deltaTime * 1.5f);
                    }
                    else
                    {
                        this.transform.position = Vector3.Lerp(transform.position, travelPos + (travelPos - hit.point) * 0.3f, Time.deltaTime * 1.5f);
                    }
                }
               
            }
        }




    }
}
