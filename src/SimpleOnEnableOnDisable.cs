/*
 * Invokes Inspector-assigned UnityEvents whenever this component is enabled or disabled, including
 * when its GameObject is activated or deactivated.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleOnEnableOnDisable : MonoBehaviour
{
    public UnityEvent WhenEnable;

    public UnityEvent WhenDisable;

    public void OnEnable()
    {
        if(WhenEnable!=null)
            WhenEnable.Invoke();
    }

    public void OnDisable()
    {
        if (WhenDisable != null)
            WhenDisable.Invoke();
    }
}
