/*
 * Captures a shredder printer panel's queue and semi-trailer magazine into flat arrays and
 * converts that record to and from ES2 streams. The V23 constructor sorts each magazine slot into
 * a per-kind list, records a type code and an index into that list, and then flattens the lists
 * into arrays and 2D arrays. Containers are further reduced by the container record's constructor
 * to item ids, stacks and text property lists. Two serializers exist, for the older and the V23
 * records; they store the same semi data but place the queue at opposite ends of the stream.
 */
using System.Collections.Generic;
using UnityEngine;
using ProceduralSubProject;

/// <summary>
/// Extends the V23 printer record with the magazine data; the queue fields and the queue element
/// data come from the base record.
/// </summary>
[System.Serializable]
public class ShredderPrinterES2_V23: Printer3DES2_V23
{
    public ShredderPrinterES2_V23() { }

    /// <summary>
    /// Snapshot of the panel: the print queue (base), then one code per magazine slot (-1 empty,
    /// 0 container, 1 tipper, 2 tank, 3 three-in-one) with semiIdRef pointing into that kind's
    /// array, in the layout LoadSemiTrailersV23 and ShredderSemiContainer read back.
    /// </summary>
    public ShredderPrinterES2_V23(ShredderPrinterPanel panel) : base(panel)
    {
        var magazine = panel.semiTrailersInMagazine;
        // semiType and semiIdRef run parallel to the magazine; the per-kind lists grow only when a
        // slot matches one of the four kinds.
        semiType = new int[magazine.Count];
        semiIdRef = new int[magazine.Count];
        var containers = new List<ShredderPrinterContainerES2>();
        var tippers = new List<float[]>();
        var tanks = new List<ShredderSemiTank>();
        var tanks3in1 = new List<float[]>();
        for (int i = 0; i < magazine.Count; i++)
        {
            // Any slot that matches none of the kinds, null included, keeps -1 and a semiIdRef of
            // 0. Example: tipper, container, tipper, empty gives semiType 1,0,1,-1 and semiIdRef
            // 0,0,1,0.
            semiType[i] = -1;
            if (magazine[i] is ShredderSemiContainer container)
            {
                semiType[i] = 0; semiIdRef[i] = containers.Count;
                containers.Add(new ShredderPrinterContainerES2(container));
            }
            else if (magazine[i] is ShredderSemiTipper tipper)
            {
                semiType[i] = 1; semiIdRef[i] = tippers.Count; tippers.Add(tipper.currAmmount);
            }
            else if (magazine[i] is ShredderSemiTank tank)
            {
                semiType[i] = 2; semiIdRef[i] = tanks.Count; tanks.Add(tank);
            }
            else if (magazine[i] is ShredderSemiTank3In1 tank3in1)
            {
                semiType[i] = 3; semiIdRef[i] = tanks3in1.Count; tanks3in1.Add(tank3in1.value);
            }
        }
        containerInfo = containers.ToArray();
        // Each tipper becomes one row holding the first five values of its currAmmount.
        tipperCurrAmmount = new float[tippers.Count, 5];
        for (int i = 0; i < tippers.Count; i++) for (int j = 0; j < 5; j++) tipperCurrAmmount[i, j] = tippers[i][j];
        // The tank arrays are parallel: index i holds the i-th tank's substance as its integer
        // enum value and its amount.
        tankSubstance = tanks.ConvertAll(t => (int)t.substance).ToArray();
        tankValue = tanks.ConvertAll(t => t.value).ToArray();
        // Same flattening as the tippers, with three values per three-in-one tank.
        tank3in1Value = new float[tanks3in1.Count, 3];
        for (int i = 0; i < tanks3in1.Count; i++) for (int j = 0; j < 3; j++) tank3in1Value[i, j] = tanks3in1[i][j];
        // False when the panel has no shredder reference, so a missing shredder does not stop the
        // snapshot.
        hasRover = panel.bShreder != null && panel.bShreder.HasRover();
    }

    public int[] semiType;
    public int[] semiIdRef;

    public ShredderPrinterContainerES2[] containerInfo;
    public float[,] tipperCurrAmmount;
    public int[] tankSubstance;
    public float[] tankValue;
    public float[,] tank3in1Value;
    public bool hasRover;

