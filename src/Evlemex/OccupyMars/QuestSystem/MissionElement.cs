/*
 * Serializable data for one quest-line step: a mission, its target transforms, and a delegate plus
 * a Unity event whose listeners receive the element itself.
 */
namespace Evlemex.OccupyMars.QuestSystem
{
	using Evlemex.QuestSystem;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;

	[System.Serializable]
	public class TargetTrasformEvent : UnityEvent<MissionElement> { }

	[System.Serializable]
	public class MissionElement
	{
		public string Note;

		public Mission mission;

		public List<Transform> missionTarget;

		public GetTransformTargetDelegate getTranformTargets;

		public TargetTrasformEvent questRefferenceGetterMethod = null;
	}
}
