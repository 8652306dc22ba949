using Evlemex.OccupyMars.QuestEventSystem;
using System.Collections.Generic;
/// <summary>
/// tutaj jest przetrzymywana wewnętrzna lista signEventów dziennika
/// </summary>
public class ExplorationNotificationsSystemES2
{
    public List<int> unlockedNames = new List<int>();
    public ExplorationNotificationsSystemES2() { }
    /// <summary>
    /// Each sign is stored as its int value so the save holds plain integers; an empty list gives
    /// an empty save list.
    /// </summary>
    public ExplorationNotificationsSystemES2(List<Signs> unlockedNames)
    {
        foreach (Signs item in unlockedNames)
        {
            this.unlockedNames.Add((int)item);
        }
    }
}
