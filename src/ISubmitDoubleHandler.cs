/*
 * An EventSystem handler for a double submit that receives no event data.
 */
using UnityEngine.EventSystems;

public interface ISubmitDoubleHandler : IEventSystemHandler
{
    void OnSubmitDouble();
}
