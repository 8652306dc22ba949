/*
 * Base for a position that holds one workbench item. It exposes the held item and the occupied and
 * animated flags as public state, and its three virtual hooks do nothing until a subclass
 * overrides them.
 */
using UnityEngine;

namespace WBench
{
    public class BaseSpot : MonoBehaviour
    {
        public BaseInteractableWorkbench currentHoldedItem;

        public bool isOccupied;

        public bool isAnimated;

        public virtual void UseSpot(BaseInteractableWorkbench item)
        {            

        }

        public virtual void RestoreSpot()
        {

        }

        public virtual void TakeItemFromSpot()
        {

        }
    }
}
