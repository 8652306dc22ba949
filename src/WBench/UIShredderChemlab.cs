/*
 * Runs the shredder station's screen with menu, progress and info views. The crush and mix buttons
 * forward to the station controller, which reports progress back. While the info message is shown,
 * the station is made non-interactable. Returning to the menu restores interaction and ends the
 * process state. Init must run first, because most handlers use the controller it stores.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
	public class UIShredderChemlab : MonoBehaviour
	{
		public GameObject menuView;

		public GameObject progressView;

		public GameObject infoView;

		public Button crushButton;

		public Button mixButton;

		private ShredderStationChemlab controller;

		public TextMeshProUGUI progressText;

		public Image progressBar;

		public TextMeshProUGUI infoText;

		private bool duringProcess;

		public void Init(ShredderStationChemlab controller)
		{
			HideViews();
			this.controller = controller;
			ShowMenuView();
		}

		public void UpdateProgressUI(float progress)
		{
			// Progress is ignored unless the progress view was opened through ShowProgressView and
			// is still active.
			if (duringProcess && progressView.activeSelf)
			{
				progressBar.fillAmount = progress;
				// For example, 0.8 is shown as "80%".
				progressText.text = (progress / 1f * 100f).ToString("#,#")+"%";
			}
		}

		/// <summary>
		/// Crush and mix are always enabled or disabled together.
		/// </summary>
		public void MakeButtonsActive(bool isActive)
		{
			crushButton.interactable = isActive;
			mixButton.interactable = isActive;
		}

		public void OnMixClicked()
		{
			controller.TryMix();
		}

		public void OnCrushClicked()
		{
			controller.TryCrush();
		}

		public void ShowProgressView()
		{
			HideViews();
			// Opening the progress view is what starts accepting progress updates.
			duringProcess = true;
			progressView.SetActive(value: true);
		}

		public void ShowInfoView(string message)
		{
			HideViews();
			// Blocks interaction with the station while the message shows; ShowMenuView turns it
			// back on 2 s later.
			controller.MakeInteractable(false);
			infoView.SetActive(value: true);
			infoText.text = message;
			Invoke("ShowMenuView", 2f);
		}

		public void ShowMenuView()
		{
			HideViews();
			controller.MakeInteractable(true);
			// Leaving for the menu ends the process, so later progress updates are ignored until
			// ShowProgressView runs again.
			duringProcess = false;
			menuView.SetActive(value: true);
		}

		public void HideViews()
		{
			menuView.SetActive(value: false);
			progressView.SetActive(value: false);
			infoView.SetActive(value: false);
		}
	}
}
