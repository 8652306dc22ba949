using System.Collections.Generic;
using UnityEngine;
using ProceduralSubProject;

/// <summary>
/// Same data as ShredderPrinterES2 plus queueElementsData, but in a different stream order: the
/// queue block follows hasRover instead of leading.
/// </summary>
[System.Serializable]
public class ShredderPrinterES2_V23: SaveObject
{
    public int[] semiType;
    public int[] semiIdRef;

    public ShredderPrinterContainerES2[] containerInfo;
    public float[,] tipperCurrAmmount;
    public int[] tankSubstance;
    public float[] tankValue;
    public float[,] tank3in1Value;
    public bool hasRover;

    //NEW
    public float queueProgress;
    public int[] queueIds;
    public int[] queueAmounts;
    public List<OneQueueElementES2> queueElementsData;
}

[System.Serializable]
public class ShredderPrinterES2: SaveObject
{
    //Queue
    public float queueProgress;
    public int[] queueIds;
    public int[] queueAmounts;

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
    public ItemPropertyListES2[] propertyList;

    public string containerName;
}

/// <summary>
/// In this layout the queue fields come first. A stream written by the _V23 serializer cannot be
/// read here, because its first array would be taken as queueProgress.
/// </summary>
public class ES2UserType_ShredderPrinterES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        ShredderPrinterES2 data = (ShredderPrinterES2)obj;
        
        writer.Write(data.queueProgress);
        writer.Write(data.queueIds);
        writer.Write(data.queueAmounts);

        writer.Write(data.semiType);
        writer.Write(data.semiIdRef);

        // Each element is written by the serializer registered for ShredderPrinterContainerES2, so
        // a change to that type's layout changes this stream too.
        writer.Write(data.containerInfo);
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

        data.containerInfo = reader.ReadArray<ShredderPrinterContainerES2>();
        // tipperCurrAmmount and tank3in1Value are rectangular float[,] arrays and need
        // Read2DArray, not ReadArray.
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

/// <summary>
/// Serializer for the _V23 layout: the shared fields first, then the queue block appended after
/// hasRover, ending with queueElementsData.
/// </summary>
public class ES2UserType_ShredderPrinterES2_V23 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        ShredderPrinterES2_V23 data = (ShredderPrinterES2_V23)obj;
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
        // A new list is assigned here, so any list already on the object before Read is dropped.
        data.queueElementsData = reader.ReadList<OneQueueElementES2>();
    }

    public ES2UserType_ShredderPrinterES2_V23() : base(typeof(ShredderPrinterES2_V23))
    {
    }
}

/// <summary>
/// Nested serializer for each containerInfo entry. The order is three int arrays, then
/// propertyList, then containerName last.
/// </summary>
public class ES2UserType_ShredderPrinterContainerES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        ShredderPrinterContainerES2 data = (ShredderPrinterContainerES2)obj;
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
