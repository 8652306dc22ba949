/*
 * A BaseTool whose activation effects behave exactly like the base class's.
 */
using UltimateSurvival;
using UnityEngine;

namespace WBench
{
public class HotairWorkbench : BaseTool
	{
		public override void ActivateUsingEffects(bool activate)
		{
			base.ActivateUsingEffects(activate);
		}
	}
}
