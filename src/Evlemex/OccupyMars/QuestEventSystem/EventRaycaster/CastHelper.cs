/*
 * Casts a sphere or box from this object's position and reports whether any collider it hits is on
 * a layer outside an exclusion mask. The instance method uses the serialized shape settings, while
 * the two static variants take the transform, size and mask as arguments. All of them write into
 * one shared RaycastHit buffer on GameControllerSecond.MemoryBuffer and then scan the first `hits`
 * entries. Because that buffer is shared, results must be read straight after the cast, before any
 * other non-alloc cast reuses it. OnDrawGizmos draws the selected shape in the editor.
 */
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.EventRaycaster
{
    public class CastHelper : MonoBehaviour
    {
        [Header("Raycast Settings")] 
        [SerializeField] private LayerMask notRaycastedLayers;
        public float sphereRadius = 1f;
        public Vector3 boxHalfExtents = new Vector3(0.5f, 0.5f, 0.5f);
        /// <summary>
        /// Selects the cast run by PerformRaycast and the gizmo drawn; any other value gives zero
        /// hits and so false.
        /// </summary>
        public RaycastType raycastType;

        public bool PerformRaycast()
        {
            Ray ray = new Ray(transform.position, Vector3.down);
            // The sphere sweeps downward from the position, while the box starts at the same
            // origin and sweeps along transform.forward. No layer mask is passed to either cast,
            // so filtering happens afterwards in HasHit.
            var hits = raycastType switch
            {
                RaycastType.Sphere => Physics.SphereCastNonAlloc(ray, sphereRadius, GameControllerSecond.MemoryBuffer.RaycastHit),
                RaycastType.Box => Physics.BoxCastNonAlloc(ray.origin, boxHalfExtents,transform.forward, GameControllerSecond.MemoryBuffer.RaycastHit),
                _ => 0
            };
            return HasHit(hits);
        }
        
        public static bool PerformRaycastSphere(Transform transform, float sphereRadius, LayerMask notRaycastedLayers)
        {
            Ray ray = new Ray(transform.position, Vector3.down);
            int hits = Physics.SphereCastNonAlloc(ray, sphereRadius, GameControllerSecond.MemoryBuffer.RaycastHit);
            return HasHit(hits, notRaycastedLayers);
        }

        public static bool PerformRaycastBox(Transform transform, Vector3 boxHalfExtents, LayerMask notRaycastedLayers)
        {
            Ray ray = new Ray(transform.position, Vector3.down);
            var hits = Physics.BoxCastNonAlloc(ray.origin, boxHalfExtents, transform.forward,
                GameControllerSecond.MemoryBuffer.RaycastHit);
            return HasHit(hits, notRaycastedLayers);
        }
        private static bool HasHit(int hits, LayerMask notRaycasted)
        {
            if (hits > 0)
            {
                // Only the first `hits` slots are read; later slots may still hold results from
                // earlier casts.
                for (int i = 0; i < hits; i++)
                {
                    // Example: a collider on layer 8 gives 1 << 8 = 256. If the mask has that bit
                    // set, the AND is non-zero and the hit is skipped; otherwise the first such
                    // hit returns true.
                    if (((1 << GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.gameObject.layer) & notRaycasted) ==
                        0)
                    {
                        Debug.Log("Hit at: " + GameControllerSecond.MemoryBuffer.RaycastHit[i].point.ToString() + " " +
                                         GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.gameObject.name);
                        return true;
                    }
                }
            }
            else
            {
                Debug.Log("No hits.");
                return false;
            }

            Debug.Log("No hits.");
            return false;
        }
        
        /// <summary>
        /// Same scan as the static overload, but checks against the serialized notRaycastedLayers
        /// field.
        /// </summary>
        private bool HasHit(int hits)
        {
            if (hits > 0)
            {
                for (int i = 0; i < hits; i++)
                {
                    if (((1 << GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.gameObject.layer) & notRaycastedLayers) ==
                        0)
                    {
                        Debug.Log("Hit at: " + GameControllerSecond.MemoryBuffer.RaycastHit[i].point.ToString() + " " +
                                         GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.gameObject.name);
                        return true;
                    }
                }
            }
            else
            {
                Debug.Log("No hits.");
                return false;
            }

            Debug.Log("No hits.");
            return false;
        }
        
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            switch (raycastType)
            {
                case RaycastType.Sphere:
                    Gizmos.DrawWireSphere(transform.position, sphereRadius);
                    break;
                case RaycastType.Box:
                    // DrawWireCube takes the full size, so the half extents are doubled; (0.5,
                    // 0.5, 0.5) draws a 1×1×1 cube.
                    Gizmos.DrawWireCube(transform.position, 2f * boxHalfExtents);
                    break;
            }
        }
    }
}
