/*
 * Singleton that maps a TabletButtonType to a tablet panel button name and passes that name, with
 * isDisable, to ToggleLockGroup on the Pipboy ChangePanelGroup. The group is fetched in Start, so
 * ToggleButton depends on Start having run.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UnityEngine;

public class DisableTabletButtons : MonoSingleton<DisableTabletButtons>
{
    ChangePanelGroup changePanelGroup; //PipboyChangePanelGroup

    // Start is called before the first frame update
    void Start()
    {
        changePanelGroup = MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup;
    }

    public void ToggleButton(TabletButtonType type, bool isDisable)
    {
        // Types not handled below, such as BUILDBUTTON, keep the name "None".
        string btnName = "None";

        if (type == TabletButtonType.MAP)
        {
            btnName = "Map";
        }
        else if (type == TabletButtonType.BUILD)
        {
            btnName = "Build";
        }
        else if (type == TabletButtonType.INVENTORY)
        {
            btnName = "Inventory";
        }
        else if (type == TabletButtonType.QUESTLOG)
        {
            btnName = "QuestLog";
        }
        else if (type == TabletButtonType.TECHTREE)
        {
            btnName = "TechTree";
        }
        else if (type == TabletButtonType.ROBOT)
        {
            btnName = "RobotTasks";
        }
        else if (type == TabletButtonType.SUITSTATUS)
        {
            btnName = "Player";
        }
        else if (type == TabletButtonType.KNOWLEDGE)
        {
            btnName = "KnowLedge";
        }
        else if (type == TabletButtonType.SAVE)
        {
            btnName = "Save";
        }
        else if (type == TabletButtonType.VEHICLE)
        {
            btnName = "Vehicles";
        }

        changePanelGroup.ToggleLockGroup(btnName, isDisable);
    }
}
