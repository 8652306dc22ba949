/*
 * Provides three ES2 serializers for successive workbench record versions. V11 stores durability
 * first and has no repair timing. V27 adds repair time, tool and level and moves durability to the
 * end. V34 places the assembly time and tool in front of the V27 sequence. Each Read mirrors its
 * own Write, so the three layouts differ and a stream written by one does not line up with
 * another's Read.
 */
using UnityEngine;

//NEW
/// <summary>
/// Assembly fields are written first, followed by the same sequence as the _V27 serializer.
/// </summary>
public class ES2UserType_WorkbenchES2_V34 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        WorkbenchES2_V34 data = (WorkbenchES2_V34)obj;
        // AssemblyTimeLeft is a float and AssemblyToolType a string, matching the first two reads.
        writer.Write(data.AssemblyTimeLeft);
        writer.Write(data.AssemblyToolType);
        writer.Write(data.repairTimeLeft);
        writer.Write(data.repairToolType);
        writer.Write(data.repairLevel);
        writer.Write(data.boardDuringFix);
        writer.Write(data.brokenPartIndex);
        writer.Write(data.upgradeTimeLeft);
        writer.Write(data.toolType);
        writer.Write(data.level);
        writer.Write(data.durability);
    }
    public override object Read(ES2Reader reader)
    {
        WorkbenchES2_V34 data = new WorkbenchES2_V34();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        // Example of the layout: a V34 stream begins float, string, then float, string, int,
        // string from the repair block, before the int array brokenPartIndex.
        WorkbenchES2_V34 data = (WorkbenchES2_V34)c;
        
        data.AssemblyTimeLeft = reader.Read<float>();
        data.AssemblyToolType = reader.Read<string>();
        
        data.repairTimeLeft = reader.Read<float>();
        data.repairToolType = reader.Read<string>();
        data.repairLevel = reader.Read<int>();
        data.boardDuringFix = reader.Read<string>();

        data.brokenPartIndex = reader.ReadArray<int>();
        data.upgradeTimeLeft = reader.Read<float>();
        data.toolType = reader.Read<string>();
        data.level = reader.Read<int>();
        data.durability = reader.Read<float>();
    }

    public ES2UserType_WorkbenchES2_V34() : base(typeof(WorkbenchES2_V34))
    {
    }
}


public class ES2UserType_WorkbenchES2_V27 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        WorkbenchES2_V27 data = (WorkbenchES2_V27)obj;
        
        // Repair time, tool and level come first, before boardDuringFix and the upgrade fields.
        writer.Write(data.repairTimeLeft);
        writer.Write(data.repairToolType);
        writer.Write(data.repairLevel);
        writer.Write(data.boardDuringFix);

        writer.Write(data.brokenPartIndex);
        writer.Write(data.upgradeTimeLeft);
        writer.Write(data.toolType);
        writer.Write(data.level);
        // durability is the last value here, whereas the V11 layout stores it first.
        writer.Write(data.durability);
    }
    public override object Read(ES2Reader reader)
    {
        WorkbenchES2_V27 data = new WorkbenchES2_V27();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        WorkbenchES2_V27 data = (WorkbenchES2_V27)c;
        
        data.repairTimeLeft = reader.Read<float>();
        data.repairToolType = reader.Read<string>();
        data.repairLevel = reader.Read<int>();
        data.boardDuringFix = reader.Read<string>();

        // brokenPartIndex is the only array in these layouts and uses ReadArray<int>.
        data.brokenPartIndex = reader.ReadArray<int>();
        data.upgradeTimeLeft = reader.Read<float>();
        data.toolType = reader.Read<string>();
        data.level = reader.Read<int>();
        data.durability = reader.Read<float>();
    }

    public ES2UserType_WorkbenchES2_V27() : base(typeof(WorkbenchES2_V27))
    {
    }
}

public class ES2UserType_WorkbenchES2_V11 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        WorkbenchES2_V11 data = (WorkbenchES2_V11)obj;
        // Written first in this version; Read takes it first as a float.
        writer.Write(data.durability);
        writer.Write(data.boardDuringFix);

        writer.Write(data.brokenPartIndex);
        writer.Write(data.upgradeTimeLeft);
        writer.Write(data.toolType);
        writer.Write(data.level);
    }
    public override object Read(ES2Reader reader)
    {
        WorkbenchES2_V11 data = new WorkbenchES2_V11();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        WorkbenchES2_V11 data = (WorkbenchES2_V11)c;

        // This layout has no repair or assembly fields; after durability and boardDuringFix it
        // matches the tail of the V27 order up to level.
        data.durability = reader.Read<float>();
        data.boardDuringFix = reader.Read<string>();
        
        data.brokenPartIndex = reader.ReadArray<int>();
        data.upgradeTimeLeft = reader.Read<float>();
        data.toolType = reader.Read<string>();
        data.level = reader.Read<int>();
    }

    public ES2UserType_WorkbenchES2_V11() : base(typeof(WorkbenchES2_V11))
    {
    }
}
