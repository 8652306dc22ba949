/*
 * A rover crane station lets the player swap the crane's end piece and shows which station is
 * current through its posters. Interacting calls SetProperEnd, which asks RoverChangeBitController
 * to switch to this station's end, to none or to transport mode, and moves the lit poster when the
 * switch is accepted. Two static fields are shared by every station: activeRoverBit holds the
 * station whose poster was last switched, and actualUseEnd holds the mounted end. Change activates
 * the matching model in crainEnds, passes the end to CrainManipulation and the controller, and
 * records it. Init must run before unlock events reach the station, and DeInit detaches that
 * handler.
 */
using UltimateSurvival;
using UnityEngine;

public class ChangeRoverBit : InteractableObject
{
	[SerializeField] private GameObject unlockedPoster;
	[SerializeField] private GameObject normalPoster;
	[SerializeField] private GameObject redPoster;
	[SerializeField] private GameObject lockedPoster;
	public Collider selector;

	public CrainEnd connectType = CrainEnd.graber;
	public GameObject Tool;
	
	/// <summary>
	/// Shared by all stations. Init assigns it to the grabber-type station, and SetProperEnd reads
	/// its poster before reassigning it.
	/// </summary>
	public static ChangeRoverBit activeRoverBit = null;

	private Transform carainend;
	public GameObject[] crainEnds;

	public AudioSource _as;
	
	/// <summary>
	/// Static, so every station compares against the same mounted end. Change writes it as its last
	/// step.
	/// </summary>
	public static CrainEnd actualUseEnd = CrainEnd.graber;

	public KeyTranslation TextToShow;

    private bool initialized;
    public bool welderenable;
    public bool hamerenable;

    public void Init()
	{
        // This guard makes Init idempotent, so the unlock handler is subscribed at most once per
        // instance.
        if (initialized)
			return;
        initialized = true;
        BlockToolUpgrade.OnRoverEndUnlock += UnlockRoverTool;

		if (connectType == CrainEnd.graber)
			activeRoverBit = this;
	}
	public void DeInit()
	{
        // initialized stays true here, so calling Init again after DeInit returns early and does
        // not resubscribe.
        BlockToolUpgrade.OnRoverEndUnlock -= UnlockRoverTool;
	}

	public GameObject getPoster()
	{
		return unlockedPoster;
	}

	public override void OnInteract(PlayerEventHandler player)
	{
		// Interaction is ignored while the player drags an object or the crane is unloading,
		// before any sound or base handling.
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
			return;

		if (MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload)
			return;

		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, 
			MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
		base.OnInteract(player);

		SetProperEnd();
	}

	public void toogleNormalRedPoster(bool value)
	{
		redPoster.SetActive(!value);
		normalPoster.SetActive(value);
	}

	public void UnlockRoverTool(CrainEnd crainEnd)
	{
		// Only the station whose connectType matches the unlocked end reacts. It enables its
		// selector collider and hides its locked poster, and logs an error if either reference is
		// missing.
		if (crainEnd == connectType)
		{
			if (!!selector)
			{ selector.enabled = true; }
			else
			{ Debug.LogError("ChangeRoverBit error " + this.name); }
			if (!!lockedPoster)
			{ lockedPoster.SetActive(false); }
			else
			{ Debug.LogError("ChangeRoverBit error " + this.name); }
			// Welder and hammer unlocks also raise the matching flag on CrainManipulation. The
			// grabber has no flag here.
			if (crainEnd == CrainEnd.welder)
				MonoSingleton<CrainManipulation>.Instance.isWelderActive = true;
			if (crainEnd == CrainEnd.hamer)
				MonoSingleton<CrainManipulation>.Instance.isDrillActive = true;
		}
	}

	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
	{
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
			return;

		base.OnRaycastStart(player, true);

		// Slot 0 of the crosshair messages carries this station's prompt, and OnRaycastEnd hides
		// and clears the same slot.
		GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
		GameController.Crossair.listOfMessages[0].SetText(Language.Get(TextToShow));
	}

	public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
	{
		if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
			return;

		base.OnRaycastUpdate(player, allowInteraction);

		GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
	}

	public override void OnRaycastEnd(PlayerEventHandler player)
	{
		base.OnRaycastEnd(player);

		GameController.Crossair.listOfMessages[0].Toggle(false, false);
		GameController.Crossair.listOfMessages[0].SetText("");
	}

	public  void SetProperEnd()
    {
		// Any held object is released before the end changes.
		MonoSingleton<CrainManipulation>.Instance.ForceReleaseObject();
		if (connectType != CrainEnd.transportMode)
		{
			// Choosing the station of the end that is already mounted asks for none, but only
			// while CrainManipulation.CanUse is false. On acceptance the old poster goes dark, and
			// this station becomes active without lighting its own poster.
			if (connectType == actualUseEnd)
			{
				if (!MonoSingleton<CrainManipulation>.Instance.CanUse)
				if (RoverChangeBitController.Instance.StartChanging(CrainEnd.none, this))
				{
					activeRoverBit.getPoster().SetActive(false);
					activeRoverBit = this;
				}

			}else
			{
				// A different end is requested. On acceptance the previous poster goes dark, this
				// station's poster lights and this station becomes active.
				if (RoverChangeBitController.Instance.StartChanging(connectType, this))
				{
					activeRoverBit.getPoster().SetActive(false);
					getPoster().SetActive(true);
					activeRoverBit = this;
				}

			}
		
		}
		else
		{
			// Transport mode turns on the transport emission and hides the active poster, but
			// activeRoverBit is left unchanged.
			if (RoverChangeBitController.Instance.StartChanging(
				CrainEnd.transportMode,	this))
			{
				RoverChangeBitController.Instance.RPC.enableTransportModeEmis();
				activeRoverBit.getPoster().SetActive(false);
			}
		}

		// The sound plays whether or not the controller accepted the change.
		_as.Play();
	}

	public void Change()
    {
		Change(connectType);
	}

	public  void Change(CrainEnd _toSet)
    {
		// crainEnds needs at least three entries: 0 is the grabber, 1 the welder and 2 the hammer.
		// transportMode matches no case, so the models keep their state and the emission is not
		// disabled, but the end is still forwarded and stored below.
		switch(_toSet)
        {
			case CrainEnd.graber:
				crainEnds[0].SetActive(true);
				crainEnds[1].SetActive(false);
				crainEnds[2].SetActive(false);

				RoverChangeBitController.Instance.RPC.disableTransportModeEmis();
				break;

			case CrainEnd.welder:
				crainEnds[0].SetActive(false);
				crainEnds[1].SetActive(true);
				crainEnds[2].SetActive(false);
				RoverChangeBitController.Instance.RPC.disableTransportModeEmis();
				break;
			case CrainEnd.hamer:
				crainEnds[0].SetActive(false);
				crainEnds[1].SetActive(false);
				crainEnds[2].SetActive(true);
				RoverChangeBitController.Instance.RPC.disableTransportModeEmis();
				break;

			case CrainEnd.none:
				crainEnds[0].SetActive(false);
				crainEnds[1].SetActive(false);
				crainEnds[2].SetActive(false);
				break;

		}

		MonoSingleton<CrainManipulation>.Instance.setRayBoxesCrainEnd(_toSet);
		RoverChangeBitController.Instance.Change(_toSet);

		// This is stored last, so GetCrainEnd and the comparison in SetProperEnd see the new end.
		actualUseEnd = _toSet;
	}

	public  CrainEnd GetCrainEnd()
	{
		return actualUseEnd;
	}
}
