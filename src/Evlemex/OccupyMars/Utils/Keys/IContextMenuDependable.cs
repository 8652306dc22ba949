/*
 * Takes a context menu action list and a SavableItem and returns a list, so an implementation can
 * change the actions offered for that item.
 */
namespace Evlemex.OccupyMars.Utils.Keys
{
    public interface IContextMenuDependable
    {
        System.Collections.Generic.List<ContextMenuActionType> ModifyContextMenuActions(System.Collections.Generic.List<ContextMenuActionType> actions,
            UltimateSurvival.SavableItem item);
    }
}
