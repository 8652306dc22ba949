/*
 * Each public method asks the notification controller to show one tip by its string key. The
 * methods keep no state, so they can be called in any order and more than once.
 */
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UnityEngine;

public class PrologTips : MonoBehaviour
{
    public void ShowBuildTips()
    {
        NotificationController.Instance.ShowTip("HowBuild");
    }
    public void ShowBuildingPanelsTips()
    {
        NotificationController.Instance.ShowTip("PanelsControls");
    }
    public void ShowMapIndicatorTip()
    {
        NotificationController.Instance.ShowTip("TipMapIndicators");
    }
    public void ShowCraneTip()
    {
        NotificationController.Instance.ShowTip("ControlsCrane");
    }
    public void ShowPlantsTip()
    {
        NotificationController.Instance.ShowTip("Plants");
    }
}
