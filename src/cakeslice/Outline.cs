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

        private void Awake()
        {
            Renderer = GetComponent<Renderer>();
        }

        private void OnEnable()
        {
            // The query is lazy. OnDisable re-reads Camera.allCameras, so cameras enabled or
            // disabled in between change which effects are touched.
            effects = Camera.allCameras.AsEnumerable().Select(c => c.GetComponent<OutlineEffect>()).Where(e => e != null);
            foreach (var effect in effects)
            {
                effect.AddOutline(this);
            }
        }

        private void OnDisable()
        {
            foreach (var effect in effects)
            {
                effect.RemoveOutline(this);
            }
        }
    }
}
