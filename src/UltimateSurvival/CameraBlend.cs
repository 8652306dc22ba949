/*
 * Fades a full-screen Image's alpha between clear and opaque over a set time, and notifies an
 * optional ICameraBlend listener when the fade ends. When a fade starts, targets are hidden if it
 * goes to dark and shown if it goes to clear. Init sets the direction and timing, and Update
 * advances the fade each frame. The static instance lets other scripts, such as RagdollCamera,
 * start a fade.
 */
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.Utils.Keys;

namespace UltimateSurvival
{
    public class CameraBlend : MonoBehaviour
    {
        protected ICameraBlend listener;

        /// <summary>
        /// Set in Awake, so callers reach the CameraBlend that woke last.
        /// </summary>
        public static CameraBlend instance;
        [SerializeField]
        Image blendImage;
        Canvas canvas;

        [SerializeField]
        private float startOpacity = 1f;
        float targetOpacity = 0.0f;

        public bool blendToDark = false;
        bool proceed = false;
        float duration = 0;
        float startTime = 0;

        public bool Proceed { get => proceed; }

        public void Awake()
        {
            instance = this;
            proceed = false;
        }

        /// <summary>
        /// No fade runs until Init is called; it records startTime so that Update measures progress
        /// from this call.
        /// </summary>
        public void Init(bool blendToDark, ICameraBlend listener = null, float duration = Values.UtilsValues.CAMERA_BLEND_DURATION)
        {
            this.blendToDark = blendToDark;
            Color originalColor = blendImage.color;
            this.listener = listener;
            startTime = Time.time;
            proceed = true;
            this.duration = duration;

            if (blendToDark)
            {
                GameControllerSecond.TargetManager.HideAllTargets();
                startOpacity = 0;
                targetOpacity = 1;
            }
            else
            {
                startOpacity = 1;
                targetOpacity = 0;
                GameControllerSecond.TargetManager.ShowAllTargets();
            }
        }

        public void ResetBlend(bool toDark = false)
        {
            Color color = blendImage.color;
            if (toDark)
            {
                color.a = 1;
            }
            else
            {
                color.a = 0;
            }
            if (blendImage != null) blendImage.color = color;
        }

        // Update is called once per frame
        void Update()
        {
            // Outside a fade, an alpha left part-way (neither the start nor the target value) is
            // snapped to the target; an alpha of 0 or 1 set by ResetBlend stays if it matches
            // either end.
            if (!proceed && blendImage.color.a != targetOpacity && blendImage.color.a != startOpacity)
            {
                Color colorOrg = blendImage.color;
                colorOrg.a = targetOpacity;
                blendImage.color = colorOrg;
            }
            if (proceed)
            {
                Color color = blendImage.color;
                // Progress fraction: with a duration of 2 and 1 second elapsed this is 0.5, and
                // reaching 1 ends the fade.
                float timeLerp = (Time.time - startTime) / duration;

                color.a = Mathfx.Sinerp(startOpacity, targetOpacity, timeLerp);
                blendImage.color = color;
                if (timeLerp >= 1)
                {
                    // Because proceed is cleared before the callback, the listener is called only
                    // once per Init.
                    proceed = false;
                    if (listener != null)
                    {
                        listener.OnBlendFinished();
                    }
                }
            }
        }
    }
}
