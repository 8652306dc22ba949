/*
 * Easy Save 2 handler for the Mission ScriptableObject, storing a subset of its fields. These are
 * name and hideFlags inherited from Object, completionType, startMsg, distanceToComplete, the
 * build, item, repair, cook and supply target lists, technologyName and activeNewQuestLine. Lists
 * go through the List overloads of Write and come back with ReadList, which replaces each list on
 * the target. Fields not written here keep whatever the target already has; these include the text
 * fields, progress dictionaries and follow-up mission lists. For Read(reader), that means the
 * initializer values of a new instance. The read order must track the write order value for value.
 */
using Evlemex.QuestSystem;
using UnityEngine;
using WBench;

public class ES2UserType_PyramidQuestSystemMission : ES2Type {
    public ES2UserType_PyramidQuestSystemMission() : base(typeof(Mission)) { }

    public override void Write(object obj, ES2Writer writer) {
        Mission data = (Mission)obj;
        writer.Write<string>(data.name);
        writer.Write<HideFlags>(data.hideFlags);
        writer.Write<WayOfCompletion>(data.completionType);
        writer.Write<QuestTranslation>(data.startMsg);
        writer.Write<int>(data.distanceToComplete);
        writer.Write<string>(data.buildName);
        writer.Write<int>(data.buildingValue);
        writer.Write<string>(data.itemsNames);
        writer.Write<int>(data.itemsValues);
        writer.Write<WorkbenchEnums.BoardType>(data.itemToRepairs);
        writer.Write<ChemlabEnums.TypeOfSubstance>(data.substanceToCook);
        writer.Write<string>(data.technologyName);
        writer.Write<SubstanceType>(data.substanceToSupply);
        writer.Write<string>(data.buildingToSupply);
        writer.Write<bool>(data.activeNewQuestLine);
    }

    public override object Read(ES2Reader reader) {
        Mission data = ScriptableObject.CreateInstance<Mission>();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        Mission data = (Mission)obj;
        data.name = reader.Read<string>();
        data.hideFlags = reader.Read<HideFlags>();
        data.completionType = reader.Read<WayOfCompletion>();
        data.startMsg = reader.Read<QuestTranslation>();
        data.distanceToComplete = reader.Read<int>();
        data.buildName = reader.ReadList<string>();
        data.buildingValue = reader.ReadList<int>();
        data.itemsNames = reader.ReadList<string>();
        data.itemsValues = reader.ReadList<int>();
        data.itemToRepairs = reader.ReadList<WorkbenchEnums.BoardType>();
        data.substanceToCook = reader.ReadList<ChemlabEnums.TypeOfSubstance>();
        data.technologyName = reader.Read<string>();
        data.substanceToSupply = reader.ReadList<SubstanceType>();
        data.buildingToSupply = reader.ReadList<string>();
        data.activeNewQuestLine = reader.Read<bool>();
    }
}
