/*
 * Implemented by objects that respond when a player examines them.
 */
using UltimateSurvival;

public interface IExamineObject
{
    void OnExamine(PlayerEventHandler player);
}
