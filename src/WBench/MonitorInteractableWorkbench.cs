/*
 * Using the monitor turns the workbench UI's monitor on and hides this object, so it can't be used
 * again while inactive.
 */
using UnityEngine;

namespace WBench
{
    public class MonitorInteractableWorkbench : BaseInteractableWorkbench
    {
        public WorkbenchUIController uIController;
        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);
            uIController.TurnMonitorOn();
            gameObject.SetActive(false);
        }
    }
}
