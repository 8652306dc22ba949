/*
 * Writes an ItemParentSaverES2Element as id, then toDelete, and reads them back in that order.
 * Read(reader) allocates a blank element and reuses Read(reader, obj) to fill it. This layout has
 * no stack value, unlike the _V19 element.
 */
using Evlemex.OccupyMars.SaveSystem;

public class ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2Element : ES2Type {
    public ES2UserType_PyramidOccupyMarsSaveSystemItemParentSaverES2Element() : base(typeof(ItemParentSaverES2Element)) { }

    public override void Write(object obj, ES2Writer writer) {
        ItemParentSaverES2Element data = (ItemParentSaverES2Element)obj;
        writer.Write<int>(data.id);
        writer.Write<bool>(data.toDelete);
    }

    public override object Read(ES2Reader reader) {
        ItemParentSaverES2Element data = new ItemParentSaverES2Element();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        ItemParentSaverES2Element data = (ItemParentSaverES2Element)obj;
        data.id = reader.Read<int>();
        data.toDelete = reader.Read<bool>();
    }
}
