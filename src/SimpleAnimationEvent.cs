/*
 * Relays animation event calls to UnityEvents wired in the inspector. OnStart, StopBurst and
 * FinishAnimation each invoke their matching event, and the last two also write a log line.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleAnimationEvent : MonoBehaviour
{
    Animator anim;
    public UnityEvent OnStartEv=new UnityEvent();
    public UnityEvent StopBurstEv = new UnityEvent();
    public UnityEvent FinishAnimationEv = new UnityEvent();

    void Start()
    {
        anim = GetComponent<Animator>();
    }
    public void OnStart()
    {
        OnStartEv.Invoke();
    }
    public void StopBurst()
    {
        StopBurstEv.Invoke();
        Debug.Log("StopBurst: ");
    }
    public void FinishAnimation()
    {
        FinishAnimationEv.Invoke();
        Debug.Log("FinishAnimation: ");
    }
}
