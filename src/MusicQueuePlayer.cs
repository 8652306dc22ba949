/*
 * Keeps registered pushers with the priority each reported at registration, and picks the highest
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicQueuePlayer
{
    Dictionary<IMusicQueuePusher, int> priorityMap = new Dictionary<IMusicQueuePusher, int>();

    public bool TryToRegister(IMusicQueuePusher pusher)
    {
        if (pusher == null) return false;
        // A duplicate is rejected, so the stored priority is not refreshed.
        if (priorityMap.ContainsKey(pusher)) return false;

        priorityMap.Add(pusher, pusher.Priority);
        return true;
    }

    public void Unregister(IMusicQueuePusher pusher)
    {
        // Unknown pushers are ignored; a null key throws.
        priorityMap.Remove(pusher);
    }

    public void UnregisterAll()
    {
        priorityMap.Clear();
    }

    public IMusicQueuePusher FindHighestPriorityMusic()
    {
        // Starting at 0 with >= means ties go to the later entry enumerated, negative priorities
        // are never chosen, and an empty map returns null.
        int highestPriority = 0;
        IMusicQueuePusher music = null;
        foreach (var item in priorityMap)
        {
            if (item.Value >= highestPriority)
            {
                highestPriority = item.Value;
                music = item.Key;
            }
        }
        return music;
    }
}
