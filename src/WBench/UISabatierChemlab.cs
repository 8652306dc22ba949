/*
 * Shows the Sabatier reaction screen as a settings, progress or info view, one at a time. It
 * formats temperature, pressure and progress values for display, and an info message returns to
 * the settings view after 3 s.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
	public class UISabatierChemlab : MonoBehaviour
	{
		public GameObject settingView;

		public GameObject progressView;

		public GameObject infoView;

		public TextMeshProUGUI temperatureText;

		public TextMeshProUGUI pressureText;

		public Image infoBackground;

		public TextMeshProUGUI infoText;

		public Image progressBar;

		public TextMeshProUGUI progressText;

		public bool duringProcess;

		public void UpdateSettingView(float temperature, float pressure)
		{
			// "#,##" rounds to a whole number with group separators; under a comma-grouping
			// culture, 1234.6 shows as "1,235".
			temperatureText.text = temperature.ToString(format: "#,##");
			pressureText.text = pressure.ToString(format: "#,##");
		}

		public void UpdateProgressView(float progress)
		{
			progressBar.fillAmount = progress;
			// Progress is expected in the 0-1 range; 0.25 shows as "25%".
			progressText.text = (progress / 1f * 100f).ToString( format: "#,#") + "%";
		}

		public void ShowInfo(string message, bool success)
		{
			ShowInfoView();
			// Green marks success and red marks failure.
			infoBackground.color = ((!success) ? Color.red : Color.green);
			infoText.text = message;
			// Uses Invoke by method name, so ShowSettingView must keep its name.
			Invoke("ShowSettingView", 3f);
		}

		public void ShowProgressView()
		{
			HideViews();
			progressView.SetActive(value: true);
		}

		public void ShowSettingView()
		{
			HideViews();
			settingView.SetActive(value: true);
		}

		public void ShowInfoView()
		{
			HideViews();
			infoView.SetActive(value: true);
		}

		public void HideViews()
		{
			settingView.SetActive(value: false);
			progressView.SetActive(value: false);
			infoView.SetActive(value: false);
		}
	}
}
