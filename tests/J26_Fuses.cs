using Evlemex.OccupyMars.FuseManagement;
using UnityEngine;
using Xunit;

/// <summary>
/// J26: a burnt fuse pulled from its slot is repaired, frees the global switch once and leaves the slot dark; put
/// back, fuse and switch light up again. Narrower start than FusePanel: Fuse.TurnFuse with the inventory not managed
/// (the path setup and loading take), so no player inventory is needed.
/// </summary>
public class J26_Fuses : EngineTest
{
    [Fact]
    public void BurntFuseIsRepairedPulledAndPutBack()
    {
        var sound = new GameObject("SoundManager");
        sound.SetActive(false);
        new GameObject("SFX ONE SHOOT").transform.SetParent(sound.transform);
        new GameObject("InterfaceAudio").transform.SetParent(sound.transform);
        sound.AddComponent<SoundManager>();
        sound.SetActive(true);

        var switchGo = new GameObject("FuseSwitch");
        var fuseSwitch = switchGo.AddComponent<FuseSwitch>();
        fuseSwitch.meshRenderer = switchGo.AddComponent<MeshRenderer>();
        var fuseGo = new GameObject("Fuse");
        fuseGo.SetActive(false);
        var fuse = fuseGo.AddComponent<Fuse>();
        var fuseRenderer = fuseGo.AddComponent<MeshRenderer>();
        Set(fuse, "meshRenderer", fuseRenderer);
        fuse.fuseSwitch = fuseSwitch;
        fuseGo.SetActive(true);

        int unlocked = 0;
        fuse.unlockGlobalFuse = () => unlocked++;
        fuse.BurnYourself();
        Assert.True(fuse.damaged);

        fuse.TurnFuse(false);
        Assert.False(fuse.damaged);
        Assert.Equal(1, unlocked);
        Assert.Null(fuse.unlockGlobalFuse);
        Assert.False(fuse.IsInSlot());
        Assert.False(fuseSwitch.IsActive());

        fuse.TurnFuse(false);
        Assert.True(fuse.IsInSlot());
        Assert.True(fuseSwitch.IsActive());
        Assert.True(fuseSwitch.IsOn);
        Assert.Equal(1, unlocked);
    }
}
