using System.Collections.Generic;
using Evlemex.OccupyMars.GameSettings;
using UnityEngine;
using Xunit;

/// <summary>J21: targets and map pins handed to TargetManager are tracked; with the HUD off they are kept without
/// helmet markers (ShowAllTargets rebuilds them later). Narrow start: TargetManager alone, HUD switched off, so no
/// marker prefabs, GUIController or player camera are needed; the tablet map's BaseMap is not built.</summary>
public class J21_TargetTracking : EngineTest
{
    [Fact]
    public void TargetsAreTrackedOnceAndRemovedByTransform()
    {
        bool hud = Values.Interface.ENABLE_HUD;
        Values.Interface.ENABLE_HUD = false;
        try
        {
            var tm = new GameObject("TargetManager").AddComponent<TargetManager>();
            var list = Get<List<Target>>(tm, "TargetList");
            list.Clear();

            var rock = new GameObject("Rock");
            rock.transform.position = new Vector3(10, 0, 5);
            tm.AddNewTransformTarget(rock.transform, TargetType.Mission);
            tm.AddNewTransformTarget(rock.transform, TargetType.Mission);
            // Another object of the same name on the same spot counts as the same target.
            var twin = new GameObject("Rock");
            twin.transform.position = rock.transform.position;
            tm.AddNewTransformTarget(twin.transform, TargetType.Mission);
            // The same object as another type is a second target.
            tm.AddNewTransformTarget(rock.transform, TargetType.Danger);
            tm.AddNewTransformTarget(null, TargetType.Mission);

            Assert.Equal(2, list.Count);
            Assert.Contains(Log, l => l.Contains("Double Target"));
            Assert.Null(list[0].GetGUILookAt());
            Assert.Same(rock.transform, list[0].GetTargetPoint());
            Assert.Equal(TargetType.Danger, list[1].GetTargetType());

            TargetManager.RemoveTransformTarget(rock.transform);
            Assert.Single(list);
            Assert.Equal(TargetType.Danger, list[0].GetTargetType());

            var pin = new GameObject("Pin");
            tm.AddMapPinTarget(pin, Color.red);
            var pins = Get<List<Target>>(tm, "mapPinsTargets");
            Assert.Single(pins);
            Assert.Equal(Color.red, pins[0].Color);
            Assert.Equal(TargetType.MapPin, pins[0].GetTargetType());
            list.Clear();
        }
        finally { Values.Interface.ENABLE_HUD = hud; }
    }
}
