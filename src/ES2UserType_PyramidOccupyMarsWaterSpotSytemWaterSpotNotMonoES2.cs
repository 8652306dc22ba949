/*
 * Easy Save 2 handler for WaterSpotNotMonoES2. It writes cords, currenWaterVolume, flow,
 * spotVolume, ID, mapPinId and resetDataAfterLoad in that order and reads them back in the same
 * order. The sequence is the _VOLD40 handler's with resetDataAfterLoad appended, so the first six
 * values of both layouts line up, but this handler always expects the trailing bool.
 */
using Evlemex.OccupyMars.WaterSpotSytem;

public class ES2UserType_PyramidOccupyMarsWaterSpotSytemWaterSpotNotMonoES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsWaterSpotSytemWaterSpotNotMonoES2() : base(typeof(WaterSpotNotMonoES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        WaterSpotNotMonoES2 data = (WaterSpotNotMonoES2)obj;
        writer.Write<CordsES2>(data.cords);
        writer.Write<float>(data.currenWaterVolume);
        writer.Write<float>(data.flow);
        writer.Write<float>(data.spotVolume);
        writer.Write<int>(data.ID);
        writer.Write<int>(data.mapPinId);
        writer.Write<bool>(data.resetDataAfterLoad);
    }

    public override object Read(ES2Reader reader) {
        WaterSpotNotMonoES2 data = new WaterSpotNotMonoES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        WaterSpotNotMonoES2 data = (WaterSpotNotMonoES2)obj;
        data.cords = reader.Read<CordsES2>();
        data.currenWaterVolume = reader.Read<float>();
        data.flow = reader.Read<float>();
        data.spotVolume = reader.Read<float>();
        data.ID = reader.Read<int>();
        data.mapPinId = reader.Read<int>();
        data.resetDataAfterLoad = reader.Read<bool>();
    }
}
