namespace Utils
{
    /// <summary>
    /// Told by a cutscene when it has finished.
    /// </summary>
    public interface ICutscene
    {
        void OnCutsceneFinished();
    }
}
