using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using WBench;
using Xunit;
using static WBench.ChemlabEnums;

/// <summary>
/// J47: the chemistry lab. ChemlabEnable.OnInteract enters the table; water from the inventory (an item with the
/// chemlab property) becomes a phial on the table, an item without it is refused; two water phials put in the
/// electrolysis station refill its tank and, set in its empty spots, the reaction turns them into oxygen and hydrogen,
/// which the lab's hide puts away into the backpack.
/// </summary>
public class J47_Chemlab : EngineTest
{
    static GameObject Child(GameObject parent, string name) => WorkbenchPrefab.Child(parent, name);

    static PhialData Data(string name, TypeOfSubstance type)
    {
        var data = ScriptableObject.CreateInstance<PhialData>();
        GameScene.Set(data, "substanceName", name);
        GameScene.Set(data, "substanceType", type);
        GameScene.Set(data, "description", name);
        return data;
    }

    static MeshRenderer Shaded(GameObject go)
    {
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer;
    }

    [Fact]
    public void WaterPhialsAreSplitIntoOxygenAndHydrogen()
    {
        var scene = GameScene.Build();
        scene.AddItem("Water", 60, 5, new ItemProperty.Value("UseOnChemlab", ItemProperty.Type.Bool, true));
        scene.AddItem("Rock", 61, 5);
        scene.AddItem("Oxygen", 62, 5);
        scene.AddItem("Hydrogen", 63, 5);
        Assert.True(scene.Backpack.TryAddItem("Water", 2));
        Assert.True(scene.Backpack.TryAddItem("Rock", 1));
        new GameObject("TutorialController").AddComponent<TutorialController>();

        var lab = new GameObject("Chemlab");
        lab.SetActive(false);
        var table = lab.AddComponent<ChemlabTable>();
        var storage = lab.AddComponent<ChemlabDataStorage>();
        GameScene.Parts(table, "cam", "cubeToFollow", "lights", "zoomCamera", "uiController", "infoCanvas", "dragSprite", "leftOverPositions");
        GameScene.Parts(table.uiController, "inventoryView", "reactionView");
        for (int i = 0; i < 4; i++) Child(table.leftOverPositions.gameObject, "Left" + i).AddComponent<LeftSpot>();
        // The lab's inventory panel: the player's inventory beside the lab's one slot, placed in the prefab.
        var panel = Child(lab, "InventoryPanel").AddComponent<ConteinerInventoryPanel>();
        panel.ContainerPlayer = scene.Container(panel.gameObject, "Player", scene.Backpack.ItemHolders.Count);
        panel.ContainerConteiner = scene.Container(panel.gameObject, "Lab", 1);
        GameScene.Set(panel.ContainerConteiner, "createElementsOnSetup", false);
        table.repairSlot = Object.Instantiate(WorkbenchPrefab.Get<UltimateSurvival.GUISystem.Slot>(panel.ContainerConteiner, "dragElementTemplate"), panel.ContainerConteiner.transform);
        panel.SlotsFoContainer = 1;
        GameScene.Set(panel, "alternateSetup", true);
        GameScene.Set(panel, "containerData", panel.gameObject.AddComponent<ContainerData>());
        // The phial prefab and the substances.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var prefab = Child(prefabs, "Phial");
        var phial = prefab.AddComponent<PhialChemlab>();
        var grab = prefab.AddComponent<PhialInteractableChemlab>();
        GameScene.Set(grab, "currentPhial", phial);
        grab.controller = table;
        GameScene.Set(grab, "typeOfInteractable", WorkbenchEnums.InteractableType.Phial);
        GameScene.Parts(phial, "bubbleParticles");
        GameScene.Set(phial, "coverRenderer", Shaded(Child(prefab, "Cover")));
        phial.testRenderer = Shaded(Child(prefab, "Content"));
        GameScene.Set(storage, "emptyPhialPrefab", phial);
        GameScene.Set(storage, "avaliableProductsData", new List<PhialData> { Data("Empty", TypeOfSubstance.Empty), Data("Water", TypeOfSubstance.Water), Data("Oxygen", TypeOfSubstance.Oxygen), Data("Hydrogen", TypeOfSubstance.Hydrogen) });
        // The electrolysis station: its water holder, its holder for the empty phials, its panel.
        PhialHolder Holder(string name, int spots, TypeOfSubstance substance)
        {
            var holder = Child(lab, name);
            var functionality = holder.AddComponent<PhialHolder>();
            holder.AddComponent<StationInteractableChemlab>().functionality = functionality;
            GameScene.Set(functionality, "requiredType", WorkbenchEnums.InteractableType.Phial);
            var list = new List<HolderSpot>();
            for (int i = 0; i < spots; i++)
            {
                var spot = Child(holder, "Spot" + i).AddComponent<HolderSpot>();
                GameScene.Parts(spot, "phialCheckpoint");
                GameScene.Set(spot, "dedicatedSubstances", new List<TypeOfSubstance> { substance });
                list.Add(spot);
            }
            GameScene.Set(functionality, "basePhialPositions", list);
            return functionality;
        }
        var water = Holder("WaterHolder", 2, TypeOfSubstance.Water);
        var empty = Holder("EmptyHolder", 2, TypeOfSubstance.Empty);
        // The tap station: a water spot and a carbon dioxide spot, each a holder, with its lights and water.
        var tap = Child(lab, "Tap").AddComponent<TapStationChemlab>();
        var tapButton = tap.gameObject.AddComponent<StationInteractableChemlab>();
        tapButton.functionality = tap;
        tapButton.canInteract = true;
        var tapWater = Holder("TapWater", 1, TypeOfSubstance.Water);
        GameScene.Set(tap, "waterSpot", tapWater.BasePhialPositions[0]);
        GameScene.Set(tap, "dioxideSpot", Holder("TapDioxide", 1, TypeOfSubstance.Water).BasePhialPositions[0]);
        foreach (var light in new[] { "waterTapLight", "waterRenderer", "dioxideTapLight" }) GameScene.Set(tap, light, Shaded(Child(tap.gameObject, light)));
        var station = Child(lab, "Electrolysis").AddComponent<ElectrolysisStationChemlab>();
        station.gameObject.AddComponent<StationInteractableChemlab>().functionality = station;
        GameScene.Parts(station, "uIElectrolysis", "waterLevel");
        GameScene.Parts(station.UIElectrolysis, "menuView", "statusView", "progressView", "errorView", "infoView", "startButton", "progressBar", "progressText", "errorText");
        GameScene.Set(station, "waterSpots", water.BasePhialPositions);
        GameScene.Set(station, "emptyPhialsSpots", empty.BasePhialPositions);
        station.requiredPhialsOfWater = 2;
        station.refillDuration = 1f;
        station.UIElectrolysis.duration = 1f;
        station.controller = table;
        GameScene.Deserialized(lab);
        var piece = new GameObject("ChemlabPiece");
        piece.SetActive(false);
        var enable = piece.AddComponent<ChemlabEnable>();
        GameScene.Set(enable, "chemlabController", table);
        GameScene.Set(enable, "buildingPiece", piece.AddComponent<UltimateSurvival.Building.BuildingPiece>());
        GameScene.Set(enable, "activationCollider", piece.AddComponent<BoxCollider>());
        enable.BaseTable = lab;
        table.chemlabEnabler = enable;
        GameScene.Deserialized(piece);
        piece.SetActive(true);
        scene.Player.GetComponent<RaycastManagerFromObj>().m_WorldCamera.tag = "MainCamera";
        var prompt = new UltimateSurvival.GUISystem.MessageForPlayer();
        GameScene.Set(prompt, "m_Root", new GameObject("Prompt").AddComponent<UnityEngine.UI.Image>());
        GameScene.Set(prompt, "m_Text", new GameObject("PromptText").AddComponent<UnityEngine.UI.Text>());
        new GameObject("GUI").AddComponent<UltimateSurvival.GUISystem.GUIController>().gameObject.AddComponent<CrosshairManager>().listOfMessages.Add(prompt);
        Frames(2);

        enable.OnInteract(scene.Player);
        Frames(2);
        Assert.True(lab.activeSelf);
        // The piece is not built, so the player is not taken to the table: the targets stay shown.
        Assert.False(scene.TargetManager.IsHiddingTargets);
        int before = table.interactables.Count;
        void FromInventory(string name)
        {
            table.repairSlot.ItemHolder.SetItem(scene.Backpack.ItemHolders.Find(h => h.HasItem && h.CurrentItem.Name == name).CurrentItem);
            table.CheckItemFromInventory();
            Frames(2);
        }
        // A rock has no chemlab property: refused, it stays in the backpack.
        FromInventory("Rock");
        Assert.Equal(before, table.interactables.Count);
        Assert.Equal(1, scene.Backpack.GetItemCount("Rock"));
        FromInventory("Water");
        FromInventory("Water");
        Assert.Equal(0, scene.Backpack.GetItemCount("Water"));
        var phials = table.interactables.GetRange(before, 2).ConvertAll(p => ((PhialInteractableChemlab)p).CurrentPhial);
        Assert.All(phials, p => Assert.Equal(TypeOfSubstance.Water, p.currentPhialData.SubstanceType));

        var receiver = table.interactionReceiver;
        void Move(PhialChemlab p, PhialHolder holder)
        {
            receiver.OnInteraction(p.interactable);
            Frames(120);
            receiver.OnInteraction(holder.interactable);
            Frames(120);
        }
        // The tap pours water into the first phial: locked while it fills, full and free again afterwards.
        Move(phials[0], tapWater);
        receiver.OnInteraction(tap.interactable);
        Frames(30);
        Assert.False(phials[0].interactable.canInteract);
        Frames(200);
        Assert.True(phials[0].interactable.canInteract);
        Assert.InRange(phials[0].testRenderer.material.GetFloat("_Fill"), 0.9f, 1f);
        // Into the station's water spots; the refill empties them into its tank.
        foreach (var p in phials) Move(p, water);
        station.TryToRefill();
        Frames(120);
        Assert.True(station.IsTankFilled());
        Assert.All(phials, p => Assert.Equal(TypeOfSubstance.Empty, p.currentPhialData.SubstanceType));
        // The empty phials in the reaction spots: electrolysis fills one with oxygen and one with hydrogen.
        foreach (var p in phials) Move(p, empty);
        var finished = new List<ChemlabTable.ReactionType>();
        ChemlabTable.OnReactionFinish += finished.Add;
        station.StartReaction();
        Frames(120);
        ChemlabTable.OnReactionFinish -= finished.Add;
        Assert.Equal(new[] { ChemlabTable.ReactionType.Electrolysis }, finished);
        Assert.Equal(new[] { "Oxygen", "Hydrogen" }, new[] { empty.BasePhialPositions[0].currentPhial.name, empty.BasePhialPositions[1].currentPhial.name });
        // Each product phial taken up and put away (the lab's hide, its K key): the substance is in the backpack, the phial off the table.
        foreach (var spot in empty.BasePhialPositions)
        {
            var product = spot.currentPhial;
            receiver.OnInteraction(product.interactable);
            Frames(120);
            receiver.HideToInventory();
            Frames(2);
            Assert.DoesNotContain(product.interactable, table.interactables);
        }
        Assert.Equal(1, scene.Backpack.GetItemCount("Oxygen"));
        Assert.Equal(1, scene.Backpack.GetItemCount("Hydrogen"));
    }
}
