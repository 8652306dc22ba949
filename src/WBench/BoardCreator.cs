/*
 * Editor-only helper, run from the component's context menu, that collects every active
 * VariantPart in the loaded scenes and gives each the same repair order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
	public class BoardCreator : MonoBehaviour
	{
		public List<VariantPart> parts;

		[ContextMenu("SetCorrectOrder")]
		public void SetCorrectOrder()
		{
			// The list is rebuilt from scratch on each run, so parts removed from the scene drop
			// out.
			parts = new List<VariantPart>();
			parts.AddRange(FindObjectsOfType<VariantPart>());
			foreach (var part in parts)
			{
				// Any existing repair order is replaced, not appended to: hot air first, then
				// hand, then soldering.
				part.repairProfile.repairOrder = new List<WorkbenchEnums.ToolType>();
				part.repairProfile.repairOrder.Add(WorkbenchEnums.ToolType.HotAir);
				part.repairProfile.repairOrder.Add(WorkbenchEnums.ToolType.Hand);
				part.repairProfile.repairOrder.Add(WorkbenchEnums.ToolType.Soldering);
			}
		}
	}
}
