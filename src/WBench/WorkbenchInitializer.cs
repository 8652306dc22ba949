/*
 * An edit-mode helper that fills a WorkbenchTable's outline and interactable lists from its
 * children, numbering the interactables 0, 1, 2 in hierarchy order, and points every
 * ArmRotationWorkbench in the scene at that table.
 */
using UltimateSurvival;
using UnityEngine;

namespace WBench
{
	[ExecuteInEditMode]
	public class WorkbenchInitializer : MonoBehaviour
	{
		public WorkbenchTable wbench;

		[ContextMenu("CollectRefs")]
		public void CollectRefs()
		{
			wbench.everyInteractable.Clear();
			wbench.everyOutline.Clear();
			wbench.GetComponentsInChildren(wbench.everyOutline);
			wbench.GetComponentsInChildren(wbench.everyInteractable);

			int ID = 0;
			foreach (var i in wbench.everyInteractable)
			{
				i.controller = FindObjectOfType<BaseTable>();
				i.id = ID;
				ID += 1;
			}
		}

		[ContextMenu("Initialize arms")]
		public void InitializeArms()
		{
			var arms = FindObjectsOfType<ArmRotationWorkbench>();
			foreach(var arm in arms)
			{
				arm.controller = wbench;
			}
		}


	}
}
