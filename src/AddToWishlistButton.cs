/*
 * Opens a store page in the Steam overlay when a UI event calls AddToWishlist.
 */
using Steamworks;
using UnityEngine;

public class AddToWishlistButton : MonoBehaviour
{
    public void AddToWishlist()
    {
        SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/758690/Occupy_Mars_The_Game/");
    }
}
