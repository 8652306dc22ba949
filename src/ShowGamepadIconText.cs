/*
 * Shows a gamepad hint on a text label while a joystick is in use and restores the label's text
 * otherwise. The text is captured once, on the first joystick switch with an input name set. Any
 * later non-joystick switch restores it.
 */
using UnityEngine;
using TMPro;
using Rewired;
using Evlemex.OccupyMars.Languages;
using UltimateSurvival;

public class ShowGamepadIconText : ShowGamepadIconElement
{
	[SerializeField] protected TextMeshProUGUI text;

	protected string originalText;
	[SerializeField] protected bool renameAllOriginalText;
	[SerializeField] protected bool useTranslation;
	[SerializeField] protected KeyTranslation translation;

	public override void OnControllerLastUseChange(Controller controller)
	{
		base.OnControllerLastUseChange(controller);

		if (controller.type == Rewired.ControllerType.Joystick)
		{
			if(disableOnNotGamepad)
				gameobjectToDisable.SetActive(true);

			if (inputName != "")
			{
				// The text is captured only once, so a hint is never prefixed to already changed
				// text. For example, "Jump" with key name "A" becomes "A Jump" each time, not "A A
				// Jump".
				if(!lastValueInitialized)
				{
					lastValueInitialized = true;
					originalText = text.text;
				}

				if(!useTranslation)
				{
					if(renameAllOriginalText)
						text.text = ControlsKeys.GetKeyName(inputName);
					else
						text.text = ControlsKeys.GetKeyName(inputName) + " " + originalText;
				}
				else
				{
					if(renameAllOriginalText)
						text.text = Language.Get(translation);
					else
						text.text = Language.Get(translation) + " " + originalText;
				}

				if(OnChangeToGamepad != null)
					OnChangeToGamepad.Invoke();
			}
		}
		else
		{
			if(disableOnNotGamepad)
				gameobjectToDisable.SetActive(false);

			// Nothing is restored until the text has been captured.
			if (lastValueInitialized)
			{
				text.text = originalText;

				if(OnChangeToNotGamepad != null)
					OnChangeToNotGamepad.Invoke();
			}
		}
	}
}
