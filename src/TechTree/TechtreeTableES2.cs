/*
 * Serializes two tech tree records through ES2 in fixed order: the table as a decoding flag
 * followed by its list of pendrive info holders, and each technology as its id and completion
 * flag.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using TechTree;
using UnityEngine;

        
public class ES2UserType_TechtreeTableES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        TechtreeTableES2 data = (TechtreeTableES2)obj;
        writer.Write(data.Decoding);
        
        // The list is written after the flag, and each element is handled by ES2's serializer for
        // PendriveInfoHolders.
        writer.Write(data.PendriveInfoHolders);
    }
    public override object Read(ES2Reader reader)
    {
        TechtreeTableES2 data = new TechtreeTableES2();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        TechtreeTableES2 data = (TechtreeTableES2)c;
        data.Decoding = reader.Read<bool>();
        
        // ReadList returns a new list that replaces the table's current one.
        data.PendriveInfoHolders = reader.ReadList<PendriveInfoHolders>();
        
    }

    public ES2UserType_TechtreeTableES2() : base(typeof(TechtreeTableES2))
    {
    }
}
public class ES2UserType_TechTreeTechTreeTechnologyES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        TechTreeTechnologyES2 data = (TechTreeTechnologyES2)obj;
        writer.Write(data.ID);
        writer.Write(data.isClompleted);
    }
    
    public override object Read(ES2Reader reader)
    {
        TechTreeTechnologyES2 data = new TechTreeTechnologyES2();
        Read(reader, data);
        return data;
    }
    
    public override void Read(ES2Reader reader, object c)
    {
        TechTreeTechnologyES2 data = (TechTreeTechnologyES2)c;
        // ID is read as an int and isClompleted as a bool, in the order Write stores them.
        data.ID = reader.Read<int>();
        data.isClompleted = reader.Read<bool>();
    }

    public ES2UserType_TechTreeTechTreeTechnologyES2() : base(typeof(TechTreeTechnologyES2))
    {
    }
}
