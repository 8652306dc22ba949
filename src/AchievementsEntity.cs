/// <summary>
/// Names nine achievements, each pinned to an explicit integer from 0 to 8, so a member's number
/// never depends on its position.
/// </summary>
public enum  AchievementsEntity {
    HISTORICAL_PLACES_Curios_Simp = 0,
    HISTORICAL_PLACES_Pathfinder = 1,
    HISTORICAL_PLACES_MarsExplorationRover_simply = 2,
    HISTORICAL_PLACES_Ingenuity = 3,
    HISTORICAL_PLACES_PerseveranceSimp = 4,
    HISTORICAL_PLACES_Spirit = 5,
    HISTORICAL_PLACES_Opportunity = 6,
    HISTORICAL_PLACES_Mars3 = 7,
    HISTORICAL_PLACES_Mariner4 = 8

}
