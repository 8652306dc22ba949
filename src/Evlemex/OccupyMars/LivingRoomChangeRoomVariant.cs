/*
 * Keeps this object shown only while its roomVariant equals the parent LivingRoom's current
 * variant, checked each time ChangeColor fires.
 */
using UnityEngine;

namespace Evlemex.OccupyMars
{
    public class LivingRoomChangeRoomVariant : MonoBehaviour
    {
        public roomVariant roomVariant;
        private LivingRoom _livingRoom;

        private void Awake()
        {
            _livingRoom = GetComponentInParent<LivingRoom>();
            _livingRoom.ChangeColor += Changing;
        }

        private void Changing()
        {
            // The check is skipped while the object is inactive in the hierarchy, so an object
            // that hid itself is not shown again by a later event.
            if (gameObject.activeInHierarchy)
            {
                if (roomVariant != _livingRoom._currentVariant)
                {
                    if (gameObject.activeSelf)
                    {
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (gameObject.activeSelf == false)
                    {
                        gameObject.SetActive(true);   
                    }
                }
            }
        }
    }
}
