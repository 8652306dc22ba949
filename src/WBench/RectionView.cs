/*
 * Shows one reaction panel at a time (electrolysis, Sabatier or alcohol) and enables the Sabatier
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
	public class RectionView : MonoBehaviour
	{
		public GameObject electrolysisPanel;

		public GameObject sabatierPanel;

		public GameObject alcoholPane;

		public Button sabatierButton;

		public void ShowElectrolysisPanel()
		{
			// Hiding all panels first guarantees that only the requested panel stays visible.
			DisablePanels();
			electrolysisPanel.SetActive(value: true);
		}

		public void ShowSabatierPanel()
		{
			DisablePanels();
			sabatierPanel.SetActive(value: true);
		}

		public void ShowAlcoholPanel()
		{
			DisablePanels();
			alcoholPane.SetActive(value: true);
		}

		public void DisablePanels()
		{
			electrolysisPanel.SetActive(value: false);
			sabatierPanel.SetActive(value: false);
			alcoholPane.SetActive(value: false);
		}

		public void CheckReactions()
		{
			// Enables the Sabatier button every time, with no check of any condition.
			sabatierButton.interactable=true;
		}
	}
}
