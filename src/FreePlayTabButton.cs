/*
 * Forwards UI events to its tab group: a pointer click or a submit marks the button as clicked,
 * while selection by navigation only highlights it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FreePlayTabButton : MonoBehaviour, IPointerClickHandler, ISelectHandler, ISubmitHandler
{
    [SerializeField] private FreePlayTabGroup tabGroup;
    public FreePlayTabGroup TabGroup => tabGroup;

    public void OnPointerClick(PointerEventData eventData)
    {
        tabGroup.OnClicked(this);
    }
    
    public void OnSelect(BaseEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }
    
    public void OnSubmit(BaseEventData eventData)
    {
        tabGroup.OnClicked(this);
    }
}
