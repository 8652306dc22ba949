using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UniStorm;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J20: NotificationController.ShowMessage hands the text to the info panel and records it in the
/// history with the Sol number and clock of the weather calendar; the history keeps the last 20, and
/// DisableWarningMessage drops messages until its time is up. Narrow start: the HUD's info panel alone
/// (the helmet bars and raycast displayer are not built); the backpack lights' case builds the gameplay scene.</summary>
public class J20_NotificationHistory : EngineTest
{
    InfoPanelManager BuildPanel()
    {
        new GameObject("Player").AddComponent<PlayerEventHandler>();
        var clock = new GameObject("UniStorm").AddComponent<UniStormSystem>();
        clock.TimeFlow = UniStormSystem.EnableFeature.Disabled;
        clock.Year = 2018; clock.Month = 6; clock.Day = 23; clock.Hour = 7; clock.Minute = 5;

        var panelObj = new GameObject("InfoPanel");
        var panel = panelObj.AddComponent<InfoPanelManager>();
        panel.m_Image = new GameObject("Border").AddComponent<Image>();
        panel.preAnimImage = new List<Image>();
        panel.textMessage = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
        panel.panelAnimator = panelObj.AddComponent<Animator>();
        new GameObject("Notifications").AddComponent<NotificationController>();
        // Language's State is static and outlives the engine reset of an earlier test: start it afresh, as a new run does.
        typeof(Language).GetProperty("State").SetValue(null, Language.InitializationState.NotInitialized);
        Assert.NotNull(Language.Instance);
        Frames(2);
        return panel;
    }

    [Fact]
    public void RecordedMessagesCarrySolAndTimeAndTheHistoryKeepsTwenty()
    {
        var panel = BuildPanel();
        var nc = NotificationController.Instance;

        nc.ShowMessage("Low oxygen", 10, false, InfoPanelManager.MType.Info, true);
        Assert.Same(nc, panel.listener);
        Assert.True(panel.m_Image.gameObject.activeSelf);
        var first = nc.NotificationCollection.Single();
        Assert.EndsWith(" 3", first.Day);
        Assert.Equal("· Low oxygen", first.Message);
        Assert.Equal("07:05", first.Time);

        nc.ShowMessage("not kept", 10, false, InfoPanelManager.MType.Info, false);
        Assert.Single(nc.NotificationCollection);

        for (int i = 0; i < 25; i++)
            nc.ShowMessage("m" + i, 10, false, InfoPanelManager.MType.Info, true);
        Assert.Equal(20, nc.NotificationCollection.Count);
        Assert.Equal("· m5", nc.NotificationCollection.First().Message);
        Assert.Equal("· m24", nc.NotificationCollection.Last().Message);
    }

    [Fact]
    public void DisabledWarningsAreDroppedUntilTheTimeIsUp()
    {
        BuildPanel();
        var nc = NotificationController.Instance;
        nc.DisableWarningMessage(1f);
        nc.ShowMessage("dropped", 10, false, InfoPanelManager.MType.Info, true);
        Assert.Empty(nc.NotificationCollection);

        for (int i = 0; i < 200 && Time.time < 2f; i++) EngineHost.Frame();
        nc.ShowMessage("shown", 10, false, InfoPanelManager.MType.Info, true);
        Assert.Equal("· shown", nc.NotificationCollection.Single().Message);
    }

    /// <summary>J20 (HUD): the suit's backpack lights copy the lowest of oxygen, stamina, hunger and thirst into the
    /// devices' fifth zone as the player's vitals and backpack oxygen change.</summary>
    [Fact]
    public void BackpackLightsMirrorTheLowestStat()
    {
        var scene = GameScene.Build();
        var zones = RGBcontroller.Instance.LastZoneGradientValues; // 0 oxygen, 1 stamina, 2 hunger, 3 thirst, 4 the lowest
        scene.HelmetGUI.SetBackpackOxygenValue(0.9f);
        scene.Player.Hunger.Set(80f);
        scene.Player.Thirst.Set(70f);
        scene.Player.Stamina.Set(10f);
        Assert.True(zones[1] < zones[3]);
        Assert.Equal(zones[1], zones[4]);

        scene.Player.Stamina.Set(90f);
        scene.HelmetGUI.SetBackpackOxygenValue(0.1f);
        Assert.True(zones[0] < zones[3]);
        Assert.Equal(zones[0], zones[4]);

        scene.HelmetGUI.SetBackpackOxygenValue(0.9f);
        scene.Player.Hunger.Set(20f);
        Assert.Equal(zones[2], zones[4]);
    }
}
