/*
 * Places quest markers on the rover enabler and on the rover panel's attach-hook button, and moves
 * the quest forward or back as the player enters or leaves the rover. Init caches both objects,
 * subscribes to player-state changes and positions the markers. Each state change repositions them
 * and runs Check half a second later, so Check reads the settled state.
 */
using Evlemex.QuestSystem;
using UltimateSurvival;
using UltimateSurivival;
using UltimateSurvivalMod;

public class ConnectTrailerTargets : MultiTarget
{
	protected override void Init()
	{
		base.Init();
		this.enabler = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
		this.roverPanel = this.enabler.transform.root.GetComponentInChildren<RoverPanelController>();
		GameControllerSecond.OnPlayerStateChange += new GameControllerSecond.GameControllerEvent(this.playerStateChange);
		this.RefreshTargets();
	}

	public override void Deinit()
	{
		base.Deinit();
		GameControllerSecond.OnPlayerStateChange -= new GameControllerSecond.GameControllerEvent(this.playerStateChange);
	}

	private void RefreshTargets()
	{
		base.GetTransformByID(1).transform.position = this.enabler.transform.position;
		base.GetTransformByID(2).transform.position = this.roverPanel.AttachHookButton.transform.position;
	}

	private void playerStateChange()
	{
		this.RefreshTargets();
		// Check is called by name through Unity's Invoke, so renaming the method silently stops
		// this delayed call.
		base.Invoke("Check", 0.5f);
	}

	private void Check()
	{
		if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && this.enabler.isInside)
		{
			this.wasInsideRover = true;
			base.NextStep();
			return;
		}
		// Steps back only after a confirmed entry, so repeated state changes outside the rover do
		// not rewind the quest more than once.
		if (this.wasInsideRover)
		{
			this.wasInsideRover = false;
			base.PreviousStep();
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes again so an object destroyed without Deinit is not left on the static
		// event.
		GameControllerSecond.OnPlayerStateChange -= new GameControllerSecond.GameControllerEvent(this.playerStateChange);
	}

	private RoverEnabler enabler;

	private RoverPanelController roverPanel;

	private bool wasInsideRover;
}
