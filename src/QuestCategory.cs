/// <summary>
/// Tabs of the tablet's quest log; the number is the tab's index in the log's tab group.
/// </summary>
public enum QuestCategory
{
    Quests,
    CompletedQuests,
    Events,
    CompletedEvents
}
