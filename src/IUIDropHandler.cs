/*
 * An EventSystem drop handler with a plain overload and one that takes an integer value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IUIDropHandler : IEventSystemHandler
{
    void OnDrop();
    void OnDrop(int value);
}
