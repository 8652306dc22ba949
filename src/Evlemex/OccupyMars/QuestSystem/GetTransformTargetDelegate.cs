/*
 * Delegate that takes no arguments and returns a list of target Transforms.
 */
using Evlemex.QuestSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
	public delegate List<Transform> GetTransformTargetDelegate();
}
