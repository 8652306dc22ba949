/*
 * Searches for a ground point near the transform. It samples raycastCount points evenly spaced on
 * a horizontal circle of raycastRadius, box-casts down onto each, and returns the first hit point
 * on the MAPMAGIC layer, or null if none qualifies.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Scripts.Car.LightVehicles.Raycast
{
    public class PositionFinder : MonoBehaviour
    {
        [SerializeField] private int raycastCount = 8;
        [SerializeField] private float raycastRadius = 2f;
        [SerializeField] private float raycastDistance = 5f;
        [SerializeField] private float boxSizeX = 1f;
        [SerializeField] private float boxSizeY = 1f;
        [SerializeField] private float boxSizeZ = 1f;

        public Vector3? FoundEmptySpace()
        {
            for (int i = 0; i < raycastCount; i++)
            {
                // Example: with raycastCount 8, the step is 45°, so i = 2 gives 90° and the
                // direction (0, 0, 1). With a count of 0 the loop never runs and the method
                // returns null.
                float angle = i * 360f / raycastCount * Mathf.Deg2Rad;
                Vector3 direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));

                // Returns a hit point or null rather than a bool.
                var position = IsPositionEmpty(transform.position + direction * raycastRadius);

                if (position != null)
                {
                    return position.Value;
                }
            }
            
            return null;
        }

        private Vector3? IsPositionEmpty(Vector3 position)
        {
            // The cast starts raycastDistance above the sample point and runs downward with no
            // distance limit or layer mask. Whatever is hit first decides the result.
            var result = Physics.BoxCast(position + Vector3.up * raycastDistance, new Vector3(boxSizeX, boxSizeY, boxSizeZ) * 0.5f, Vector3.down, out var raycastHit, Quaternion.identity, Mathf.Infinity);

            // If the first hit is on any other layer, for example an object lying on the ground,
            // that sample is rejected.
            if (result && raycastHit.collider.gameObject.layer == Values.LayerValue.MAPMAGIC)
            {
                return raycastHit.point;
            }

            return null;
        }
        
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            
            for (int i = 0; i < raycastCount; i++)
            {
                float angle = i * 360f / raycastCount * Mathf.Deg2Rad;
                Vector3 direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
        
                // Gizmos mark the sample points at the transform's height, not at the raised start
                // of the cast.
                var position = transform.position + direction * raycastRadius;

                Gizmos.DrawWireCube(position, new Vector3(boxSizeX, boxSizeY, boxSizeZ));
            }
        }
    }

}
