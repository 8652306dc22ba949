/*
 * Easy Save 2 handler for SupplyDropObjectNotMonoES2_V42, whose record is finished, ContainerID,
 * cords, resetDataAfterLoad, then ID. Both Read overloads share one path: the parameterless form
 * allocates a blank record and the other fills it. Read and Write must keep the same order,
 * because values are matched by position and not by name.
 */
using Evlemex.OccupyMars.QuestEventSystem.SupplyDrop;

public class ES2UserType_PyramidOccupyMarsQuestEventSystemSupplyDropSupplyDropObjectNotMonoES2_V42 : ES2Type {
    public ES2UserType_PyramidOccupyMarsQuestEventSystemSupplyDropSupplyDropObjectNotMonoES2_V42() : base(typeof(SupplyDropObjectNotMonoES2_V42)) { }

    public override void Write(object obj, ES2Writer writer) {
        SupplyDropObjectNotMonoES2_V42 data = (SupplyDropObjectNotMonoES2_V42)obj;
        writer.Write<bool>(data.finished);
        writer.Write<int>(data.ContainerID);
        writer.Write<CordsES2>(data.cords);
        writer.Write<bool>(data.resetDataAfterLoad);
        writer.Write<int>(data.ID);
    }

    public override object Read(ES2Reader reader) {
        SupplyDropObjectNotMonoES2_V42 data = new SupplyDropObjectNotMonoES2_V42();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        SupplyDropObjectNotMonoES2_V42 data = (SupplyDropObjectNotMonoES2_V42)obj;
        data.finished = reader.Read<bool>();
        data.ContainerID = reader.Read<int>();
        data.cords = reader.Read<CordsES2>();
        data.resetDataAfterLoad = reader.Read<bool>();
        data.ID = reader.Read<int>();
    }
}
