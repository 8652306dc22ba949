/*
 * Stores a MissionES2 as missionName, isEnd and the missionProgress dictionary. Write<string, int>
 * uses the dictionary overload, and ReadDictionary builds a new dictionary that replaces the field
 * on load. Read(reader) fills a fresh record through Read(reader, obj).
 */
using Evlemex.QuestSystem;

public class ES2UserType_PyramidQuestSystemMissionES2 : ES2Type {
    public ES2UserType_PyramidQuestSystemMissionES2() : base(typeof(MissionES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        MissionES2 data = (MissionES2)obj;
        writer.Write<string>(data.missionName);
        writer.Write<bool>(data.isEnd);
        writer.Write<string, int>(data.missionProgress);
    }

    public override object Read(ES2Reader reader) {
        MissionES2 data = new MissionES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        MissionES2 data = (MissionES2)obj;
        data.missionName = reader.Read<string>();
        data.isEnd = reader.Read<bool>();
        data.missionProgress = reader.ReadDictionary<string, int>();
    }
}
