/*
 * Publishes Discord rich presence through a lazily created singleton that survives scene loads.
 * UpdateActivity creates the SDK client on demand, builds an activity with the given state and a
 * start timestamp, and sends it; Update pumps SDK callbacks every frame. A callback exception or
 * disabling the component disposes the client, so the next UpdateActivity builds a fresh one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Discord;

[DisallowMultipleComponent]
public class DiscordController : MonoBehaviour
{
    private readonly long applicationID = 0;
    public List<string> desList = new List<string>() { "In Lobby", "Playing Campaign", "Playing Free Play", "Playing Tutorials", "Playing Co-Op" };

    private Discord.Discord discord;
    private ActivityManager activityManager;
    private Activity activity;

    private int timeStartGame;

    private static DiscordController s_instance;

    public static DiscordController Instance
    {
        get
        {
            // With no instance yet, a new GameObject carrying this component is created and kept
            // across scene loads.
            if (s_instance == null)
            {
                DiscordController controller = new GameObject("DiscordController").AddComponent<DiscordController>();
                DontDestroyOnLoad(controller.gameObject);
                s_instance = controller;
                return controller;
            }
            else
            {
                return s_instance;
            }
        }
    }

    void Start()
    {
        timeStartGame = GetCurrentUnixTime();
    }

    void Update()
    {
        try
        {
            discord?.RunCallbacks();
        }
        catch
        {
            TurnOffDiscord();
        }
    }

    private void OnDisable()
    {
        TurnOffDiscord();
    }

    public void InitDiscord()
    {

        try
        {
            // NoRequireDiscord lets creation go ahead without a running Discord client; any
            // failure is swallowed and discord stays null, so UpdateActivity retries on its next
            // call.
            discord = new Discord.Discord(applicationID, (UInt64)CreateFlags.NoRequireDiscord);
            activityManager = discord.GetActivityManager();
        }
        catch
        {
        }
    }

    public void UpdateActivity(string state)
    {
        if (discord == null)
        {
            InitDiscord();
        }
        // Timestamps.Start is the time captured in Start, so Discord shows time elapsed since this
        // component started, not since this call.
        activity = new Discord.Activity
        {
            State = state,
            Details = "Survival",
            Timestamps =
            {
                Start = timeStartGame,
            },
            Assets =
            {
                LargeImage = "occupy_discord_1024",
                LargeText = "Occupy Mars",
                SmallImage = "ikon_1024",
                SmallText = "Still Occupy Mars"
            }
        };

        // Without a manager the activity is built but never sent.
        if (activityManager == null)
        {
            return;
        }
        activityManager.UpdateActivity(activity, (res) =>
        {
            if (res != Discord.Result.Ok)
            {
                Debug.LogError("Something went wrong: " + res.ToString());
            }
        });
    }

    int GetCurrentUnixTime()
    {
        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // Whole seconds since the Unix epoch in UTC, truncated by the int cast.
        return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
    }

    void TurnOffDiscord()
    {
        discord?.Dispose();
        discord = null;
        activityManager = null;
    }
}
