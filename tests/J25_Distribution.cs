using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// J25: a power switch's output share typed into its panel (PowerSwitchPanel: setCurrentIndex, then the field's
/// setDistrbution) is kept on the switch; when the shares pass 100 % the other outputs are cut back so they sum to
/// 100 % again, the edited output keeping what was typed; an emptied field shows the stored share again. The switch's
/// outputs have no cable plugged (the plugged branch re-runs the hub's plug path of a built network).
/// </summary>
public class J25_Distribution : EngineTest
{
    [Fact]
    public void TypedShareIsKeptAndTheOthersTrimmedTo100Percent()
    {
        var sound = new GameObject("SoundManager");
        sound.SetActive(false);
        new GameObject("SFX ONE SHOOT").transform.SetParent(sound.transform);
        new GameObject("InterfaceAudio").transform.SetParent(sound.transform);
        sound.AddComponent<SoundManager>();
        sound.SetActive(true);

        var go = new GameObject("PowerSwitch");
        go.SetActive(false); // before the build completes: no panel wiring runs
        var powerSwitch = go.AddComponent<PowerContainer>();
        var hub = go.AddComponent<PowerHubManager>();
        hub.pluggedDragCable = new List<PowerDragCable>(new PowerDragCable[12]);
        powerSwitch.outHub = hub;
        powerSwitch.upgradesCount = 1; // 12 outputs, three pages of 4
        powerSwitch.valueDistribution = new List<float> { 0.5f, 0.3f, 0.2f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };

        var panel = new GameObject("PowerSwitchPanel").AddComponent<PowerSwitchPanel>();
        panel.elecSubsSwitch = powerSwitch;
        for (int i = 0; i < 4; i++)
        {
            panel.distributionTMP.Add(new GameObject("Share" + i).AddComponent<TMP_InputField>());
            panel.outNumber.Add(new GameObject("OutLabel" + i).AddComponent<TextMeshProUGUI>());
        }
        panel.totalInputTMP = new GameObject("TotalIn").AddComponent<TextMeshProUGUI>();
        panel.totalOutputTMP = new GameObject("TotalOut").AddComponent<TextMeshProUGUI>();
        Frames(1);
        Assert.Equal("30", panel.distributionTMP[1].text);

        panel.setCurrentIndex(0);
        panel.setDistrbution("70");
        var shares = powerSwitch.valueDistribution;
        Assert.Equal(0.7f, shares[0]);
        Assert.Equal(1f, shares.Sum(), 3);
        Assert.InRange(shares[1], 0.01f, 0.29f);
        Assert.InRange(shares[2], 0.01f, 0.19f);
        Assert.True(shares[1] > shares[2]); // cut in proportion: the larger share keeps more
        Assert.Equal(0f, shares[3]);
        Assert.Equal("70", panel.distributionTMP[0].text);

        // An emptied field changes nothing and shows the stored share again.
        panel.distributionTMP[0].text = "";
        panel.setDistrbution("");
        Assert.Equal("70", panel.distributionTMP[0].text);
        Assert.Equal(0.7f, shares[0]);

        // On the second output page the second slot is output 6; its emptied field shows output 6's share again.
        panel.PageRight();
        Assert.Equal("6", panel.outNumber[1].text);
        panel.setCurrentIndex(panel.outNumber[1]);
        panel.setDistrbution("30");
        Assert.Equal(0.3f, shares[5]);
        panel.distributionTMP[1].text = "";
        panel.setDistrbution("");
        Assert.Equal("30", panel.distributionTMP[1].text);
        Assert.Equal(0.3f, shares[5]);
    }
}
