namespace Utils
{
    /// <summary>
    /// Listener of an MKPositionBlender: told when a blend reaches its end.
    /// </summary>
    public interface IMKBlend
    {
        void OnBlendFinished();
    }
}
