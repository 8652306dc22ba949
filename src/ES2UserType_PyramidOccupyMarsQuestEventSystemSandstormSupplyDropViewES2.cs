/*
 * Saves and restores a SupplyDropViewES2 with Easy Save 2. Write stores WasOpenedFromFront,
 * WasAwaken, BoxID and Grounded in that fixed order. Read(reader) builds an empty instance and
 * fills it through Read(reader, obj), which must read the four values back in exactly the same
 * order.
 */
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;

public class ES2UserType_PyramidOccupyMarsQuestEventSystemSandstormSupplyDropViewES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsQuestEventSystemSandstormSupplyDropViewES2() : base(typeof(SupplyDropViewES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        SupplyDropViewES2 data = (SupplyDropViewES2)obj;
        writer.Write<bool>(data.WasOpenedFromFront);
        writer.Write<bool>(data.WasAwaken);
        writer.Write<int>(data.BoxID);
        writer.Write<bool>(data.Grounded);
    }

    public override object Read(ES2Reader reader) {
        SupplyDropViewES2 data = new SupplyDropViewES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        SupplyDropViewES2 data = (SupplyDropViewES2)obj;
        data.WasOpenedFromFront = reader.Read<bool>();
        data.WasAwaken = reader.Read<bool>();
        data.BoxID = reader.Read<int>();
        data.Grounded = reader.Read<bool>();
    }
}
