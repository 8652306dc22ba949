/*
 * Routes player interaction and crosshair raycast events to the base interaction handler only
 * while the shared airlock trigger on GameControllerSecond points at this component's airlock. The
 * raycasted flag records whether a base raycast start has been sent, so updates can open or close
 * that base raycast session when the trigger changes while the player keeps looking.
 */
using UltimateSurvival;
using UltimateSurvivalMod;

public class DoOnInteractAirlock : Evlemex.OccupyMars.Utils.DoOnInteract
{
	public override void OnInteract(PlayerEventHandler player)
	{
		// Any active crouch is ended before the airlock check, so it is stopped even when the
		// interaction is then ignored.
		if (GameController.LocalPlayer.Crouch.Active) {
			GameController.LocalPlayer.Crouch.ForceStop();
		}
		if (MonoSingleton<GameControllerSecond>.Instance.airlockTrigger == this.airlock)
		{
			base.OnInteract(player);
		}
	}

	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
	{
		this.raycasted = false;
		if (MonoSingleton<GameControllerSecond>.Instance.airlockTrigger == this.airlock)
		{
			this.raycasted = true;
			base.OnRaycastStart(player, allowInteraction);
		}
	}

	public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
	{
		// The first crosshair message is recoloured every frame, whether or not this airlock is
		// the active trigger.
		GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
		if (MonoSingleton<GameControllerSecond>.Instance.airlockTrigger == this.airlock)
		{
			// The trigger may switch to this airlock after the raycast began, so a late base start
			// is sent once here.
			if (!this.raycasted)
			{
				this.raycasted = true;
				base.OnRaycastStart(player, allowInteraction);
			}
			base.OnRaycastUpdate(player, allowInteraction);
			return;
		}
		// When the trigger moves away mid-look, the base end is sent once so the base handler does
		// not stay in a started state.
		if (this.raycasted)
		{
			this.raycasted = false;
			base.OnRaycastEnd(player);
		}
	}

	public AirlockBase airlock;

	private bool raycasted;
}