    //NEW: the queue fields come from Printer3DES2_V23
}

/// <summary>
/// Older record layout: the same magazine fields as the V23 record, built on the earlier printer
/// record.
/// </summary>
[System.Serializable]
public class ShredderPrinterES2: Printer3DES2
{
    //Queue: queueProgress, queueIds, queueAmounts come from Printer3DES2

    public int[] semiType;
    public int[] semiIdRef;
    public ShredderPrinterContainerES2[] containerInfo;
    public float[,] tipperCurrAmmount;

    public int[] tankSubstance;
    public float[] tankValue;
    public float[,] tank3in1Value;

    public bool hasRover = false;
}

[System.Serializable]
public class ShredderPrinterContainerES2 : SaveObject
{
    public int[] containerItemId;
    public int[] containerItemStack;
    public int[] containerItemPropertyId;
    /// <summary>
    /// Holds one name/value list per item that has at least one stored property.
    /// </summary>
    public ItemPropertyListES2[] propertyList;

    public string containerName;

    public ShredderPrinterContainerES2() { }

    /// <summary>
    /// One entry per item; an item's Float, FloatRange, Int, IntRange, String and Bool values
    /// (Current for the numbers) go to propertyList, the kinds ShredderSemiContainer reads back.
    /// </summary>
    public ShredderPrinterContainerES2(ShredderSemiContainer container)
    {
        containerName = container.containerName;
        containerItemId = new int[container.items.Count];
        containerItemStack = new int[container.items.Count];
        containerItemPropertyId = new int[container.items.Count];
        var lists = new List<ItemPropertyListES2>();
        // The item arrays run parallel to container.items, one entry per item in its current
        // order.
        for (int i = 0; i < container.items.Count; i++)
        {
            var item = container.items[i];
            containerItemId[i] = item.Id;
            containerItemStack[i] = item.CurrentInStack;
            var names = new List<string>();
            var values = new List<string>();
            foreach (var property in item.CurrentPropertyValues)
            {
                string valueText = null;
                switch (property.Type)
                {
                    case UltimateSurvival.ItemProperty.Type.Float: valueText = property.Float.Current.ToString(); break;
                    case UltimateSurvival.ItemProperty.Type.FloatRange: valueText = property.FloatRange.Current.ToString(); break;
                    case UltimateSurvival.ItemProperty.Type.Int: valueText = property.Int.Current.ToString(); break;
                    case UltimateSurvival.ItemProperty.Type.IntRange: valueText = property.IntRange.Current.ToString(); break;
                    case UltimateSurvival.ItemProperty.Type.String: valueText = property.String; break;
                    case UltimateSurvival.ItemProperty.Type.Bool: valueText = property.Bool.ToString(); break;
                }
                // Property types outside the switch leave valueText null and are dropped, so names
                // and values stay the same length.
                if (valueText != null) { names.Add(property.Name); values.Add(valueText); }
            }
            // Items without stored properties get -1; others get the index of the list about to be
            // added. Example: items with two, zero and one properties give ids 0, -1 and 1, and
            // two lists.
            containerItemPropertyId[i] = names.Count == 0 ? -1 : lists.Count;
            if (names.Count > 0)
                lists.Add(new ItemPropertyListES2 { containerItemPropertyName = names.ToArray(), containerItemPropertyValue = values.ToArray() });
        }
        propertyList = lists.ToArray();
    }
}

