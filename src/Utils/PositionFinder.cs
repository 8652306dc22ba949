/*
 * Searches a circle around a transform for a free spot, stepping around by a fixed angle. A spot
 * counts as free when no collider in the given layer mask overlaps a sphere there and no
 * "MapMagic" collider blocks the line from the centre to it. The search keeps its centre,
 * candidate and angle in fields, and the selected-gizmo drawing uses the last candidate.
 */
namespace Utils
{
    using UnityEngine;
    using UnityEngine.UI;
    using UltimateSurvivalMod;

    public class PositionFinder : MonoBehaviour
    {
        public static PositionFinder instance;
        

        private Vector3 currentVector;
        private Vector3 newPosition;
        private float currentAngle;
        
        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Returns Vector3.zero and logs a warning when every direction is blocked. A real spot at
        /// the world origin therefore looks the same to the caller.
        /// </summary>
        public Vector3 FindFreeSpot(Transform objectPosition, float objectRadius, float distanceFromObject, float step, bool fixedDistance, float startAngle, LayerMask layer)
        {
            currentVector = objectPosition.position;
            currentAngle = startAngle;

            Vector3 tempPos = Vector3.zero;
            
            FindWithinFixedDistance(objectRadius, distanceFromObject, step, layer, out tempPos);

            if (tempPos == Vector3.zero)
            {
                Debug.LogWarning("Cannot find proper position");
            }
            
            if (fixedDistance)
            {
                FindWithinAdditionalDistance();
            }

            return tempPos;
        }

        public void FindWithinFixedDistance(float objectRadius, float distanceFromObject, float step, LayerMask layer, out Vector3 pos)
        {
            // The loop tries 360 / step directions, so a step of 30 degrees tests 12 candidates,
            // starting at startAngle.
            for (float i = 0; i < (360 / step); i++)
            {
                // Candidates lie on the horizontal plane at the centre's height,
                // distanceFromObject away. At angle 0 the candidate is straight along +x, and at
                // 90 it is along +z.
                float x = currentVector.x + Mathf.Cos(currentAngle * Mathf.Deg2Rad) * distanceFromObject;
                float z = currentVector.z + Mathf.Sin(currentAngle * Mathf.Deg2Rad) * distanceFromObject;

                newPosition = new Vector3(x, currentVector.y, z);

                Debug.DrawRay(currentVector, newPosition - currentVector, Color.yellow, 2f);

                // Uses the shared OverlapCast buffer, so the count is at most that buffer's
                // length. Only whether any hit exists matters here.
                int overlapCachter = Physics.OverlapSphereNonAlloc(newPosition, objectRadius, GameControllerSecond.MemoryBuffer.OverlapCast, layer);
                
                bool rayCheck = Physics.Linecast(currentVector, newPosition, LayerMask.GetMask("MapMagic"));

                if (overlapCachter > 0 || rayCheck)
                {
                    currentAngle += step; 
                }
                else
                {
                    pos = newPosition;
                    Gizmos.color = Color.green;
                    return;
                }
            }

            pos = Vector3.zero;
        }
        
        
        public void FindWithinAdditionalDistance()
        {
            
        }

        void OnDrawGizmosSelected()
        {
            // Draw a red sphere at the last checked position
            Gizmos.color = Color.red;
            // Marks the last candidate tested, whether or not it was accepted.
            Gizmos.DrawWireSphere(newPosition, 2f);
        }
    }
}
