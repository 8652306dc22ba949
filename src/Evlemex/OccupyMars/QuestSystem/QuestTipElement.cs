/*
 * Serializable struct pairing a Mission with a TipContainer. Sequential layout keeps the two
 * fields in their declared order in memory.
 */
using Evlemex.QuestSystem;
using Evlemex.UI.Tips;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.QuestSystem
{
	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct QuestTipElement
	{
		public Mission mission;
		public TipContainer tipContainer;
    }
}
