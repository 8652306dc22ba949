/// <summary>
/// Tells which key list a tip's text comes from: System (also written KEY) reads a KeyTranslation,
/// QUEST reads a QuestTranslation. Language.Get tests for System, TipsController sets KEY, so the
/// two names share one value.
/// </summary>
[System.Serializable]
public enum TransaltionType
{
    System = 0,
    KEY = System,
    QUEST = 1
}
