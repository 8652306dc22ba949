/*
 * Forwards scroll events received by this UI object to the assigned ScrollRect, so scrolling over
 * this object moves that scroll view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollByParent : MonoBehaviour, IScrollHandler, IEventSystemHandler
{
    public ScrollRect targetScroll;

    public void OnScroll(PointerEventData eventData)
    {
        targetScroll.OnScroll(eventData);
    }
}
