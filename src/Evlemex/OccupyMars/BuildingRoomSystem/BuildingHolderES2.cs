/*
 * Holds a saveable copy of a holder's rooms, with one BuildingRoomES2 per room in the same order.
 * The parameterless constructor leaves rooms null.
 */
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingHolderES2
	{
		public BuildingRoomES2[] rooms;

		public BuildingHolderES2()
		{

		}

		public BuildingHolderES2(BuildingHolder holder)
		{
			rooms = new BuildingRoomES2[holder.Rooms.Count];

			for(int i=0;i< rooms.Length; i++)
			{
				rooms[i] = new BuildingRoomES2(holder.Rooms[i],holder);
			}
		}
	}
}
