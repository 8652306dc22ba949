/// <summary>
/// Two additional game mode values: AfterIntro is 0 and DestroyedBaseQuest is 1.
/// </summary>
public enum GameModeAdditional
{
    AfterIntro,
    DestroyedBaseQuest
}
