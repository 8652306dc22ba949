/*
 * Easy Save 2 handler for WaterSpotNotMonoES2_VOLD40. It writes cords, currenWaterVolume, flow,
 * spotVolume, ID and mapPinId and reads them back in that order. It carries no resetDataAfterLoad
 * value, so it matches records written without that trailing bool. Read(reader) allocates a blank
 * record and fills it through Read(reader, obj).
 */
using Evlemex.OccupyMars.WaterSpotSytem;

public class ES2UserType_PyramidOccupyMarsWaterSpotSytemWaterSpotNotMonoES2_VOLD40 : ES2Type {
    public ES2UserType_PyramidOccupyMarsWaterSpotSytemWaterSpotNotMonoES2_VOLD40() : base(typeof(WaterSpotNotMonoES2_VOLD40)) { }

    public override void Write(object obj, ES2Writer writer) {
        WaterSpotNotMonoES2_VOLD40 data = (WaterSpotNotMonoES2_VOLD40)obj;
        writer.Write<CordsES2>(data.cords);
        writer.Write<float>(data.currenWaterVolume);
        writer.Write<float>(data.flow);
        writer.Write<float>(data.spotVolume);
        writer.Write<int>(data.ID);
        writer.Write<int>(data.mapPinId);
    }

    public override object Read(ES2Reader reader) {
        WaterSpotNotMonoES2_VOLD40 data = new WaterSpotNotMonoES2_VOLD40();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        WaterSpotNotMonoES2_VOLD40 data = (WaterSpotNotMonoES2_VOLD40)obj;
        data.cords = reader.Read<CordsES2>();
        data.currenWaterVolume = reader.Read<float>();
        data.flow = reader.Read<float>();
        data.spotVolume = reader.Read<float>();
        data.ID = reader.Read<int>();
        data.mapPinId = reader.Read<int>();
    }
}
