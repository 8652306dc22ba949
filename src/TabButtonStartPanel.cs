/*
 * Reports this tab to its TabGroupStartPanel on both pointer click and selection. Underline is
 * exposed for other code to use and is not touched here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class TabButtonStartPanel : MonoBehaviour, IPointerClickHandler, ISelectHandler
{
    public TabGroupStartPanel tabGroup;
    public GameObject Underline;
    public void OnPointerClick(PointerEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }
    public void OnSelect(BaseEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }
}
