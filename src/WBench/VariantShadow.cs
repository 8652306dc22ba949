using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    /// <summary>
    /// Marks where a removed part belongs. It is on layer 0 while pulsing and layer 13 when idle.
    /// </summary>
    public class VariantShadow : MonoBehaviour
    {
        /// <summary>
        /// The shader property ID is looked up once and shared by all shadows.
        /// </summary>
        static readonly int Metallic = Shader.PropertyToID("_Metallic");

        // Refefecnes (Shadow needs references to everything)
        [HideInInspector] public Transform rootPosition;
        public VariantPart part;

        // Duration of one pulse step of the shadow indication of the bad component
        [SerializeField] float transitionDuration = 1f;

        // Lerping coroutine (changing materials gradually)
        private Coroutine colorChange;

        public void SetActive(bool activate)
        {
            // Just activate to game object
            gameObject.SetActive(activate);
        }

        /// <summary>
        /// Renderer.material returns this renderer's own instance, so the pulse does not tint other
        /// shadows. Call StopIndication between starts, because each start begins a new loop and
        /// keeps only the latest handle.
        /// </summary>
        public void StartIndication()
        {
            // Set as shadow layer (conecpt - shadow belongs to Level 2 (not Level 1) )
            gameObject.layer = Values.LayerValue.DEFAULT;

            // Invoke coroutine that will pusle the shadow over time (has to be enabled in a gradual way)
            Material originalMaterial = GetComponent<Renderer>().material;
            colorChange = StartCoroutine(ChangeColorSmoothly(originalMaterial));

        }

        public void StopIndication()
        {
            // Set as shadow layer (conecpt - shadow belongs to Level 2 (not Level 1) )
            gameObject.layer = Values.LayerValue.PLACE_POS_WORKBENCH;

            // Stop the curutine as well
            if (colorChange != null)
            {
                StopCoroutine(colorChange);
                colorChange = null;
            }
        }


        /// <summary>
        /// Metallic ramps 0→1 and then 1→0. With transitionDuration 1 one full pulse takes about 2
        /// s. The loop runs until it is stopped or the object is deactivated.
        /// </summary>
        IEnumerator ChangeColorSmoothly(Material material)
        {
            while (true)
            {
                float elapsedTime = 0f;
                float metalicLevel = 0f;

                // Set proper colour
                material.color = Color.red;

                // On the last frame the ratio can pass 1, and Lerp clamps it to the end value.
                while (elapsedTime <= transitionDuration)
                {
                    /// Lerp!, from "from" to -> "to" with "time" 
                    metalicLevel = Mathf.Lerp(0f, 1f, (elapsedTime / transitionDuration));
                    material.SetFloat(Metallic, metalicLevel);

                    // Increase the timer
                    elapsedTime += Time.deltaTime;

                    // Important for Unity's Coroutine
                    yield return null;
                }

                // Update elapsed time
                elapsedTime = 0f;
                while(elapsedTime <= transitionDuration)
                {
                    metalicLevel = Mathf.Lerp(1f, 0f, (elapsedTime / transitionDuration));
                    material.SetFloat(Metallic, metalicLevel);

                    // Increase the timer
                    elapsedTime += Time.deltaTime;

                    // Wait for the next frame
                    yield return null;
                }
            }
        }
    }
}
