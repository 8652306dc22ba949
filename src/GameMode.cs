/// <summary>
/// A serializable list of game modes; None is 0 and therefore the default, and Story is last at 7.
/// </summary>
[System.Serializable]
public enum GameMode
{
    None,
    Campaign,
    FreePlay,
    MainMenu,
    Tutorial,
    Creative,
    Survival,
    Story
}
