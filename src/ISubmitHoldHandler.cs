/*
 * Two EventSystem callbacks for a held submit: one for the press down and one for the hold.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ISubmitHoldHandler : IEventSystemHandler
{
    void OnSubmitHoldDown();
    void OnSubmitHold();
}
