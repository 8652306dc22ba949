/*
 * Actions in a map pin context menu: REMOVE, NAME, TRACK, ICON and ADD_TO_LIST.
 */
namespace Evlemex.OccupyMars.Minimap
{
	public enum MapPinContextMenuActionType
	{
		REMOVE,
		NAME,
		TRACK,
		ICON,
		ADD_TO_LIST
	}
}
