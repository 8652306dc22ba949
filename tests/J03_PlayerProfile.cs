/*
 * Runs the profile-editor flow through the real menu components, with no scene: Avatar builds
 * inactive character models whose face-part lists, colours, meshes and suit helpers are filled by
 * reflection, and the test wires a profile panel, its UI and a MainMenu the same way. Each object
 * is activated only after wiring, so Unity's lifecycle methods see complete fields. One frame
 * runs, MainMenu.ProfilePanelInit is called, and the panel opens. Edits and a save follow, then
 * checks on the stored keys and on the menu character. Last, a V7 record is written under the same
 * tag to check migration.
 */
using System.Collections.Generic;
using System.Linq;
using Evlemex;
using PlayerProfile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J03: the profile editor opened in the main menu (MainMenu.ProfilePanelInit wires it; Start loads the
/// profile), a name, head, hair and physique chosen, then ProfileEditor.OnSaveDataButton: the profile is saved under
/// "playerProfile?tag=playerProfile" as V9 and read back, and the menu's character is refreshed with it
/// (ActorProfileUpdater.OnSaveFinished); a one-letter name is replaced; an old V7 profile is migrated to V9.</summary>
public class J03_PlayerProfile : EngineTest
{
    /// <summary>
    /// The test sets the static DataManager.Instance, so it is cleared here to keep it from leaking
    /// into later tests.
    /// </summary>
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    /// <summary>An avatar model: face parts (three heads, two hairs, a beard), colours, the suit models.</summary>
    static T Avatar<T>(string name) where T : ActorProfileUpdater
    {
        // Kept inactive while components are added and wired, so Unity does not run their Awake on
        // unset fields.
        var model = new GameObject(name);
        model.SetActive(false);
        var face = model.AddComponent<FacePartsChanger>();
        // Takes the first object of GameScene.FaceParts for each index, so Parts("Head", 3, 3)
        // yields Head0, Head1 and Head2.
        List<GameObject> Parts(string part, int count, int renderers) => Enumerable.Range(0, count).Select(i => GameScene.FaceParts(part + i, renderers)[0]).ToList();
        Set(face, "avatarHeads", GameScene.Sexes<FacePartsChanger.FacesPartsData>("maleHeads", "femaleHeads", Parts("Head", 3, 3)));
        Set(face, "avatarHairs", GameScene.Sexes<FacePartsChanger.HairsPartsData>("maleHairs", "femaleHairs", Parts("Hair", 2, 1)));
        Set(face, "avatarBeards", GameScene.Sexes<FacePartsChanger.BeardsPartsData>("maleBeards", "femaleBeards", GameScene.FaceParts("Beard", 1)));
        foreach (var f in new[] { "hairColors", "eyeColors", "skinColors" }) Set(face, f, new List<Color> { Color.gray, Color.red });
        // Generic, so the same wiring serves the menu's ActorProfileUpdater and the editor's
        // PlayerProfileAvatarEditor preview.
        var actor = model.AddComponent<T>();
        foreach (var f in new[] { "sourceskinnedMeshRenderer", "sourceskinnedMeshRendererFemale", "sourceskinnedMeshRendererHelmet", "backpack" })
            Set(actor, f, GameScene.Mesh(model, f));
        Set(actor, "maleSuit", GameScene.Mesh(model, "maleSuit").gameObject);
        Set(actor, "currentBody", Get<GameObject>(actor, "maleSuit"));
        Set(actor, "femaleSuit", GameScene.Mesh(model, "femaleSuit").gameObject);
        var suits = new List<SuitProfileHelper>();
        // One SuitProfileHelper per SuitProfile value, each with its own male, female and helmet
        // meshes.
        foreach (SuitProfile p in System.Enum.GetValues(typeof(SuitProfile)))
        {
            var helper = new GameObject("Suit" + p).AddComponent<SuitProfileHelper>();
            Set(helper, "currentProfile", p);
            foreach (var f in new[] { "maleSkinnedMeshRenderer", "femaleSkinnedMeshRenderer", "helmetSkinnedMeshRenderer" })
                Set(helper, f, GameScene.Mesh(helper.gameObject, f));
            suits.Add(helper);
        }
        Set(actor, "avaiableSuits", suits);
        GameScene.Deserialized(model);
        return actor;
    }

    [Fact]
    public void SavedProfileRefreshesTheMenuCharacterAndV7Migrates()
    {
        // Inactive, so DataManager.Awake does not run its start-up setup; only the Instance static
        // is needed here.
        var dm = new GameObject("DataManager");
        dm.SetActive(false);
        DataManager.Instance = dm.AddComponent<DataManager>();
        var actor = Avatar<ActorProfileUpdater>("MenuActor");
        var preview = Avatar<PlayerProfileAvatarEditor>("Preview");

        // The profile panel (closed), its UI with a button per face part and colour.
        var panel = new GameObject("ProfilePanel");
        panel.SetActive(false);
        var editor = panel.AddComponent<ProfileEditor>();
        var ui = panel.AddComponent<ProfileEditorUi>();
        Set(editor, "profileEditorUi", ui);
        var defaults = ScriptableObject.CreateInstance<PlayerProfileData>();   // the default profile asset
        // The default profile's physique, from which the saved 130 below is measured.
        defaults.playerPhysiqueIndex = 100;
        Set(editor, "profileLoader", panel.AddComponent<PlayerProfileDataLoader>());
        Set(editor.GetComponent<PlayerProfileDataLoader>(), "defaultPlayerData", defaults);
        GameScene.Parts(editor, "tabButtons", "selectedKeeper", "acceptButton", "nextButton");
        GameScene.Parts(ui, "profileEditor", "textInputField", "femaleButton", "maleButton", "discardButton", "sexButtonsScript", "faceLookButton",
            "whiteSpaceSuitBtn", "blackSpaceSuitBtn", "exclusiveSpaceSuitBtn", "ageSlider", "physiqueSlider", "faceButtonsKeeper", "hairButtonsKeeper",
            "facialButtonsKeeper", "hairColorsButtonsKeeper", "eyeColorsButtonsKeeper", "skinColorsButtonsKeeper", "kickstarterButton", "restoreButton");
        // Includes inactive children, since the panel is still closed; each keeper gets three
        // buttons, enough for indices 0 to 2.
        foreach (var keeper in panel.GetComponentsInChildren<ButtonKeepSelectedStatus>(true))
            for (int i = 0; i < 3; i++) new GameObject("Button" + i, typeof(Button)).transform.SetParent(keeper.transform, false);
        Get<Slider>(ui, "physiqueSlider").maxValue = 200;
        GameScene.Deserialized(panel);

        var menu = new GameObject("MainMenu");
        menu.SetActive(false);
        var mainMenu = menu.AddComponent<MainMenu>();
        Set(mainMenu, "profileEditor", editor);
        Set(mainMenu, "profileEditorUi", ui);
        Set(mainMenu, "avatarEditor", preview);
        Set(mainMenu, "mainMenuActor", actor);
        GameScene.Deserialized(menu);
        actor.gameObject.SetActive(true);
        preview.gameObject.SetActive(true);
        // One frame lets the activated actor and preview start before the panel is wired to them.
        Frames(1);
        // Called before the panel is activated, as the menu wires the editor before the player
        // opens it.
        mainMenu.ProfilePanelInit();
        panel.SetActive(true);   // the player opens the profile
        Frames(1);

        // A one-letter name is not kept; the save stores a replacement name, checked below.
        editor.ChangeName("A");   // one letter: replaced
        editor.ChangeHead(2);
        editor.ChangeHair(1);
        editor.ChangePhysique(130);
        editor.OnSaveDataButton();

        // The save writes the format version under its own key, here 9.
        Assert.Equal(9, ES2.Load<int>("playerProfile?tag=playerProfileVersion"));
        var loaded = PlayerProfileDataLoader.GetPlayerProfileData();
        Assert.Equal("Elon", loaded.profileName);
        Assert.Equal(2, loaded.playerHeadIndex);
        Assert.Equal(1, loaded.playerHairIndex);
        Assert.Equal(130, loaded.playerPhysiqueIndex);
        // The menu's character now wears the saved head and physique.
        Assert.Equal(2, actor.GetComponent<FacePartsChanger>().GetCurrentHeadIndex);
        // The test expects physique 130 to give a weight of 30 on the male suit's first blend
        // shape.
        Assert.Equal(30f, Get<GameObject>(actor, "maleSuit").GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));

        // An old V7 profile: no version key; loading migrates it to V9.
        ES2.Delete("playerProfile?tag=playerProfileVersion");
        ES2.Delete("playerProfile?tag=playerProfileCultureInvariant");
        ES2.Save(new PlayerProfileDataES2_V7 { profileName = "Old", headIndex = 5, hairIndex = 6 }, "playerProfile?tag=playerProfile");
        loaded = PlayerProfileDataLoader.GetPlayerProfileData();
        Assert.Equal("Old", loaded.profileName);
        Assert.Equal(6, loaded.playerHairIndex);
        // Loading migrated the record and wrote the version key back as 9.
        Assert.Equal(9, ES2.Load<int>("playerProfile?tag=playerProfileVersion"));
    }
}
