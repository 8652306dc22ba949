/*
 * Reports this tab to its TabGroupOptions on both pointer click and selection, so mouse and
 * navigation input pick tabs alike.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class TabButtonOptions : MonoBehaviour, IPointerClickHandler, ISelectHandler
{
    public TabGroupOptions tabGroup;

    public void OnPointerClick(PointerEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }
    public void OnSelect(BaseEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }
}
