/*
 * Switches the chemistry lab screen between its inventory and reaction views, keeping only one
 * visible at a time.
 */
using UnityEngine;

namespace WBench
{
	public class ChemlabUIController : MonoBehaviour
	{
		public InventoryView inventoryView;

		public RectionView reactionView;

		public void Init(ChemlabTable controller)
		{
		}

		public void ShowInventoryView()
		{
			reactionView.gameObject.SetActive(value: false);
			inventoryView.gameObject.SetActive(value: true);
		}

		public void ShowReactionView()
		{
			inventoryView.gameObject.SetActive(value: false);
			reactionView.gameObject.SetActive(value: true);
			// Re-evaluates which reactions are available each time the reaction view is opened.
			reactionView.CheckReactions();
		}
	}
}
