/*
 * Animated on/off lever. Each accepted toggle flips isOn and rotates the object about Z by 120
 * degrees (minus when turning on, plus when turning off), either instantly or over one second.
 * Toggles are refused while the mesh renderer is hidden, while the switch is locked, or while a
 * rotation is still running. The outline highlight provides hover feedback, and UpdateSwitch
 * drives the lever to a wanted state by toggling only when the state differs.
 */
using System.Collections;
using UnityEngine;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class FuseSwitch : MonoBehaviour
    {
        [SerializeField] public MeshRenderer meshRenderer;
        [SerializeField] private cakeslice.Outline outline;

        /// <summary>
        /// Starts on, so the first toggle turns it off and rotates by +120.
        /// </summary>
        private bool isOn = true;
        private bool isLocked = false;
        private bool isSwitching = false;
        public bool IsOn => isOn;
        public bool IsLocked => isLocked;
        public bool IsSwitching => isSwitching;

        public void Start()
        {
            outline.enabled = false;
        }

        public void PlayAnimation(bool instant = false)
        {
            if (!IsActive()) return;
            if (isLocked) return;
            // The sound plays even when SwitchAciton then refuses because a rotation is still
            // running.
            SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips,5);
            SwitchAciton(instant);
        }

        private void SwitchAciton(bool instant = false)
        {
            // Only the timed coroutine sets isSwitching, so instant toggles never block later
            // ones.
            if (isSwitching) return;
            isOn = !isOn;
            float rotAngle;
            if (isOn) rotAngle = -120;
            else rotAngle = 120;
            if (instant)
            {
                RotateZAxisInstant(rotAngle);
                return;
            }
            StartCoroutine(RotateZAxis(1f, rotAngle));
        }
        public void ShowOutline()
        {
            if (outline) outline.enabled = true;
        }

        public void HideOutline()
        {
            if (outline) outline.enabled = false;
        }

        public bool IsActive()
        {
            return meshRenderer.enabled;
        }
        public void FuseSwitchDisable()
        {
            meshRenderer.enabled = false;
        }

        public void FuseSwitchEnable()
        {
            meshRenderer.enabled= true;
        }
        public void UpdateSwitch(bool _isOn)
        {
            // True only when the wanted state differs. Going through PlayAnimation keeps hidden or
            // locked switches unchanged and plays the sound.
            if (isOn == !_isOn) PlayAnimation();
        }

        public void LockSwitch()
        {
            isLocked = true;
        }
        public void UnLockSwitch()
        {
            isLocked = false;
        }

        private void RotateZAxisInstant(float _endRotation)
        {
            // The rotation is relative, added to the current Z angle.
            float endRotation = gameObject.transform.eulerAngles.z + _endRotation;
            gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, endRotation);
        }
        private IEnumerator RotateZAxis(float duration, float _endRotation)
        {
            isSwitching = true;
            float startRotation = gameObject.transform.eulerAngles.z;
            float endRotation = startRotation + _endRotation;
            float t = 0f;

            while (t < duration)
            {
                t += Time.deltaTime;
                // Interpolates unwrapped angles, then wraps them: from 300 to 420, the midpoint
                // 360 becomes 0. Lerp clamps t/duration once it passes 1, and the final assignment
                // below sets the exact end angle.
                float angle = Mathf.Lerp(startRotation, endRotation, t / duration) % 360.0f;
                gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, angle);
                yield return null;
            }

            gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, endRotation);
            isSwitching = false;
        }
    }
}
