/// <summary>
/// Whether a pause menu save/load tab group serves saving or loading.
/// </summary>
public enum SaveLoadMode
{
    Save,
    Load
}
