/*
 * Forwards 3D and 2D trigger enter, exit and stay callbacks to UnityEvents wired in the inspector,
 * optionally only for colliders with one tag. Start only logs a warning when an attached Collider
 * or Collider2D is not a trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class LimoOnTrigger : MonoBehaviour
{
    /// <summary>
    /// Empty reacts to every collider; otherwise the other collider's tag must match through
    /// CompareTag.
    /// </summary>
    public string ReactOnlyOnThisTag = "";

    public UnityEvent OnEnter;
    public UnityEvent OnExit;
    public UnityEvent OnStay;

    void Start()
    {
        if (GetComponent<Collider>() != null)
        {
            if (!GetComponent<Collider>().isTrigger)
            {
                Debug.LogWarning(gameObject.name + " collider on this object is't  a trigger ");
            }
        }

        if (GetComponent<Collider2D>() != null)
        {
            if (!GetComponent<Collider2D>().isTrigger)
            {
                Debug.LogWarning(gameObject.name + " collider2D on this object is't  a trigger ");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (ReactOnlyOnThisTag != "")
        {
            if (!other.CompareTag(ReactOnlyOnThisTag))
            {
                return;
            }
        }

        // GetPersistentEventCount counts only listeners set in the inspector, so listeners added
        // in code run only if at least one inspector listener exists.
        if (OnEnter.GetPersistentEventCount() > 0)
            OnEnter.Invoke();

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (ReactOnlyOnThisTag != "")
        {
            if (!collision.CompareTag(ReactOnlyOnThisTag))
            {
                return;
            }
        }

        if (OnEnter.GetPersistentEventCount() > 0)
            OnEnter.Invoke();


    }



    void OnTriggerExit(Collider other)
    {
        if (ReactOnlyOnThisTag != "")
        {
            if (!other.CompareTag(ReactOnlyOnThisTag))
            {
                return;
            }
        }

        if (OnExit.GetPersistentEventCount() > 0)
            OnExit.Invoke();

    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (ReactOnlyOnThisTag != "")
        {
            if (!collision.CompareTag(ReactOnlyOnThisTag))
            {
                return;
            }
        }

        if (OnExit.GetPersistentEventCount() > 0)
            OnExit.Invoke();

    }

    /// <summary>
    /// Stay callbacks come on each physics step while the collider remains inside, so OnStay
    /// listeners fire repeatedly.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (ReactOnlyOnThisTag != "")
        {
            if (!other.CompareTag(ReactOnlyOnThisTag))
            {
                return;
            }
        }

        if (OnStay.GetPersistentEventCount() > 0)
            OnStay.Invoke();

    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (ReactOnlyOnThisTag != "")
        {
            if (!collision.CompareTag(ReactOnlyOnThisTag))
            {
                return;
            }
        }

        if (OnStay.GetPersistentEventCount() > 0)
            OnStay.Invoke();

    }
}
