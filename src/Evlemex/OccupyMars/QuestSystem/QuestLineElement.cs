/*
 * Serializable, annotated, ordered list of mission elements that starts as an empty list rather
 * than null.
 */
namespace Evlemex.OccupyMars.QuestSystem
{
	using System.Collections.Generic;

	[System.Serializable]
	public class QuestLineElement
	{
		public string Note;

		public List<MissionElement> QuestLine = new List<MissionElement>();
	}
}
