/*
 * Checks the dev points manager end to end. NewManager builds each manager from in-memory assets
 * and writes them into its fields by name: five categories of three levels each, one PlantGrowed
 * activity worth 50 Botany exp, a first-time factor of 3, and no perks. The first test raises
 * Botany through exp and watches the level-up event, then saves through DataManager's save event
 * and reads the data into a second, fresh manager. The second test pushes Botany to its cap. Each
 * manager is initialised before use and deinitialised in a finally block.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using UnityEngine;
using Xunit;

/// <summary>J39: an activity's exp raises a category's level and points; DataManager's save writes them and a load reads them back.</summary>
public class J39_DevPoints : EngineTest
{
    static DevPointsManager NewManager()
    {
        var points = ScriptableObject.CreateInstance<DevPointsDescription>();
        var elements = new List<DevPointsDescription.DescriptionElement>();
        foreach (var tech in new[] { TechTreeEnums.Category.Botany, TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity,
                                     TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics })
        {
            // Held as object so that every field write lands on the very instance added to the
            // list, which matters if the element is a value type.
            object e = new DevPointsDescription.DescriptionElement();
            Set(e, "tech", tech);
            Set(e, "maxPoints", 3);
            Set(e, "expToReachFirstPoint", 100f);
            elements.Add((DevPointsDescription.DescriptionElement)e);
        }
        Set(points, "descriptionElements", elements);

        // Held as object for the same reason as the description elements.
        object exp = new PlayerActivity.ExpDescription();
        Set(exp, "tech", TechTreeEnums.Category.Botany);
        Set(exp, "expToAdd", 50f);
        var grown = new PlayerActivity(TechTreeEnums.ActivityType.PlantGrowed);
        Set(grown, "expList", new List<PlayerActivity.ExpDescription> { (PlayerActivity.ExpDescription)exp });
        // Only PlantGrowed is described, so any other activity type finds no entry and gives no
        // exp.
        var activities = ScriptableObject.CreateInstance<ActivitiesDescritpion>();
        Set(activities, "firstActivityFactor", 3f);
        Set(activities, "playerActivities", new List<PlayerActivity> { grown });

        var perks = ScriptableObject.CreateInstance<PerksDescription>();
        Set(perks, "techTreePerks", new List<TechTreePerk>());
        Set(perks, "playerPerks", new List<PlayerPerk>());

        var manager = new DevPointsManager();
        Set(manager, "devPointsDescription", points);
        Set(manager, "activitiesDescription", activities);
        Set(manager, "perksDescription", perks);
        return manager;
    }

    [Fact]
    public void ExpRaisesLevelsAndPointsAndIsSavedAndLoaded()
    {
        var manager = NewManager();
        // Built like the first manager but never given exp, so whatever it reports after Load must
        // come from the save.
        var loaded = NewManager();
        var levelUps = new List<TechTreeEnums.Category>();
        manager.Init();
        try
        {
            // Each level gained adds its category once, so two levels leave two Botany entries.
            manager.AddDevPointEvent.AddListener(levelUps.Add);

            // First time: 50 exp x factor 3 = 150 -> level 1 (threshold 100), 50 left.
            manager.AddExp(TechTreeEnums.ActivityType.PlantGrowed);
            Assert.Equal(1, manager.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
            Assert.Equal(50f, manager.GetCurrentExp(TechTreeEnums.Category.Botany));

            // Then 4 units x 50 = 200 -> 250, threshold for level 2 is 200 -> level 2, 50 left.
            manager.AddExp(TechTreeEnums.ActivityType.PlantGrowed, 4);
            Assert.Equal(2, manager.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
            Assert.Equal(50f, manager.GetCurrentExp(TechTreeEnums.Category.Botany));
            Assert.Equal(new[] { TechTreeEnums.Category.Botany, TechTreeEnums.Category.Botany }, levelUps);
            // Exp only went to Botany, so every other category stays at zero.
            Assert.Equal(0, manager.GetCurrentDevPoints(TechTreeEnums.Category.Chemistry));

            // An activity with no description gives nothing.
            manager.AddExp(TechTreeEnums.ActivityType.PlantWithered, 10);
            Assert.Equal(2, manager.GetCurrentDevPoints(TechTreeEnums.Category.Botany));

            // The game's save event writes every category under its own key.
            var dataManager = new GameObject("DataManager").AddComponent<DataManager>();
            dataManager.InvokeOnSaveData();
            Assert.True(ES2.Exists("TechTreeData?tag=DevPointBotany"));
            Assert.True(ES2.Exists("TechTreeData?tag=ActivitiesDoneStatus"));

            loaded.Init();
            loaded.Load();
            Assert.Equal(2, loaded.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
            // Both the level and the leftover exp survive the round trip.
            Assert.Equal(50f, loaded.GetCurrentExp(TechTreeEnums.Category.Botany));

            // The first-time factor is spent: one more unit gives 50, not 150.
            loaded.AddExp(TechTreeEnums.ActivityType.PlantGrowed);
            // The 50 left over plus 50 makes 100, below the level 3 threshold of 300, so it all
            // stays as exp.
            Assert.Equal(100f, loaded.GetCurrentExp(TechTreeEnums.Category.Botany));
        }
        finally
        {
            // Runs even when an assert fails, so both managers' Init is undone before the next
            // test.
            manager.DeInit();
            loaded.DeInit();
        }
    }

    [Fact]
    public void LevelsStopAtTheCategoryMaximum()
    {
        var manager = NewManager();
        var maxed = new List<TechTreeEnums.Category>();
        manager.Init();
        try
        {
            manager.MaxDevPointEvent.AddListener(maxed.Add);
            // 150 + 100 x 50 = 5150 exp: thresholds 100, 200, 300 reach the maximum of 3 levels.
            manager.AddExp(TechTreeEnums.ActivityType.PlantGrowed);
            // After the first call Botany is level 1 with 50 left. The 5000 added here pass the
            // 200 and 300 thresholds, and the remaining exp raises nothing more.
            manager.AddExp(TechTreeEnums.ActivityType.PlantGrowed, 100);
            Assert.Equal(3, manager.GetCurrentDevPoints(TechTreeEnums.Category.Botany));

            // A further level asked for at the maximum is refused and reported.
            manager.AddDevPointLevel(TechTreeEnums.Category.Botany);
            Assert.Equal(3, manager.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
            // Exactly one entry across both the exp and the refused call.
            Assert.Equal(new[] { TechTreeEnums.Category.Botany }, maxed);
        }
        finally
        {
            manager.DeInit();
        }
    }
}
