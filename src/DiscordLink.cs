/*
 * Opens a Discord invite in the system's default browser.
 */
using UnityEngine;

public class DiscordLink : MonoBehaviour
{
    public void OpenLinkInBrowser()
    {
        Application.OpenURL("https://discord.gg/uVFAB6Q");
    }
}
