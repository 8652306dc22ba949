/*
 * Builds shadow-only copies of the face, hair, beard and long-beard renderers that an
 * ActorProfileUpdater currently uses, and parents them under this object. Init can be called again
 * whenever the look changes: it first destroys the copies from the previous call, then clones each
 * of the four renderers that is not null, and finally switches every clone to cast shadows without
 * being drawn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PlayerProfile
{
    public class HeadShadowUpdater : MonoBehaviour
    {
        /// <summary>
        /// Holds only the clones made by this component, so Init can destroy exactly these objects
        /// before it builds new ones.
        /// </summary>
        private readonly List<SkinnedMeshRenderer> shadowElements = new List<SkinnedMeshRenderer>();
        private ActorProfileUpdater actorProfileUpdater;

        public void Init(ActorProfileUpdater actorProfileUpdater)
        {
            // Copies made by an earlier Init are destroyed before the list is emptied.
            foreach (SkinnedMeshRenderer oldShadowRenderer in shadowElements)
            {
                if (oldShadowRenderer != null) Destroy(oldShadowRenderer.gameObject);
            }
            shadowElements.Clear();
            this.actorProfileUpdater = actorProfileUpdater;
            
            SetNewRenderer(this.actorProfileUpdater.GetCurrentFace());
            SetNewRenderer(this.actorProfileUpdater.GetCurrentHair());
            SetNewRenderer(this.actorProfileUpdater.GetCurrentBeard());
            SetNewRenderer(this.actorProfileUpdater.GetCurrentLongBeard());
            AdjustAllRenderes();
        }
        
        private void SetNewRenderer(SkinnedMeshRenderer newRenderer)
        {
            // A missing part, such as no beard, is skipped, so the list can hold fewer than four
            // clones.
            if (newRenderer == null) return;
            SkinnedMeshRenderer newShadowRenderer = Instantiate(newRenderer, transform);
            shadowElements.Add(newShadowRenderer);
        }
        
        private void AdjustAllRenderes()
        {
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in shadowElements)
            {
                // ShadowsOnly keeps each clone invisible while it still casts a shadow.
                skinnedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            }
        }
    }
}
