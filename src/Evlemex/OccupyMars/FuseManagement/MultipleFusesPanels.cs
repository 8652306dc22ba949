/*
 * Opens several fuse panels at once: enabling it enables each listed panel with false and
 * refreshes its fuse box light. Interaction goes only to the first panel, so the list must not be
 * empty.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class MultipleFusesPanels : ChangePanel
    {
        [UnityEngine.SerializeField]
        private List<FusePanel> fusePanels;
        public override void Enable(bool asMaster)
        {
            base.Enable(asMaster);
            foreach (var panel in fusePanels)
            {
                panel.Enable(false);
                panel.FuseBox.UpdateLight();
            }
        }
        public void OnInteract()
        {
            fusePanels[0].OnInteract();
        }
    }
}
