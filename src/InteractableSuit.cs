/*
 * A wardrobe suit that, while looked at, shows its translated name in the first crosshair message
 * slot and enables its outlines, clears both when looked away, and on interaction asks
 * ChangeSuitSystem to switch to its serialized profile.
 */
using Evlemex.OccupyMars.Boot.Localisation;
using UltimateSurvival;
using UnityEngine;

public class InteractableSuit : InteractableObject
{
	[SerializeField] private SuitProfile profile;
	[SerializeField] private KeyTranslation suitTranslation;

	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction = true)
	{
		UltimateSurvival.GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
		UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText(Language.Get(suitTranslation));

		for (int i = 0; i < Outlines.Count; i++)
			Outlines[i].enabled = true;
	}

	public override void OnRaycastEnd(PlayerEventHandler player)
	{
		UltimateSurvival.GameController.Crossair.listOfMessages[0].Toggle(false);
		UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText("");

		for (int i = 0; i < Outlines.Count; i++)
			Outlines[i].enabled = false;
	}

	public override void OnInteract(PlayerEventHandler player)
	{
		base.OnInteract(player);

		// Starts the blended change; the suit itself is applied when ChangeSuitSystem's blend
		// finishes.
		MonoSingleton<ChangeSuitSystem>.Instance.ChangeSuit(profile);
	}
}
