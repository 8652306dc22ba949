using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An event shared through an asset: whoever holds the asset may raise it or listen to it.
/// </summary>
[CreateAssetMenu(menuName = "Events/Void Event Channel")]
public class VoidEventChannelSO : ScriptableObject
{
    public UnityAction OnEventRaised;

    public void RaiseEvent()
    {
        OnEventRaised?.Invoke();
    }
}
