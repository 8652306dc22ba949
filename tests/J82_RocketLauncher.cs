using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using UnityEngine;
using Xunit;

/// <summary>J82: RocketTargetController pairs a meteor with the nearest launcher that has ammo and power, within
/// maxDistanceToShotTarget; a meteor below minTargetY is given up. Narrow start: the controller's AddTarget (the
/// weather system that spawns meteors is not in the scene; launchers are registered by hand, no supplier).</summary>
public class J82_RocketLauncher : EngineTest
{
    class Meteor : IRocketAimTarget
    {
        public Transform Transform { get; set; }
        public bool IsAimed { get; set; }
        public bool IsActive => true;
        public void OnRocketDamage() { }
    }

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
        return new Meteor { Transform = go.transform };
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
        c.AddTarget(meteor);

        Assert.True(meteor.IsAimed);
        Assert.Same(meteor.Transform, near.AimTarget);
        Assert.Null(far.AimTarget);
        Assert.Null(empty.AimTarget);
        Assert.Null(dark.AimTarget);

        // A second meteor: the near launcher is taken, the far one is exactly at the max, so nobody is free.
        var second = At(new Vector3(0, 1000, 0));
        c.AddTarget(second);
        Assert.False(second.IsAimed);
        Assert.Equal(1, c.NumberOfActiveTargets());

        // A meteor below minTargetY is given up (marked aimed) and no launcher takes it.
        int removed = 0;
        c.OnRemove += () => removed++;
        var low = At(new Vector3(0, 650, 0));
        c.AddTarget(low);
        Assert.True(low.IsAimed);
        Assert.Null(far.AimTarget);
        Assert.Equal(1, removed);

        // Once the far launcher stands within range, the waiting meteor gets it on the next pass.
        far.transform.position = new Vector3(0, 600, 0);
        c.FindTargetToDestroy();
        Assert.True(second.IsAimed);
        Assert.Same(second.Transform, far.AimTarget);
        Assert.Equal(0, c.NumberOfActiveTargets());
    }
}
