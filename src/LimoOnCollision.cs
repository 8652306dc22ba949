/*
 * Forwards the 3D and 2D collision enter, exit and stay messages to three inspector-assigned
 * UnityEvents, one per phase. Each handler invokes its event only when the event has persistent
 * listeners, so a listener added only from code with AddListener is never called.
 */
using UnityEngine;
using UnityEngine.Events;

public class LimoOnCollision : MonoBehaviour
{
    public UnityEvent OnEnter;
    public UnityEvent OnExit;
    public UnityEvent OnStay;
    
    void Start()
    {
        // Trigger colliders receive OnTrigger messages instead of the OnCollision messages handled
        // below, so none of these events would fire; the check only logs a warning.
        if (GetComponent<Collider>() && GetComponent<Collider>().isTrigger)
            Debug.LogWarning(gameObject.name + " collider on this object is a trigger ");
        
        if (GetComponent<Collider2D>() && GetComponent<Collider2D>().isTrigger)
            Debug.LogWarning(gameObject.name + " collider2D on this object is  a trigger ");
    }

    void OnCollisionEnter(Collision other)
    {
        if (OnEnter.GetPersistentEventCount() > 0)
        {
            OnEnter.Invoke();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (OnEnter.GetPersistentEventCount() > 0)
        {
            OnEnter.Invoke();
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (OnExit.GetPersistentEventCount() > 0)
        {
            OnExit.Invoke();
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (OnExit.GetPersistentEventCount() > 0)
        {
            OnExit.Invoke();
        }
    }

    void OnCollisionStay(Collision other)
    {
        if (OnStay.GetPersistentEventCount() > 0)
        {
            OnStay.Invoke();
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (OnStay.GetPersistentEventCount() > 0)
        {
            OnStay.Invoke();
        }
    }
}
