/*
 * Opens a Steam community news page in the Steam overlay through Steamworks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Steamworks;

public class UpdateLink : MonoBehaviour {

    public void OpenLink() {
        SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/app/YOUR_STEAM_APP_ID/allnews/");
    }
}
