/*
 * Saves a DevPointES2 as tech, level, availablePoints, exp and isMaxProgress, in that order, and
 * reads them back the same way. Read(reader) starts from a new DevPointES2, so the initializer
 * value 5 for availablePoints is overwritten by the stored value.
 */
using Evlemex.OccupyMars.TechTree;

public class ES2UserType_PyramidOccupyMarsTechTreeDevPointES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsTechTreeDevPointES2() : base(typeof(DevPointES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        DevPointES2 data = (DevPointES2)obj;
        writer.Write<TechTreeEnums.Category>(data.tech);
        writer.Write<int>(data.level);
        writer.Write<int>(data.availablePoints);
        writer.Write<float>(data.exp);
        writer.Write<bool>(data.isMaxProgress);
    }

    public override object Read(ES2Reader reader) {
        DevPointES2 data = new DevPointES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        DevPointES2 data = (DevPointES2)obj;
        data.tech = reader.Read<TechTreeEnums.Category>();
        data.level = reader.Read<int>();
        data.availablePoints = reader.Read<int>();
        data.exp = reader.Read<float>();
        data.isMaxProgress = reader.Read<bool>();
    }
}
