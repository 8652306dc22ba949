/*
 * Base for notification markers that keep an on/off flag. Every change goes through
 * RefreshNotificationStatus, which passes the flag to the virtual ChangeNotificationLook so each
 * subclass decides how on and off look. The base also supplies a looping glow pulse on
 * glowImageCanvas.
 */
using UnityEngine;
using DG.Tweening;
using Evlemex.OccupyMars.TechTree;
using Rewired.UI;
using LeTai.Asset.TranslucentImage;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class NotificationElement : MonoBehaviour
{
    [SerializeField] protected Image notificationImage;
    [SerializeField] protected bool isNotificationOn;
    [SerializeField] protected CanvasGroup glowImageCanvas;

    public bool useRefreshOnStart = true;
    public bool IsNotificationOn { get { return isNotificationOn; } }

    protected void Start()
    {

    }

    public void ChangeNotificationStatus(bool isOn)
    {
        isNotificationOn = isOn;
        RefreshNotificationStatus();
    }

    [ContextMenu("Change Status")]
    public void ChangeNotificationStatus()
    {
        isNotificationOn = !isNotificationOn;
        RefreshNotificationStatus();
    }

    public void RefreshNotificationStatus()
    {
        if (isNotificationOn)
        {
            ChangeNotificationLook(true);
        }
        else
        {
            ChangeNotificationLook(false);
        }
    }

    public virtual void ChangeNotificationLook(bool isOn)
    {
    }

    public void pulsingTween()
    {
        // Sets the glow alpha to 0 instantly, then fades it to 1 over one second, looping forever
        // back and forth. SetUpdate(true) runs it independent of Time.timeScale. Because the loop
        // never ends, callers kill earlier tweens on glowImageCanvas before starting a new one.
        glowImageCanvas.DOFade(0f, 0).SetUpdate(true);
        glowImageCanvas.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
    }
}
