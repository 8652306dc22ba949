/*
 * Passes scroll-wheel events received on this object to an assigned ScrollRect, so scrolling also
 * works over this element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollInputGiver : MonoBehaviour, IScrollHandler {
    [SerializeField] protected ScrollRect scrollRect;
    public ScrollRect ScrollRect {
        get => scrollRect;
        set => scrollRect = value;
    }
    public virtual void OnScroll(PointerEventData eventData) {
        scrollRect.OnScroll(eventData);
    }
}
