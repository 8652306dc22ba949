using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes OnTriggerExit reliable: a collider that is disabled or destroyed inside a trigger never
/// reports leaving it. A trigger calls NotifyTriggerEnter when something enters; the entering
/// object then gets this component, which calls the trigger's exit handler if the object is
/// disabled or destroyed before NotifyTriggerExit is called for it.
/// </summary>
public class ReliableOnTriggerExit : MonoBehaviour
{
    private readonly Dictionary<GameObject, Action<Collider>> watchers = new Dictionary<GameObject, Action<Collider>>();
    private Collider watchedCollider;

    public static void NotifyTriggerEnter(Collider other, GameObject caller, Action<Collider> onTriggerExit)
    {
        if (other == null || caller == null)
            return;

        ReliableOnTriggerExit reliable = other.gameObject.GetComponent<ReliableOnTriggerExit>();
        if (reliable == null)
        {
            reliable = other.gameObject.AddComponent<ReliableOnTriggerExit>();
        }
        reliable.watchedCollider = other;
        reliable.watchers[caller] = onTriggerExit;
    }

    public static void NotifyTriggerExit(Collider other, GameObject caller)
    {
        if (other == null || caller == null)
            return;

        ReliableOnTriggerExit reliable = other.gameObject.GetComponent<ReliableOnTriggerExit>();
        if (reliable == null)
            return;

        reliable.watchers.Remove(caller);
        if (reliable.watchers.Count == 0)
        {
            Destroy(reliable);
        }
    }

    private void OnDisable()
    {
        if (watchers.Count == 0)
            return;

        // The handlers call NotifyTriggerExit, which changes the dictionary, so a copy is walked.
        var pending = new List<KeyValuePair<GameObject, Action<Collider>>>(watchers);
        watchers.Clear();
        foreach (var watcher in pending)
        {
            if (watcher.Key != null)
            {
                watcher.Value?.Invoke(watchedCollider);
            }
        }
    }
}
