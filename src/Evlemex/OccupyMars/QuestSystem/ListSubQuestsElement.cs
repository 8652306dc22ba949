/*
 * Serializable value pairing one main mission with its list of sub-missions. The constructor
 * stores the given list reference without copying it.
 */
namespace Evlemex.OccupyMars.QuestSystem
{
	using Evlemex.QuestSystem;
	using System.Collections.Generic;

	[System.Serializable]
	public struct ListSubQuestsElement
	{
		public Mission mainMission;

		public List<Mission> subMissions;

		public ListSubQuestsElement(Mission mainMission, List<Mission> missionToComplete)
		{
			this.mainMission = mainMission;
			this.subMissions = missionToComplete;
		}
	}
}
