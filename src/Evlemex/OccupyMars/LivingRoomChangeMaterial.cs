/*
 * Swaps the first material of this renderer for the parent LivingRoom's currentMaterial each time
 * ChangeColor fires, as long as the object is active in the hierarchy.
 */
using UnityEngine;

namespace Evlemex.OccupyMars
{
    public class LivingRoomChangeMaterial : MonoBehaviour
    {
        private LivingRoom _livingRoom;

        private MeshRenderer _meshRenderer;

        private Material[] listMaterials;

        private void Awake()
        {
            _meshRenderer = GetComponent<MeshRenderer>();
            // Renderer.materials yields a copy of the array, so the edited array must be assigned
            // back.
            listMaterials = _meshRenderer.materials;
            _livingRoom = GetComponentInParent<LivingRoom>();
            _livingRoom.ChangeColor += Changing;
        }

        private void Changing()
        {
            if (gameObject.activeInHierarchy)
            {
                listMaterials[0] = _livingRoom.currentMaterial;
                _meshRenderer.materials = listMaterials;
            }
        }
    }
}
