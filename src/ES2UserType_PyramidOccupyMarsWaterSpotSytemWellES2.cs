/*
 * Saves a WellES2 as the createdItem and createdItemName arrays, then waterSpotId, efficiency and
 * buildedOnWaterSpot. Write<bool> and Write<string> receive arrays here, so the array overloads
 * run, and the load side pairs them with ReadArray. The three scalars follow in the same order on
 * both sides.
 */
using Evlemex.OccupyMars.WaterSpotSytem;

public class ES2UserType_PyramidOccupyMarsWaterSpotSytemWellES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsWaterSpotSytemWellES2() : base(typeof(WellES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        WellES2 data = (WellES2)obj;
        writer.Write<bool>(data.createdItem);
        writer.Write<string>(data.createdItemName);
        writer.Write<int>(data.waterSpotId);
        writer.Write<float>(data.efficiency);
        writer.Write<bool>(data.buildedOnWaterSpot);
    }

    public override object Read(ES2Reader reader) {
        WellES2 data = new WellES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        WellES2 data = (WellES2)obj;
        data.createdItem = reader.ReadArray<bool>();
        data.createdItemName = reader.ReadArray<string>();
        data.waterSpotId = reader.Read<int>();
        data.efficiency = reader.Read<float>();
        data.buildedOnWaterSpot = reader.Read<bool>();
    }
}
