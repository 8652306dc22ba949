/*
 * An EventSystem handler for a split, with an overload that takes an integer value.
 */
using UnityEngine.EventSystems;

public interface ISplitHandler : IEventSystemHandler
{
    void OnSplit();
    void OnSplit(int value);
}
