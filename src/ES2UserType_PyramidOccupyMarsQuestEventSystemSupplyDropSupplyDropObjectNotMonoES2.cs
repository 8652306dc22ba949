/*
 * Easy Save 2 handler for SupplyDropObjectNotMonoES2, storing ID, ContainerID, cords and
 * resetDataAfterLoad as one fixed sequence. Read(reader) creates an empty record and hands it to
 * Read(reader, obj), which reads the four values back in the order they were written. Moving a
 * line in either method shifts every later value in existing saves.
 */
using Evlemex.OccupyMars.QuestEventSystem.SupplyDrop;

public class ES2UserType_PyramidOccupyMarsQuestEventSystemSupplyDropSupplyDropObjectNotMonoES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsQuestEventSystemSupplyDropSupplyDropObjectNotMonoES2() : base(typeof(SupplyDropObjectNotMonoES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        SupplyDropObjectNotMonoES2 data = (SupplyDropObjectNotMonoES2)obj;
        writer.Write<int>(data.ID);
        writer.Write<int>(data.ContainerID);
        writer.Write<CordsES2>(data.cords);
        writer.Write<bool>(data.resetDataAfterLoad);
    }

    public override object Read(ES2Reader reader) {
        SupplyDropObjectNotMonoES2 data = new SupplyDropObjectNotMonoES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        SupplyDropObjectNotMonoES2 data = (SupplyDropObjectNotMonoES2)obj;
        data.ID = reader.Read<int>();
        data.ContainerID = reader.Read<int>();
        data.cords = reader.Read<CordsES2>();
        data.resetDataAfterLoad = reader.Read<bool>();
    }
}
