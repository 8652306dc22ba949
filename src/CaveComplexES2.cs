/// <summary>
/// Data holder with one flag for whether the player is inside; the parameterless constructor leaves
/// it false.
/// </summary>
public class CaveComplexES2
{
    public bool IsPlayerInside;

    public CaveComplexES2()
    {
    }

    public CaveComplexES2(bool isPlayerInside)
    {
        this.IsPlayerInside = isPlayerInside;
    }
}
