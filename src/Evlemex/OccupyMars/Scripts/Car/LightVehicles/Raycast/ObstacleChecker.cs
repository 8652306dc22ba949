/*
 * Sweeps a box along the transform's local up axis for castDistance on the given layers. It
 * returns true at the first hit whose root differs from this object's root.
 */
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.Car.LightVehicles.Raycast
{
    public class ObstacleChecker : MonoBehaviour
    {
        [SerializeField] private float castDistance = 5f;
        [SerializeField] private float boxSizeX = 1f;
        [SerializeField] private float boxSizeY = 1f;
        [SerializeField] private float boxSizeZ = 1f;
        [SerializeField] private LayerMask layerMask;

        public bool WasFoundObstacle()
        {
            var pos = transform.position;
            var dir = transform.TransformDirection(Vector3.up);
            
            // The box is oriented by the transform's rotation. Hits beyond the shared buffer's
            // length are dropped.
            var count = Physics.BoxCastNonAlloc(pos, new Vector3(boxSizeX, boxSizeY, boxSizeZ) * 0.5f, dir, GameControllerSecond.MemoryBuffer.RaycastHit, transform.rotation, castDistance, layerMask);

            for (int i = 0; i < count; i++)
            {
                // Comparing roots ignores colliders that belong to this object's own hierarchy.
                if (GameControllerSecond.MemoryBuffer.RaycastHit[i].transform.root != transform.root)
                {
                    return true;
                }
            }

            return false;
        }
        
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            Matrix4x4 temp = Gizmos.matrix;
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        
            // Draws a single box centred halfway along the cast, in the transform's local frame,
            // rather than the whole swept volume.
            Vector3 centerPoint = Vector3.up * (castDistance * 0.5f);
        
            Gizmos.DrawWireCube(centerPoint, new Vector3(boxSizeX, boxSizeY, boxSizeZ));
        
            Gizmos.matrix = temp;
        }
    }
}
