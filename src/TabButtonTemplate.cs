/*
 * Passes this object's Button component, rather than the tab script, to its TabGroupTemplate on
 * click or selection. The TabGroup setter must be called before either event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class TabButtonTemplate : MonoBehaviour, IPointerClickHandler, ISelectHandler
{
    TabGroupTemplate tabGroup;

    public TabGroupTemplate TabGroup { set => tabGroup = value; }

    public void OnPointerClick(PointerEventData eventData)
    {
        tabGroup.OnTabSelected(GetComponent<Button>());
    }
    public void OnSelect(BaseEventData eventData)
    {
        tabGroup.OnTabSelected(GetComponent<Button>());
    }

}
