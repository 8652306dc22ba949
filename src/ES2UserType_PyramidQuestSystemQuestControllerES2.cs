/*
 * Easy Save 2 handler for QuestControllerES2. The two holder missions are written as single
 * Mission values, and the active, completed and progress collections as lists, each through its
 * own registered handler. Read restores them in the same order. Missions read back are instances
 * built by the Mission handler and hold only the fields that handler stores.
 */
using Evlemex.QuestSystem;

public class ES2UserType_PyramidQuestSystemQuestControllerES2 : ES2Type {
    public ES2UserType_PyramidQuestSystemQuestControllerES2() : base(typeof(QuestControllerES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        QuestControllerES2 data = (QuestControllerES2)obj;
        writer.Write<Mission>(data.HolderCurrentSelected);
        writer.Write<Mission>(data.HolderCurrentNavigation);
        writer.Write<Mission>(data.HolderActiveMissions);
        writer.Write<Mission>(data.HolderCompletedMissions);
        writer.Write<MissionES2>(data.missionsData);
    }

    public override object Read(ES2Reader reader) {
        QuestControllerES2 data = new QuestControllerES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        QuestControllerES2 data = (QuestControllerES2)obj;
        data.HolderCurrentSelected = reader.Read<Mission>();
        data.HolderCurrentNavigation = reader.Read<Mission>();
        data.HolderActiveMissions = reader.ReadList<Mission>();
        data.HolderCompletedMissions = reader.ReadList<Mission>();
        data.missionsData = reader.ReadList<MissionES2>();
    }
}
