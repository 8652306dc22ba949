/// <summary>
/// Pairs a check for blocked interaction with a callback the object runs in response.
/// </summary>
public interface IBlockableInteraction
{
    bool IsInteractionBlocked();
    void OnInteractionBlocked();
}
