using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J43: a container trailer parked in the shredder's magazine is saved with its items and their properties and comes back whole.</summary>
public class J43_ShredderMagazine : EngineTest
{
    [Fact]
    public void ContainerTrailerItemsAndPropertiesSurviveSaveAndLoad()
    {
        var potato = new ItemData { Name = "Potato", Id = 7, StackSize = 10 };
        potato.PropertyValues.Add(new ItemProperty.Value("Durability", ItemProperty.Type.Float, new ItemProperty.Float(100f)));
        var iron = new ItemData { Name = "Iron", Id = 3, StackSize = 50 };
        var category = new ItemCategory("Food");
        category.Items.Add(potato);
        category.Items.Add(iron);
        var database = ScriptableObject.CreateInstance<ItemDatabase>();
        database.Categories = new[] { category };
        var inventory = new GameObject("Inventory").AddComponent<InventoryController>();
        Set(inventory, "m_Database", database);

        var rotten = new SavableItem(potato, 4);
        var durability = rotten.GetPropertyValue("Durability").Float;
        durability.Current = 30f;
        rotten.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
        var container = new ShredderSemiContainer { containerName = "Left" };
        container.items.Add(rotten);
        container.items.Add(new SavableItem(iron, 20));

        var data = new ShredderPrinterES2_V23
        {
            semiType = new[] { 0, -1, 1 }, semiIdRef = new[] { 0, 0, 0 },
            containerInfo = new[] { new ShredderPrinterContainerES2(container) },
            tipperCurrAmmount = new float[,] { { 1f, 2f, 3f, 4f, 5f } },
            tankSubstance = new int[0], tankValue = new float[0], tank3in1Value = new float[0, 3],
            queueIds = new int[0], queueAmounts = new int[0], queueProgress = -1f,
        };
        ES2.Save(data, "BuildingSpecificData?tag=ShredderPanel1");

        var loaded = ES2.Load<ShredderPrinterES2_V23>("BuildingSpecificData?tag=ShredderPanel1");
        var back = new ShredderSemiContainer(loaded, 0);
        Assert.Equal("Left", back.containerName);
        Assert.Equal(2, back.items.Count);
        Assert.Equal("Potato", back.items[0].Name);
        Assert.Equal(4, back.items[0].CurrentInStack);
        Assert.Equal(30f, back.items[0].GetPropertyValue("Durability").Float.Current);
        Assert.Equal(20, back.items[1].CurrentInStack);
        // The iron has no properties of its own: nothing is stored for it.
        Assert.Equal(-1, loaded.containerInfo[0].containerItemPropertyId[1]);
        var tipper = new ShredderSemiTipper(loaded.tipperCurrAmmount, loaded.semiIdRef[2]);
        Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f }, tipper.currAmmount);
    }
}
