/*
 * Stores a RemoteRangeBuildingES2 as its neighborsID array. Write<int> here receives the int[]
 * field, so the array overload runs, and Read pairs it with ReadArray<int>, which replaces the
 * field with the array read from the save.
 */
using Evlemex.OccupyMars.RemoteControlling;

public class ES2UserType_PyramidOccupyMarsRemoteControllingRemoteRangeBuildingES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsRemoteControllingRemoteRangeBuildingES2() : base(typeof(RemoteRangeBuildingES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        RemoteRangeBuildingES2 data = (RemoteRangeBuildingES2)obj;
        writer.Write<int>(data.neighborsID);
    }

    public override object Read(ES2Reader reader) {
        RemoteRangeBuildingES2 data = new RemoteRangeBuildingES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        RemoteRangeBuildingES2 data = (RemoteRangeBuildingES2)obj;
        data.neighborsID = reader.ReadArray<int>();
    }
}
