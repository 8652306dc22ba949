/// <summary>
/// Told by a camera blend (fade) when it has finished.
/// </summary>
public interface ICameraBlend
{
    void OnBlendFinished();
}
