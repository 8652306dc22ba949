/*
 * Stores an ItemParentSaverES2 as its elements array. Each entry is written by the
 * ItemParentSaverES2Element handler, and ReadArray rebuilds the array entry by entry through that
 * handler, replacing the elements field.
 */
using Evlemex.OccupyMars.SaveSystem;

public class ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2() : base(typeof(ItemParentSaverES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        ItemParentSaverES2 data = (ItemParentSaverES2)obj;
        writer.Write<ItemParentSaverES2Element>(data.elements);
    }

    public override object Read(ES2Reader reader) {
        ItemParentSaverES2 data = new ItemParentSaverES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        ItemParentSaverES2 data = (ItemParentSaverES2)obj;
        data.elements = reader.ReadArray<ItemParentSaverES2Element>();
    }
}
