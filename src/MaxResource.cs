/*
 * Every frame, sets oxygen to 100 and adds 30 to both thirst and hunger, keeping the player's
 * needs topped up.
 */
using UltimateSurvival;
using UnityEngine;

public class MaxResource : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        MonoSingleton<PlayerOxygenUsage>.Instance.SetOxygenValue(100);
        PlayerEventHandler player = GameController.LocalPlayer;
        player.Thirst.Set(player.Thirst.Get() + 30);
        player.Hunger.Set(player.Hunger.Get() + 30);
    }
}
