/*
 * Acts as an interactable that, while the local player aims at it, shows a "Use" prompt in the
 * first crosshair message slot and, on interaction, plays an interface sound and starts the
 * explosion cutscene through the shared cutscene directors. The aim-start, aim-update and interact
 * handlers do nothing while the player is dragging an object or its drag animation is playing. The
 * aim-end handler runs without that check.
 */
using UnityEngine;
using UnityEngine.Playables;
using UltimateSurvival;
using UltimateSurvivalMod;
using IntroBase;
using Evlemex.OccupyMars.Core;
public class CutsceneActivator : InteractableObject{
	public IntroRoomsController controller;
	public void ActivateCutscene(){GameControllerSecond.CutscenesDirectors.GetExplosionCutscensActivator().PlayExplosionCutscene(skipFinish: false);}
	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction){
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) {return;}
		// The base call is always given true, while the prompt toggle below uses the caller's
		// flag.
		base.OnRaycastStart(player, allowInteraction: true);
		GameController.Crossair.listOfMessages[0].Toggle(state: true, allowInteraction);
		GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
	}
	public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction){if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) { return;}
		base.OnRaycastUpdate(player, allowInteraction);
		GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);}
	public override void OnRaycastEnd(PlayerEventHandler player){
		base.OnRaycastEnd(player);
		GameController.Crossair.listOfMessages[0].Toggle(state: false, allowInteraction: false);
		// Clearing the text keeps a stale "Use" label from showing when the slot is next toggled
		// on.
		GameController.Crossair.listOfMessages[0].SetText("");
	}
	public override void OnInteract(PlayerEventHandler player){
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) {return;}
		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5);
		ActivateCutscene();
	}
}
