/*
 * Serializable inspector record that links one mission to Unity events for before and after it.
 */
namespace Evlemex.OccupyMars.QuestSystem
{
	using Evlemex.QuestSystem;
	using UnityEngine;
	using UnityEngine.Events;

	[System.Serializable]
	public class MissionEvents
	{
		public Mission _mission;
		public UnityEvent _EventBeforeMission;
		public UnityEvent _EventAfterMission;
	}
}
