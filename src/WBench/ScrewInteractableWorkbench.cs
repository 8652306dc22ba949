/*
 * Decides what using a screw does from its status, its cover and the tool currently held at the
 * WorkbenchTable. A screwed screw is undone only with a screwdriver; other tools get a wrong-tool
 * warning.
 */
using UnityEngine;

namespace WBench
{
    public class ScrewInteractableWorkbench : BaseInteractableWorkbench
    {
        public ScrewWorkbench currentScrew;

        public override void Interact(BaseTable controller)
        {            
            base.Interact(controller);
            // The controller is used as a WorkbenchTable to read currentToolInUse.
            var wTable = controller as WorkbenchTable;            

            if (currentScrew.screwStatus == ScrewWorkbench.ScrewStatus.screwed) 
            {
                if(wTable.currentToolInUse != null && wTable.currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.ScrewDriver)
                {
                    currentScrew.ProceedUnscrew();
                    // Returning here skips the warning below.
                    return;
                }
                
                RespawnNotification(transform, Language.Get(KeyTranslation.WrongToolExclamation),1.5f,WorkbenchEnums.NotificationType.Warning);                
            }
            else
            {
                // Two cases are accepted on a mounted cover: an unscrewed screw with an empty
                // hand, or a readyToScrew screw with a screwdriver. Neither case acts here;
                // matching one only suppresses the use-hand warning.
                var mountingByHand = wTable.currentToolInUse == null && currentScrew.Cover.isMounted && currentScrew.screwStatus == ScrewWorkbench.ScrewStatus.unscrewed;
                var screwingWithScrewDriver = wTable.currentToolInUse != null && wTable.currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.ScrewDriver && currentScrew.Cover.isMounted && currentScrew.screwStatus == ScrewWorkbench.ScrewStatus.readyToScrew;

                if (!mountingByHand && !screwingWithScrewDriver)
                {
                    RespawnNotification(transform, Language.Get(KeyTranslation.WrongToolUseHandExclamation), 1.5f, WorkbenchEnums.NotificationType.Warning);                
                }
            }                                  
        }
    }
}
