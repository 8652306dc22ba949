using System.Collections.Generic;
using Evlemex.OccupyMars.FuseManagement;
using UnityEngine;
using Xunit;

/// <summary>
/// J26: a fuse box burns a required fuse (FuseBox.DemageRandomFuse): the global switch is locked and smoke rises; the
/// burnt fuse pulled from its slot is repaired, which frees the global switch and stops the smoke, and leaves the slot
/// dark; put back, fuse and switch light up again. Fuse.TurnFuse with the inventory not managed (the path setup and
/// loading take), so no player inventory is needed.
/// </summary>
public class J26_Fuses : EngineTest
{
    [Fact]
    public void BurntFuseLocksTheGlobalSwitchUntilPulledAndPutBack()
    {
        var sound = new GameObject("SoundManager");
        sound.SetActive(false);
        new GameObject("SFX ONE SHOOT").transform.SetParent(sound.transform);
        new GameObject("InterfaceAudio").transform.SetParent(sound.transform);
        sound.AddComponent<SoundManager>();
        sound.SetActive(true);

        var boxGo = new GameObject("FuseBox");
        boxGo.SetActive(false);
        var box = boxGo.AddComponent<FuseBox>();
        var lamp = boxGo.AddComponent<MeshRenderer>();
        lamp.material = new Material((Shader)null);
        Set(box, "fuseboLamp", lamp);
        var smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
        Set(box, "particleSmoke", smoke);
        box.fuses = new Fuse[2];
        for (int i = 0; i < 2; i++)
        {
            var switchGo = new GameObject("FuseSwitch" + i);
            switchGo.transform.SetParent(boxGo.transform);
            var fuseSwitch = switchGo.AddComponent<FuseSwitch>();
            fuseSwitch.meshRenderer = switchGo.AddComponent<MeshRenderer>();
            Set(fuseSwitch, "outline", switchGo.AddComponent<cakeslice.Outline>());
            var fuseGo = new GameObject("Fuse" + i);
            fuseGo.transform.SetParent(boxGo.transform);
            box.fuses[i] = fuseGo.AddComponent<Fuse>();
            Set(box.fuses[i], "meshRenderer", fuseGo.AddComponent<MeshRenderer>());
            box.fuses[i].fuseSwitch = fuseSwitch;
        }
        boxGo.SetActive(true);
        Frames(1);
        box.SetRandomCorrectPaths(new List<PowerDirection> { PowerDirection.Global, PowerDirection.Forward }, 2);
        Fuse global = box.fuses[0], fuse = box.fuses[1];
        Assert.Equal(PowerDirection.Forward, fuse.powerDirection);

        // With the global fuse out, the box burns the other required fuse: the global switch is locked, smoke rises.
        global.TurnFuse(false);
        box.DemageRandomFuse();
        Assert.True(fuse.damaged);
        Assert.False(global.damaged);
        Assert.True(global.fuseSwitch.IsLocked);
        Assert.True(smoke.isPlaying);
        Assert.Equal(Color.red, lamp.material.color);

        fuse.TurnFuse(false); // pulled: repaired, the switch freed, the smoke stopped
        Assert.False(fuse.damaged);
        Assert.False(global.fuseSwitch.IsLocked);
        Assert.False(smoke.isPlaying);
        Assert.False(fuse.IsInSlot());
        Assert.False(fuse.fuseSwitch.IsActive());

        fuse.TurnFuse(false);
        Assert.True(fuse.IsInSlot());
        Assert.True(fuse.fuseSwitch.IsActive());
        Assert.True(fuse.fuseSwitch.IsOn);
    }
}
