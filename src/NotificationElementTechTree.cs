/*
 * Tech-tree notification that restarts the glow pulse when switched on. It also holds two
 * serialized EventTrigger entries, for select and enter, that other code can read or replace
 * through its properties.
 */
using UnityEngine;
using DG.Tweening;
using Evlemex.OccupyMars.TechTree;
using Rewired.UI;
using LeTai.Asset.TranslucentImage;
using UnityEngine.EventSystems;

public class NotificationElementTechTree : NotificationElement
{
    #region  Arguments
    [SerializeField] EventTrigger.Entry entrySelect;
    [SerializeField] EventTrigger.Entry entryOnEnter;
    public EventTrigger.Entry EntrySelect { get => entrySelect; set => entrySelect = value; }
    public EventTrigger.Entry EntryOnEnter { get => entryOnEnter; set => entryOnEnter = value; }
    #endregion

    #region Methods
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
