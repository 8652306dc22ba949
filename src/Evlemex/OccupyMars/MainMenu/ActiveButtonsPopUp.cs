/*
 * Chooses which pop-up buttons are active: Left, Right or Both.
 */
namespace Evlemex.OccupyMars.MainMenu
{
	public enum ActiveButtonsPopUp
	{
		Left,
		Right,
		Both
	}
}
