/// <summary>
/// Stores a ReqSmallItemES2 as id, then amount, and reads them back in that order, filling a new
/// instance in Read(reader) through Read(reader, obj).
/// </summary>
public class ES2UserType_ReqSmallItemES2 : ES2Type {
    public ES2UserType_ReqSmallItemES2() : base(typeof(ReqSmallItemES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        ReqSmallItemES2 data = (ReqSmallItemES2)obj;
        writer.Write<int>(data.id);
        writer.Write<int>(data.amount);
    }

    public override object Read(ES2Reader reader) {
        ReqSmallItemES2 data = new ReqSmallItemES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        ReqSmallItemES2 data = (ReqSmallItemES2)obj;
        data.id = reader.Read<int>();
        data.amount = reader.Read<int>();
    }
}