public class ES2UserType_ShredderPrinterES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        ShredderPrinterES2 data = (ShredderPrinterES2)obj;
        
        // This layout starts with the queue and ends with hasRover, while the V23 serializer uses
        // a different order, so the two streams do not line up.
        writer.Write(data.queueProgress);
        writer.Write(data.queueIds);
        writer.Write(data.queueAmounts);

        writer.Write(data.semiType);
        writer.Write(data.semiIdRef);

        writer.Write(data.containerInfo);
        // The tipper and three-in-one values go through ES2's 2D array writer and come back with
        // Read2DArray.
        writer.Write(data.tipperCurrAmmount);

        writer.Write(data.tankSubstance);
        writer.Write(data.tankValue);
        writer.Write(data.tank3in1Value);
        
        
        writer.Write(data.hasRover);

    }
    public override object Read(ES2Reader reader)
    {
        ShredderPrinterES2 data = new ShredderPrinterES2();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        ShredderPrinterES2 data = (ShredderPrinterES2)c;

        data.queueProgress = reader.Read<float>();
        data.queueIds = reader.ReadArray<int>();
        data.queueAmounts = reader.ReadArray<int>();

        data.semiType = reader.ReadArray<int>();
        data.semiIdRef = reader.ReadArray<int>();

        // Each container is read through the container serializer defined below.
        data.containerInfo = reader.ReadArray<ShredderPrinterContainerES2>();
        data.tipperCurrAmmount = reader.Read2DArray<float>();

        data.tankSubstance = reader.ReadArray<int>();
        data.tankValue = reader.ReadArray<float>();
        data.tank3in1Value = reader.Read2DArray<float>();
        
     
        data.hasRover = reader.Read<bool>();
    }

    public ES2UserType_ShredderPrinterES2() : base(typeof(ShredderPrinterES2))
    {
    }
}

public class ES2UserType_ShredderPrinterES2_V23 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        ShredderPrinterES2_V23 data = (ShredderPrinterES2_V23)obj;
        // The V23 layout puts the semi data first and appends the queue, including the per-element
        // queue data, after hasRover.
        writer.Write(data.semiType);
        writer.Write(data.semiIdRef);

        writer.Write(data.containerInfo);
        writer.Write(data.tipperCurrAmmount);

        writer.Write(data.tankSubstance);
        writer.Write(data.tankValue);
        writer.Write(data.tank3in1Value);
        
        
        writer.Write(data.hasRover);

        //NEW DATA
        writer.Write(data.queueProgress);
        writer.Write(data.queueIds);
        writer.Write(data.queueAmounts);
        writer.Write(data.queueElementsData);
    }

    public override object Read(ES2Reader reader)
    {
        ShredderPrinterES2_V23 data = new ShredderPrinterES2_V23();
        Read(reader, data);
        return data;
    }

    /// <summary>
    /// Mirrors Write field for field; queueElementsData is read as a list, while the other queue
    /// values are arrays.
    /// </summary>
    public override void Read(ES2Reader reader, object c)
    {
        ShredderPrinterES2_V23 data = (ShredderPrinterES2_V23)c;
        data.semiType = reader.ReadArray<int>();
        data.semiIdRef = reader.ReadArray<int>();

        data.containerInfo = reader.ReadArray<ShredderPrinterContainerES2>();
        data.tipperCurrAmmount = reader.Read2DArray<float>();

        data.tankSubstance = reader.ReadArray<int>();
        data.tankValue = reader.ReadArray<float>();
        data.tank3in1Value = reader.Read2DArray<float>();
        
        
        data.hasRover = reader.Read<bool>();
        //NEW DATA
        data.queueProgress = reader.Read<float>();
        data.queueIds = reader.ReadArray<int>();
        data.queueAmounts = reader.ReadArray<int>();
        data.queueElementsData = reader.ReadList<OneQueueElementES2>();
    }

    public ES2UserType_ShredderPrinterES2_V23() : base(typeof(ShredderPrinterES2_V23))
    {
    }
}

public class ES2UserType_ShredderPrinterContainerES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        ShredderPrinterContainerES2 data = (ShredderPrinterContainerES2)obj;
        // The three item arrays are written before the property lists and the name, and Read takes
        // them back in that order.
        writer.Write(data.containerItemId);
        writer.Write(data.containerItemStack);
        writer.Write(data.containerItemPropertyId);

        writer.Write(data.propertyList);
        writer.Write(data.containerName);
    }
    public override object Read(ES2Reader reader)
    {
        ShredderPrinterContainerES2 data = new ShredderPrinterContainerES2();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        ShredderPrinterContainerES2 data = (ShredderPrinterContainerES2)c;
        data.containerItemId = reader.ReadArray<int>();
        data.containerItemStack = reader.ReadArray<int>();
        data.containerItemPropertyId = reader.ReadArray<int>();
        
        data.propertyList = reader.ReadArray<ItemPropertyListES2>();
        data.containerName = reader.Read<string>();
    }

    public ES2UserType_ShredderPrinterContainerES2() : base(typeof(ShredderPrinterContainerES2))
    {
    }
}
