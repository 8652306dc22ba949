/*
 * On start it pushes DiscordController's desList entry 1 as the current activity and stops the
 * weather whenever the player's day cycle begins sleep, removing that handler in OnDestroy.
 */
using Evlemex.OccupyMars.Utils.Timer;
using UltimateSurvival;
using Evlemex.OccupyMars.GameSettings;
using UnityEngine;
using Evlemex.OccupyMars.Core;
public class CampaingEnvironment : MonoBehaviour
{    
    void Start()
    {
        DiscordController.Instance.UpdateActivity(DiscordController.Instance.desList[1]);       
        MonoSingleton<PlayerDayCycle>.Instance.OnStartSleep += PlayerGoSleep;
    }
    private void OnDestroy()
    {
        MonoSingleton<PlayerDayCycle>.Instance.OnStartSleep -= PlayerGoSleep;
    }
    void PlayerGoSleep()
    {
        MonoSingleton<WeatherEventSystem>.Instance.StopWeather();
    }
}
