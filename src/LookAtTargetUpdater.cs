/*
 * Raises the static LookEvent ten times a second, starting one second after Start, for every
 * subscribed LookAtTarget.
 */
using TMPro;
using UnityEngine;

public class LookAtTargetUpdater : MonoBehaviour
{
    public delegate void LookAtEvent();
    public static LookAtEvent LookEvent;

    void Start()
    {
        InvokeRepeating("Count", 1, .1f);
    }
    void Count()
    {
        if (LookEvent != null)
        {
            LookEvent();
        }
    }
}
