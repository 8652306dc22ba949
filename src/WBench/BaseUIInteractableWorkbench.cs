/*
 * Base component for workbench UI elements that react to the table's raycast hits, exits, clicks
 * and click releases; each hook is an empty virtual that subclasses override.
 */
using UnityEngine;

namespace WBench
{
    public class BaseUIInteractableWorkbench : MonoBehaviour {
        public virtual void OnRaycastHit(BaseTable controller)
        {
        }

        public virtual void OnRaycastExit(BaseTable controller)
        {
        }

        public virtual void OnClick(BaseTable controller)
        {
        }

        public virtual void OnClickReleased(BaseTable controller)
        {
        }
    }
}
