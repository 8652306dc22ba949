/*
 * Shredder button interaction. When the look raycast leaves the button, the first crosshair
 * message slot is hidden and its text set to a single space. Interacting plays interface clip 5
 * through the sound manager, but only while neither drag mode nor its animation is active. The
 * raycast start and update handlers only read the drag-animation flag.
 */
using UltimateSurvival;
using UnityEngine;

public class ButtonBigShredder : InteractableObject
{
	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
	{
		if (!GameController.LocalPlayer.DragObject.Active)
		{
			_ = GameController.LocalPlayer.DragObjectAnimation.Active;
		}
	}

	public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
	{
		if (!GameController.LocalPlayer.DragObject.Active)
		{
			_ = GameController.LocalPlayer.DragObjectAnimation.Active;
		}
	}

	public override void OnRaycastEnd(PlayerEventHandler player)
	{
		GameController.Crossair.listOfMessages[0].Toggle(false, false);
		GameController.Crossair.listOfMessages[0].SetText(" ");
	}

	public override void OnInteract(PlayerEventHandler player)
	{
		if (!GameController.LocalPlayer.DragObject.Active && !GameController.LocalPlayer.DragObjectAnimation.Active)
		{
			MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
		}
	}
}
