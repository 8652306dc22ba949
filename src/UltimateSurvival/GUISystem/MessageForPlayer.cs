/*
 * Shows or hides an on-screen prompt for the player, holds its text, and tints the background
 * image and the text to show whether interaction is allowed. Toggle checks the shared crossair
 * state first, then applies colours and visibility; UpdateTextColor can also be called on its own.
 */
namespace UltimateSurvival.GUISystem
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	[System.Serializable]
	public class MessageForPlayer
	{
		public enum CrossairType
		{
			GRAB,
			TALK,
			USE_MONITOR
		}

		[SerializeField] Image m_Root;              
		[SerializeField] Text m_Text;

		/// <summary>
		/// When interaction is allowed, the text takes this semi-transparent blue while the root
		/// image turns plain white.
		/// </summary>
		readonly Color interactableColor = new Color (0.2313725f, 0.7973765f, 0.9843137f, 0.5333334f);
		readonly Color nonInteractableColor = new Color (1, 1, 1, 0.15f);

		public void Toggle (bool state, bool allowInteraction = false)
		{
			// With an item equipped, the prompt is hidden regardless of state unless the jetpack
			// exists and is in use; colours stay unchanged then.
			if (GameController.Crossair.hasEquippedItem) {
				if (Jetpack.Instance == null || !Jetpack.Instance.use) {
					m_Root.gameObject.SetActive (false);
					return;
				}
			}

			UpdateTextColor (allowInteraction);
			m_Root.gameObject.SetActive (state);
		}

		public void UpdateTextColor (bool allowInteraction)
		{
			m_Root.color = allowInteraction ? Color.white : nonInteractableColor;
			m_Text.color = allowInteraction ? interactableColor : nonInteractableColor;
		}

		public bool IsActive ()
		{
			// activeSelf reads only the root's own flag, so it can be true while a parent is
			// inactive.
			return m_Root.gameObject.activeSelf;
		}

		public void SetText (string message)
		{
			m_Text.text = message;
		}

		public string GetText ()
		{
			return m_Text.text;
		}
	}
}
