/*
 * Removes itself as soon as it is enabled, unless sleep is set.
 */
using UnityEngine;

public class TeleportPlayer : MonoBehaviour
{
    public bool sleep = false;
    private void OnEnable()
    {
        if (sleep == true)
            return;

        Destroy(this);
    }
}
