/*
 * Shapes for the event raycaster: Sphere (0) or Box (1).
 */
namespace Evlemex.OccupyMars.QuestEventSystem.EventRaycaster
{
	public enum RaycastType
	{
		Sphere,
		Box
	}
}
