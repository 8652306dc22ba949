/*
 * Animates one float shader property on a list of materials over duration seconds with
 * Mathfx.Sinerp easing. The value goes from 0 to 1, or from 1 to 0 when fadeOut is set. Init must
 * run first, because Update does nothing until proceed is set. The component destroys itself once
 * the fade completes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public class SimpleFade : MonoBehaviour
    {
        private List<Material> materials;

        private float duration;
        private float startTime;

        private string property;

        private float startValue
        {
            get 
            {
                if (!fadeOut)
                    return 0;

                return 1;
            }
        }

        private float targetValue
        {
            get
            {
                if (!fadeOut)
                    return 1;

                return 0;
            }
        }

        private bool proceed;
        private bool fadeOut;

        public void Init(float duration, List<Material> materials, bool fadeOut, string property)
        {
            this.materials = materials;
            this.duration = duration;
            this.fadeOut = fadeOut;
            this.property = property;

            startTime = Time.time;

            // With a null list or zero duration, proceed stays false, so nothing animates and the
            // component is never destroyed.
            if (materials == null || duration == 0)
            {
                Debug.LogWarning($"SimpleFade :: Init({duration},{materials},{fadeOut}) - Seems not to be right");
                return;
            }

            proceed = true;
        }

        private void Update()
        {
            if (proceed)
            {

                // t is the elapsed fraction: 0.5 s into a 2 s fade gives 0.25. On the final frame
                // t can exceed 1, and that value is still passed to Sinerp.
                float t = (Time.time - startTime) / duration;

                foreach (Material material in materials)
                {
                    material.SetFloat(this.property, Mathfx.Sinerp(startValue, targetValue, t));
                }

                if (t >= 1)
                {
                    // Removes only this component, so the materials keep the last value that was
                    // set.
                    Destroy(this);
                }
            }
        }
    }
}
