/*
 * Implements click and select handlers with empty bodies, so these events do nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ITabButton : MonoBehaviour, IPointerClickHandler, ISelectHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
                
    }
    
    public void OnSelect(BaseEventData eventData)
    {
        
    }
}
