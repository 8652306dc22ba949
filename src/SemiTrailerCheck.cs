/*
 * Acts as a trigger zone that tells an ISemiTrailerHandler when a trailer collider enters or
 * leaves it. It also marks the trailer's RoverBucket or Container as being on the drop zone. Both
 * trigger handlers act only on colliders with a Trailer in their parents.
 */
using Evlemex.OccupyMars.SemiTrailer;
using UnityEngine;

public class SemiTrailerCheck : MonoBehaviour
{
    [SerializeField]
    protected GameObject semiTrailerHandler;
    ISemiTrailerHandler semiTrailerHandlerInterFace;
    /// <summary>
    /// Looks up the interface on the assigned GameObject the first time and caches it; later calls
    /// reuse the cached value.
    /// </summary>
    public ISemiTrailerHandler SemiTrailerHandler
    {
        get
        {
            if(semiTrailerHandlerInterFace == null)
            {
                semiTrailerHandlerInterFace = semiTrailerHandler.GetComponent<ISemiTrailerHandler>();
            }
            return semiTrailerHandlerInterFace;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<Trailer>())
        {
            SemiTrailerHandler.SemiTrailerCheck(true, other);
            BaseContainer container = other.GetComponentInChildren<BaseContainer>();
            if (container)
            {
                // Only these two container types are marked and given the handler; other
                // BaseContainer types only cause the handler notification.
                if (container is RoverBucket || container is Container)
                {
                    container.IsOnDropZone = true;
                    container.SemiTrailerHandler = SemiTrailerHandler;
                }
            }
        }
    }

    /// <summary>
    /// Clears IsOnDropZone for the same two types but leaves their SemiTrailerHandler reference in
    /// place.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponentInParent<Trailer>())
        {
            SemiTrailerHandler.SemiTrailerCheck(false, other);
            BaseContainer container = other.GetComponentInChildren<BaseContainer>();
            if (container)
            {
                if (container is RoverBucket)
                {
                    container.IsOnDropZone = false;
                }
                else if (container is Container)
                {
                    container.IsOnDropZone = false;
                }
            }
        }
    }
}
