using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// The surfaces of the game. A hit finds its surface by the collider's physic material, then by the name of the
    /// renderer's main texture; anything else is the first (default) surface.
    /// </summary>
    [CreateAssetMenu(menuName = "Ultimate Survival/Surface Database")]
    public class SurfaceDatabase : ScriptableObject
    {
        [SerializeField] private SurfaceData[] m_Surfaces = new SurfaceData[0];

        public SurfaceData[] Surfaces => m_Surfaces;

        public SurfaceData GetSurfaceData(RaycastHit hit)
        {
            if (hit.collider != null)
            {
                var material = hit.collider.sharedMaterial;
                foreach (var surface in m_Surfaces)
                    if (surface.HasMaterial(material))
                        return surface;

                var renderer = hit.collider.GetComponent<Renderer>();
                var texture = renderer != null && renderer.sharedMaterial != null ? renderer.sharedMaterial.mainTexture : null;
                if (texture != null)
                    foreach (var surface in m_Surfaces)
                        if (surface.HasTexture(texture.name))
                            return surface;
            }
            return m_Surfaces.Length > 0 ? m_Surfaces[0] : null;
        }

        /// <summary>The surface under the ray (within the distance, on the mask's layers), or the default one.</summary>
        public SurfaceData GetSurfaceData(Ray ray, float maxDistance, LayerMask mask)
        {
            if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, mask, QueryTriggerInteraction.Ignore))
                return GetSurfaceData(hit);
            return m_Surfaces.Length > 0 ? m_Surfaces[0] : null;
        }
    }
}
