/*
 * Easy Save 2 handler for ItemParentSaverES2Element_V19, storing stack first, then id and
 * toDelete. Read(reader, obj) must take the three values in that same order. The plain element
 * layout starts with id and has no stack, so its records do not line up with this sequence.
 */
using Evlemex.OccupyMars.SaveSystem;

public class ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2Element_V19 : ES2Type {
    public ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2Element_V19() : base(typeof(ItemParentSaverES2Element_V19)) { }

    public override void Write(object obj, ES2Writer writer) {
        ItemParentSaverES2Element_V19 data = (ItemParentSaverES2Element_V19)obj;
        writer.Write<int>(data.stack);
        writer.Write<int>(data.id);
        writer.Write<bool>(data.toDelete);
    }

    public override object Read(ES2Reader reader) {
        ItemParentSaverES2Element_V19 data = new ItemParentSaverES2Element_V19();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        ItemParentSaverES2Element_V19 data = (ItemParentSaverES2Element_V19)obj;
        data.stack = reader.Read<int>();
        data.id = reader.Read<int>();
        data.toDelete = reader.Read<bool>();
    }
}
