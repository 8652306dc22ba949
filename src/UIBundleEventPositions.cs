/// <summary>Positions in SoundManager.interfaceClips of the panels' button and code-entry sounds.</summary>
public enum UIBundleEventPositions
{
    BUTTON_DEFAULT,
    CORRECT_CODE,
    INCORRECT_CODE,
    CORRECT_INPUT_ICON
}
