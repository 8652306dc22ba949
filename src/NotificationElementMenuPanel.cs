/*
 * Menu-panel notification that restarts the glow pulse when switched on and leaves its look
 * unchanged when switched off.
 */
using UnityEngine;
using DG.Tweening;
using Evlemex.OccupyMars.TechTree;
using Rewired.UI;
using LeTai.Asset.TranslucentImage;
using UnityEngine.EventSystems;

public class NotificationElementMenuPanel : NotificationElement
{
    #region  Methods
    public override void ChangeNotificationLook(bool isOn)
    {
        if (isOn)
        {
            DOTween.Kill(glowImageCanvas, false);
            pulsingTween();
        }
    }
    #endregion
}
