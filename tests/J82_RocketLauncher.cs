using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using UnityEngine;
using Xunit;

/// <summary>J82: RocketTargetController pairs a meteor with the nearest launcher that has ammo and power, within
/// maxDistanceToShotTarget; a meteor below minTargetY is given up; a meteor a rocket damaged leaves the targets.
/// Start: the game's Meteor launched (StartMeteor, as the weather system launches it; launchers are registered by
/// hand, no supplier).</summary>
public class J82_RocketLauncher : EngineTest
{

    static RocketLauncher Launcher(RocketTargetController c, Vector3 pos, int ammo, bool power)
    {
        var go = new GameObject("launcher");
        go.transform.position = pos;
        var l = go.AddComponent<RocketLauncher>();
        l.State = new InitState(l, false);   // resting state (the prefab's aimers and supplier are not built here)
        l.ammoAmount = ammo;
        l.HasPower = power;
        c.AddLauncher(l);
        return l;
    }

    static Meteor At(Vector3 pos)
    {
        var go = new GameObject("meteor");
        go.transform.position = pos;
        go.AddComponent<Rigidbody>();
        var meteor = go.AddComponent<Meteor>();
        meteor.StartMeteor(null);
        return meteor;
    }

    [Fact]
    public void NearestArmedPoweredLauncherIsAimed()
    {
        var c = new GameObject("rockets").AddComponent<RocketTargetController>();
        Assert.Same(c, RocketTargetController.Instance);

        var far = Launcher(c, new Vector3(0, 0, 0), 3, true);        // 1000 away: not strictly closer than max
        var near = Launcher(c, new Vector3(0, 200, 0), 3, true);     // 800 away
        var empty = Launcher(c, new Vector3(0, 900, 0), 0, true);    // closest, but no ammo
        var dark = Launcher(c, new Vector3(0, 950, 0), 3, false);    // closest, but no power

        var meteor = At(new Vector3(0, 1000, 0));

        Assert.True(meteor.IsAimed);
        Assert.Same(meteor.Transform, near.AimTarget);
        Assert.Null(far.AimTarget);
        Assert.Null(empty.AimTarget);
        Assert.Null(dark.AimTarget);

        // A second meteor: the near launcher is taken, the far one is exactly at the max, so nobody is free.
        var second = At(new Vector3(0, 1000, 0));
        Assert.False(second.IsAimed);
        Assert.Equal(1, c.NumberOfActiveTargets());

        // A meteor below minTargetY is given up (marked aimed) and no launcher takes it.
        int removed = 0;
        c.OnRemove += () => removed++;
        var low = At(new Vector3(0, 650, 0));
        Assert.True(low.IsAimed);
        Assert.Null(far.AimTarget);
        Assert.Equal(1, removed);

        // Once the far launcher stands within range, the waiting meteor gets it on the next pass.
        far.transform.position = new Vector3(0, 600, 0);
        c.FindTargetToDestroy();
        Assert.True(second.IsAimed);
        Assert.Same(second.Transform, far.AimTarget);
        Assert.Equal(0, c.NumberOfActiveTargets());

        // A rocket's hit takes the meteor out of the targets and destroys it.
        second.OnRocketDamage();
        Frames(1);
        Assert.DoesNotContain(second, c.targets);
        Assert.Equal(2, removed);
        Assert.True(second == null);
    }
}
