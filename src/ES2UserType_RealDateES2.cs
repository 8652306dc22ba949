/// <summary>
/// Stores a RealDateES2 as six ints, second, minute, hour, day, month and year, in that order, and
/// reads them back in the same order. Read(reader) builds a blank date and fills it through
/// Read(reader, obj). No range checks are made, so any int values round-trip as written.
/// </summary>
public class ES2UserType_RealDateES2 : ES2Type {
    public ES2UserType_RealDateES2() : base(typeof(RealDateES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        RealDateES2 data = (RealDateES2)obj;
        writer.Write<int>(data.second);
        writer.Write<int>(data.minute);
        writer.Write<int>(data.hour);
        writer.Write<int>(data.day);
        writer.Write<int>(data.month);
        writer.Write<int>(data.year);
    }

    public override object Read(ES2Reader reader) {
        RealDateES2 data = new RealDateES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        RealDateES2 data = (RealDateES2)obj;
        data.second = reader.Read<int>();
        data.minute = reader.Read<int>();
        data.hour = reader.Read<int>();
        data.day = reader.Read<int>();
        data.month = reader.Read<int>();
        data.year = reader.Read<int>();
    }
}
