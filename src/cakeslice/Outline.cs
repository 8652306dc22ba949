/*
 * Registers this object as an outline with every OutlineEffect attached to a camera while it is
 * enabled, and removes it on disable. color, eraseRenderer and the hidden original layer and
 * materials are public state that nothing here reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace cakeslice
{
    [RequireComponent(typeof(Renderer))]
    public class Outline : MonoBehaviour
    {
        public int color;

        public bool eraseRenderer;

        [HideInInspector] public int originalLayer;

        [HideInInspector] public Material[] originalMaterials;

        public Renderer Renderer { get; private set; }

        private IEnumerable<OutlineEffect> effects;

        /// <summary>
        /// The Renderer is cached once at Awake and exposed through the property.
        /// </summary>
        private void Awake()
        {
            Renderer = GetComponent<Renderer>();
        }

        private void OnEnable()
        {
            // The effects are captured once here, so OnDisable removes from exactly the
            // effects that received this outline.
            effects = Camera.allCameras.AsEnumerable().Select(c => c.GetComponent<OutlineEffect>()).Where(e => e != null).ToList();
            foreach (var effect in effects)
            {
                effect.AddOutline(this);
            }
        }

        /// <summary>
        /// Only the list captured in OnEnable is walked, so cameras added after enabling are left
        /// untouched.
        /// </summary>
        private void OnDisable()
        {
            foreach (var effect in effects)
            {
                effect.RemoveOutline(this);
            }
        }
    }
}
