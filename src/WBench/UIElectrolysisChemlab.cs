/*
 * Runs the electrolysis station's screen as five mutually exclusive views: menu, status, progress,
 * error and info. Button handlers forward to the station controller, and the controller pushes
 * progress back through UpdateProgressUI. Every Show method calls HideViews first, and the error
 * and info views fall back to the menu after 3 s.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
	public class UIElectrolysisChemlab : MonoBehaviour
	{
		public float duration = 10f;

		[SerializeField]
		private GameObject menuView;

		[SerializeField]
		private GameObject statusView;

		[SerializeField]
		private GameObject progressView;

		[SerializeField]
		private GameObject errorView;

		[SerializeField]
		private GameObject infoView;

		/// <summary>
		/// Set in Init, which must run before any button handler or ShowStatusView is used.
		/// </summary>
		private ElectrolysisStationChemlab controller;

		[Space]
		[Header("Menu view variables")]
		public Button startButton;

		[Space]
		[Header("Status view variables")]
		public Sprite tickImage;
		public Sprite crossImage;
		public Image phialStatusIcon;
		public Image waterStatusIcon;
		public Image energyStatusIcon;

		[Space]
		[Header("Progress view variables")]
		public Image progressBar;
		public TextMeshProUGUI progressText;

		[Space]
		[Header("Error view variables")]
		public TextMeshProUGUI errorText;

		[Space]
		private float currentProgress;

		/// <summary>
		/// Set by StartReaction or StartRefill, and never cleared in this class.
		/// </summary>
		private bool duringProcess;

		public GameObject MenuView => menuView;

		public GameObject StatusView => statusView;

		public GameObject ProgressView => progressView;

		public GameObject ErrorView => errorView;

		public GameObject InfoView => infoView;

		public void Init(ElectrolysisStationChemlab controller)
		{
			HideViews();
			this.controller = controller;
			ShowMenuView();
		}

		public void UpdateProgressUI(float progress)
		{
			// Progress is ignored unless a process was started and the progress view is showing.
			if (duringProcess && progressView.activeSelf)
			{
				progressBar.fillAmount = progress;
				// Progress is expected in the 0-1 range; 0.5 shows as "50%".
				progressText.text = (progress / 1f * 100f).ToString(format: "#,#")+"%";
			}
		}

		public void StartReaction()
		{
			duringProcess = true;
			// The flag is raised before the controller starts, so progress reported at once is not
			// dropped.
			controller.StartReaction();
		}

		public void StartRefill()
		{
			duringProcess = true;
			// ShowProgressView resets the bar and label to zero.
			ShowProgressView();
		}

		public void TryToRefill()
		{
			controller.TryToRefill();
		}

		public void ShowStatusView()
		{
			HideViews();
			statusView.SetActive(value: true);
			// Each icon shows a tick or a cross depending on the controller's checks at the moment
			// the view opens.
			waterStatusIcon.sprite = (controller.IsTankFilled() ? tickImage : crossImage);
			phialStatusIcon.sprite = (controller.ArePhialsAtPlace() ? tickImage : crossImage);
			energyStatusIcon.sprite = (controller.ArePhialsAtPlace() ? tickImage : crossImage);
		}

		public void ShowProgressView()
		{
			HideViews();
			progressView.SetActive(value: true);
			progressBar.fillAmount = 0f;
			progressText.text = "0%";
		}

		public void ShowMenuView()
		{
			HideViews();
			menuView.SetActive(value: true);
		}

		public void ShowInfoView()
		{
			HideViews();
			infoView.SetActive(value: true);
			// Invoke calls the method by name after 3 s, so renaming ShowMenuView would break the
			// fallback.
			Invoke("ShowMenuView", 3f);
		}

		public void HideViews()
		{
			menuView.SetActive(value: false);
			statusView.SetActive(value: false);
			progressView.SetActive(value: false);
			errorView.SetActive(value: false);
			infoView.SetActive(value: false);
		}

		/// <summary>
		/// The parameter shadows the errorText field, hence the this. qualifier below.
		/// </summary>
		public void ShowErrorView(string errorText)
		{
			HideViews();
			errorView.SetActive(value: true);
			this.errorText.text = errorText;
			Invoke("ShowMenuView", 3f);
		}
	}
}
