/*
 * Stores an ItemParentSaverES2_V19 as its array of _V19 elements. The element handler writes each
 * entry, and ReadArray<ItemParentSaverES2Element_V19> rebuilds the array on load, replacing
 * whatever elements the target held.
 */
using Evlemex.OccupyMars.SaveSystem;

public class ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2_V19 : ES2Type {
    public ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2_V19() : base(typeof(ItemParentSaverES2_V19)) { }

    public override void Write(object obj, ES2Writer writer) {
        ItemParentSaverES2_V19 data = (ItemParentSaverES2_V19)obj;
        writer.Write<ItemParentSaverES2Element_V19>(data.elements);
    }

    public override object Read(ES2Reader reader) {
        ItemParentSaverES2_V19 data = new ItemParentSaverES2_V19();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        ItemParentSaverES2_V19 data = (ItemParentSaverES2_V19)obj;
        data.elements = reader.ReadArray<ItemParentSaverES2Element_V19>();
    }
}
