using _01_TelsaRen.Scripts.SDK;
using UnityEngine;
using Xunit;

/// <summary>J69: SDKFacade starts the Steam manager; the launch check refuses and the game quits, no DLC is owned,
/// and the Discord activity finds no client running.</summary>
public class J69_PlatformServices : EngineTest
{
    [Fact]
    public void SteamLaunchCheckQuitsAndNothingIsOwned()
    {
        var sdk = SDKFacade.Instance;

        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(1, EngineHost.Run(100));
        Assert.False(sdk.Initialized);
        Assert.False(sdk.IsInitialized());
        Assert.Contains(Log, l => l.Contains("No SDK connected!"));
        Assert.False(sdk.IsDLCBought(DLC.DLC_Steam_ExclusiveSuit));
        Assert.Same(sdk, SDKFacade.Instance);
    }

    [Fact]
    public void DiscordActivityFindsNoClient()
    {
        var discord = DiscordController.Instance;
        discord.UpdateActivity(discord.desList[0]);
        Frames(2);

        Assert.Null(Get<Discord.Discord>(discord, "discord"));
        Assert.Null(Get<Discord.ActivityManager>(discord, "activityManager"));
        Assert.Equal("In Lobby", Get<Discord.Activity>(discord, "activity").State);
        Assert.DoesNotContain(Log, l => l.Contains("Something went wrong"));
        Assert.Same(discord, DiscordController.Instance);
    }
}
