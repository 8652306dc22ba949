/*
 * Hooks for a pickable object: end a drag with or without a drop, run a timed action for a player,
 * show a full-inventory message, and expose decoration, add and animation flags.
 */
using Evlemex.OccupyMars.DragBuilder;
using UltimateSurvival;

public interface IPickable
{
    void EndDragFunctionWrap();
    void EndDragFunctionWrapWithoutDrop();
    bool doOnTimeEnd(PlayerEventHandler player);
    void ShowFullInventoryMessage();
    bool IsDecoration
    {
        get;
    }
    bool CanBeAdded
    {
        get;
    }
    bool PlayAnimation
    {
        get;
    }

}
