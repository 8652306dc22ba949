/*
 * Scrolls this UI element into view through the assigned ScrollRectScroller whenever it is
 * clicked, selected or submitted. The target is this object's own RectTransform, looked up in
 * Start and again on demand while still unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectScrollerOnSelect : MonoBehaviour, ISelectHandler, IEventSystemHandler, ISubmitHandler, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		this.AssignTarget();
		this.scroller.ScrollToTargetIfIsNotOnScreen(this.target);
	}

	public void OnSelect(BaseEventData eventData)
	{
		this.AssignTarget();
		this.scroller.ScrollToTargetIfIsNotOnScreen(this.target);
	}

	public void OnSubmit(BaseEventData eventData)
	{
		this.AssignTarget();
		this.scroller.ScrollToTargetIfIsNotOnScreen(this.target);
	}

	private void Start()
	{
		this.AssignTarget();
	}

	private void AssignTarget()
	{
		if (this.target == null)
		{
			this.target = base.gameObject.GetComponent<RectTransform>();
		}
	}

	[SerializeField]
	private ScrollRectScroller scroller;

	private RectTransform target;
}
