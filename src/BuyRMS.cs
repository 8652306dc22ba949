/*
 * Opens a store page in the Steam overlay when a UI event calls AddToWishlist.
 */
using Steamworks;
using UnityEngine;

public class BuyRMS : MonoBehaviour
{
    public void AddToWishlist()
    {
        SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/864680/Rover_Mechanic_Simulator/");
    }
}
