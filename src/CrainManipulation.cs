using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PELLANOR.VehiclePhysics2;
using Pyramid.InputSystem;
using Evlemex.OccupyMars.AutomaticMovement;
using Evlemex.OccupyMars.Controllers.Additional;
using Evlemex.OccupyMars.GameSettings;
using Rewired;
using TechTree;
using TechTree.Building;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class CrainManipulation : MonoSingleton<CrainManipulation>, IAutomaticMovementManager
{
	/// <summary>
	/// Objects that addRigid activates when crane mode starts and that changeUse and onRoverExit
	/// deactivate again when it ends.
	/// </summary>
	[Header("Object to interacts with crane")]
	public List<GameObject> additionalColliderOnCrainUseList = new List<GameObject>();

	/// <summary>
	/// Start tells physics to ignore collisions between every collider here and every collider in
	/// Point0.ignoringCollidersList, so the jaws never collide with the listed wheel colliders.
	/// </summary>
	public List<Collider> colliderInsideWheel = new List<Collider>();

	/// <summary>
	/// The six direction lists are filled in Awake from child RayBoxes that have addToCraneList
	/// set, sorted by moveType. The matching Check* method passes a list to
	/// RoverTipHandler.checkMoveForeach, and a false result blocks that direction of motion for the
	/// substep.
	/// </summary>
	public List<RayBox> leftRayBoxes = new List<RayBox>();

	public List<RayBox> rightRayBoxes = new List<RayBox>();

	public List<RayBox> upRayBoxes = new List<RayBox>();

	public List<RayBox> downRayBoxes = new List<RayBox>();

	public List<RayBox> forwardRayBoxes = new List<RayBox>();

	public List<RayBox> backwardRayBoxes = new List<RayBox>();

	/// <summary>
	/// Used only by crainArmMoving for the first arm joint. Any box in the list whose raycast()
	/// returns true blocks the move, on top of the general up or down check.
	/// </summary>
	public List<RayBox> armUpRayBoxes = new List<RayBox>();

	public List<RayBox> armDownRayBoxes = new List<RayBox>();

	public List<RayBox> armFirstLengthRayBoxes = new List<RayBox>();

	/// <summary>
	/// forceSetCrain switches these boxes on once the extension passes 2 and the third-length list
	/// once it passes 4, so only the segments already slid out test for obstacles.
	/// </summary>
	public List<RayBox> armSecondLengthRayBoxes = new List<RayBox>();

	public List<RayBox> armThirdLengthRayBoxes = new List<RayBox>();

	/// <summary>
	/// Awake appends every extra collider found on the same objects. The list is disabled as a
	/// whole in crane mode and re-enabled when driving resumes or the player exits the rover.
	/// </summary>
	public List<Collider> collidersDriveMode = new List<Collider>();

	/// <summary>
	/// Caps per-frame joint deltas in Update. With the value 4, rotation stays within ±3.99,
	/// extension within ±1.99 and the arm joints and tip within ±2.99, so the substep count (1 plus
	/// the largest whole delta) is never more than 4.
	/// </summary>
	private int inputStepCount = 4;

	/// <summary>
	/// Local position captured in Start. forceSetCrain writes it back to m_Transform whenever its y
	/// is not zero, pinning the crane base against drift.
	/// </summary>
	private Vector3 localpos;

	/// <summary>
	/// Raised by the CanUse setter with the new mode after colliders and the indicator have been
	/// switched.
	/// </summary>
	public CrainManipulation.CrainEvent OnCrainUseChange;

	/// <summary>
	/// Hidden by DisableAfterLoad and shown again two frames later.
	/// </summary>
	public GameObject Disableonload;

	[Header("Crain")]
	public Transform m_Transform;

	public Transform Ramie1;

	public Transform Ramie2;

	/// <summary>
	/// Arm extension from 0 to 6. forceSetCrain maps it onto three pistons of 2 units each, and the
	/// manual input clamps it to the same range.
	/// </summary>
	[Range(0f, 6f)]
	public float CrainOpenValue;

	/// <summary>
	/// Base rotation in degrees. Manual rotation keeps it in [0, 360); automatic tweens may briefly
	/// leave it at exactly 360 while crossing the seam.
	/// </summary>
	[Range(0f, 360f)]
	public float CrainRotation;

	/// <summary>
	/// First arm joint angle. Manual input clamps it to -89..40, the same range as the auto-grab
	/// target.
	/// </summary>
	[Range(-89f, 40f)]
	public float CrainHeight;

	/// <summary>
	/// Second arm joint angle, clamped to -130..20 by crainArm2Moving.
	/// </summary>
	[Range(-130f, 20f)]
	public float CrainHeight2;

	[Header("Grabber")]
	public Transform[] m_CraneGrabber;

	public Transform CrainEnd;

	public Transform CrainEndParent;

	public FivePointChekerPoint0 Point0;

	/// <summary>
	/// Backing field for GrabController; reaching 5 or more parents objToParnt to Point0.
	/// </summary>
	private int grabController;

	public bool isWelderActive;

	public bool isDrillActive;

	/// <summary>
	/// Jaw opening in degrees, where 58 is fully open. Each jaw is rotated by its negative, and the
	/// grab indicator shows closure as 1 - value / 58.
	/// </summary>
	[Range(0f, 58f)]
	public float GrabberOpenValue;

	/// <summary>
	/// Drill tip pitch and (below) roll. Both are applied to the end transforms only while the
	/// mounted end is hamer.
	/// </summary>
	[Range(-58f, 58f)]
	public float EndHeight;

	[Range(0f, 360f)]
	public float EndRotation;

	[Range(0f, 60f)]
	private float lastGrabberOpenValue;

	/// <summary>
	/// The five tween handles are assigned by SetNextAnimStepBase and crainRotBeyond0, and
	/// KillTweens stops whichever of them are still active.
	/// </summary>
	private Tween crainOpenValueTween;

	private Tween crainRotationTween;

	private Tween crainHeightTween;

	private Tween crainHeight2Tween;

	private Tween grabberOpenValueTween;

	/// <summary>
	/// Crane-mode flag, changed only through CanUse so that colliders, indicator and event stay in
	/// step with it.
	/// </summary>
	private bool canUse;

	/// <summary>
	/// Set through Enable. While false, Update ignores the drive/crane toggle input.
	/// </summary>
	private bool enable;

	[Header("Vehicle controller manager")]
	public VehicleController vehicleCont;

	public VehicleController trailer;

	[Header("Input manager")]
	[Header("Player transforms")]
	public Transform chairBase;

	public Transform chairRotBase;

	public Transform chairPosCrain;

	public Transform chairRotCrain;

	/// <summary>
	/// Seat pose restored by chairToNormalPos. Start stores the seat position raised by 0.25 on y,
	/// and onRoverExit lowers it temporarily so the seat returns to the unraised spot.
	/// </summary>
	private Vector3 normalChairPos;

	private Vector3 normalChairRot;

	public Transform leftFoot;

	public Transform RightFoot;

	public Transform leftFootCrain;

	public Transform RightFootCrain;

	private Vector3 leftFootPos;

	private Vector3 leftFootRot;

	private Vector3 RightFootPos;

	private Vector3 RightFootRot;

	[Header("Ends trunk")]
	public Transform leftEndsDoor;

	public Transform rightEndsDoor;

	public Transform endsFrame;

	public Transform[] endsFrameSlotsLeft;

	public Transform[] endsFrameSlotsRight;

	[Header("Pistons")]
	public Transform[] grabberPistonA;

	public Transform[] grabberPistonB;

	public Transform[] m_CrainPistons;

	public Transform[] pistonsA;

	public Transform[] pistonsB;

	/// <summary>
	/// Lower bound for closing the jaws while something is held. Grabbing at opening 40 sets it to
	/// 29, so the jaws stop 11 short of the opening they had at the grab; every release sets it
	/// back to 0.
	/// </summary>
	private float maxGrabberClose;

	[Header("Drill")]
	public RoverDrillHandler drillHandler;

	[Header("Welder")]
	[SerializeField]
	private RoverWelderHandler welderHandler;

	private AudioSource m_AudioSource;

	private AudioSource grabberAudioSource;

	[SerializeField]
	private AudioSource m_AudioSourceArm;

	/// <summary>
	/// Awake stores each source's inspector volume here and mutes the source. audioVolume and
	/// audioVolumeArm run linearly between 0 and that stored volume and are eased through
	/// Mathfx.Coserp to set the real volume.
	/// </summary>
	private float startAudioVolume;

	private float audioVolume;

	private float startAudioVolumeArm;

	private float audioVolumeArm;

	[Header("Rover panel")]
	public RoverPanelController RPC;

	/// <summary>
	/// endsDoorMoving is true from the first tween of an open or close sequence until its last
	/// tween completes. endsDoorOpen flips only when a sequence finishes.
	/// </summary>
	[HideInInspector]
	public bool endsDoorMoving;

	[HideInInspector]
	public bool endsDoorOpen;

	public RoverEnabler _roverEnabler;

	[Header("Rover belt")]
	public IRoverController remoteController;

	public Transform roverBeltSlot;

	public GameObject roverBeltPrefab;

	/// <summary>
	/// While true, Update plays a warning clip and an alert instead of moving any joint.
	/// grabberOpening clears it.
	/// </summary>
	public bool tooManyWieght;

	public GameObject MainPanel;

	public GameObject MainPanelSmallTopScreens;

	public GameObject RightPanel;

	public Projector automaticGrabIndicator;

	public Projector automaticDrillIndicator;

	/// <summary>
	/// Indicator position recorded at the moment of a grab. Once the indicator moves more than 0.15
	/// from it, the green jaw colour starts fading out.
	/// </summary>
	private Vector3 indicatorLastPosition;

	private Coroutine indicatorAlphaCoroutine;

	public GameObject automaticGrabPontFromRaycast;

	/// <summary>
	/// Recomputed by grabIndicatorUpdate every frame; the automatic grab input is accepted only
	/// while it is true and the feature has been learned.
	/// </summary>
	private bool canAutmoaticGrab;

	public LayerMask rayboxesLayerMask;

	private bool automaticGrabWasUnlocked;

	/// <summary>
	/// Stays null until setRayBoxesCrainEnd runs once. changeUse reapplies it so ray boxes match
	/// the end on every mode switch.
	/// </summary>
	private CrainEnd? lastSetCrainEnd;

	[SerializeField]
	private CrainManipulation.GrabberRayBoxes grabberRayBoxes;

	public bool noKeyboardInputEnabled;

	public Transform cameraTPPPlayerTransform;

	public Transform cameraTPPPlayerTransformOnClick;

	/// <summary>
	/// Stored by the tool-change and transport builders; SetNextAnimStepBase calls CRBit.Change
	/// when a step names an end.
	/// </summary>
	private CrainEnd newEndType;

	private ChangeRoverBit CRBit;

	/// <summary>
	/// Non-null while a click-driven open or close runs. While it runs, held open and close input
	/// is ignored, and a second click stops it.
	/// </summary>
	private Coroutine grabOnClickCor;

	[SerializeField]
	protected AutomaticMovementManagerRoverCrane automaticMovementManager;

	/// <summary>
	/// Saved by SetNextAnimStepBase for crainRotBeyond0, which finishes the second half of a
	/// rotation that crosses the 0/360 seam and needs the step index and total arc.
	/// </summary>
	private int tmpStep;

	/// <summary>
	/// Clip index into the vehicle clips, taken from the current step's audioType, that
	/// enableAutomaticAudioAfterTime plays.
	/// </summary>
	private int tmpAudioToPlay;

	private float absRot;

	/// <summary>
	/// Fade speed in stored-volume units per second. With a stored volume of 1, a full fade in or
	/// out takes about 0.56 s.
	/// </summary>
	private float soundSpeed = 1.8f;

	private Coroutine disableAutomaticAudioCor;

	private Coroutine enableAutomaticAudioCor;

	/// <summary>
	/// Time the last manual door toggle began; forceCloseEndsDoor uses it to work out how long is
	/// left before closing.
	/// </summary>
	private float timeOfStartOpenClose;

	/// <summary>
	/// Auto-grab target and the target and rover positions at the time of the request.
	/// SetCrainGrabRockAfter attaches only if neither has moved by 0.1 or more since then.
	/// </summary>
	private GameObject tempObjToParent;

	private Vector3 tempObjToParentLastPosition;

	private Vector3 tempRoverToParentLastPosition;

	/// <summary>
	/// Object currently held in the jaws, or null. Any non-null value blocks new grabs until it is
	/// released.
	/// </summary>
	public GameObject objToParnt;

	/// <summary>
	/// Mode-switch cooldown: input is accepted only after Time.time passes waitForUse + timeToWait.
	/// Entering crane mode sets the wait to 1.6 s and leaving sets it to 0.15 s.
	/// </summary>
	private float waitForUse;

	private float timeToWait;

	private Coroutine disableAudioCor;

	private Coroutine enableAudioCor;

	private Coroutine disableAudioArmCor;

	private Coroutine enableAudioArmCor;

	private Coroutine diableAudioGrabberCor;

	/// <summary>
	/// Guards against a second belt placement before the current one has been parented to its slot.
	/// </summary>
	private bool waitingForRoverBelt;

	private bool waitingForItemPickupTool;

	private Coroutine waitingForItemPickupToolCor;

	/// <summary>
	/// Original layers of the held object and its children, keyed by the integer ids that
	/// CacheLayers uses. They are restored on release.
	/// </summary>
	private protected Dictionary<int, int> objToParntCachedLayers = new Dictionary<int, int>();

	/// <summary>
	/// Reused snapshot of Point0.touchedObjects keys, so grabberClosing can remove null entries
	/// from the dictionary while it loops.
	/// </summary>
	private List<GameObject> grabberClosingKeys = new List<GameObject>();
	private Coroutine timeToDisableWarning;
	private AutomaticPickingCrainFeature automaticPickingCrainFeature;

	/// <summary>
	/// Kill(false) stops each active joint tween where it stands without snapping to the end value,
	/// so the floats keep their current pose and no pending OnComplete, such as crainRotBeyond0,
	/// runs.
	/// </summary>
	public void KillTweens()
	{
		if (this.crainOpenValueTween != null && this.crainOpenValueTween.active)
		{
			this.crainOpenValueTween.Kill(false);
		}
		if (this.crainRotationTween != null && this.crainRotationTween.active)
		{
			this.crainRotationTween.Kill(false);
		}
		if (this.crainHeightTween != null && this.crainHeightTween.active)
		{
			this.crainHeightTween.Kill(false);
		}
		if (this.crainHeight2Tween != null && this.crainHeight2Tween.active)
		{
			this.crainHeight2Tween.Kill(false);
		}
		if (this.grabberOpenValueTween != null && this.grabberOpenValueTween.active)
		{
			this.grabberOpenValueTween.Kill(false);
		}
	}

	/// <summary>
	/// Each Check* method first asks the general ray box list for its direction. Only when that
	/// passes and the mounted end is hamer does it also ask the drill's ray boxes, so the whole
	/// drill body is checked only when the drill is fitted.
	/// </summary>
	private bool CheckMoveForward()
	{
		bool canMove = RoverTipHandler.checkMoveForeach(this.forwardRayBoxes);
		if (canMove && ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			canMove = this.drillHandler.getRayBoxes().CheckForwardMoveAllCrane();
		}
		return canMove;
	}

	private bool CheckMoveRight()
	{
		bool canMove = RoverTipHandler.checkMoveForeach(this.rightRayBoxes);
		if (canMove && ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			canMove = this.drillHandler.getRayBoxes().CheckRightMoveAllCrane();
		}
		return canMove;
	}

	private bool CheckMoveBackward()
	{
		bool canMove = RoverTipHandler.checkMoveForeach(this.backwardRayBoxes);
		if (canMove && ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			canMove = this.drillHandler.getRayBoxes().CheckBackwardMoveAllCrane();
		}
		return canMove;
	}

	private bool CheckMoveLeft()
	{
		bool canMove = RoverTipHandler.checkMoveForeach(this.leftRayBoxes);
		if (canMove && ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			canMove = this.drillHandler.getRayBoxes().CheckLeftMoveAllCrane();
		}
		return canMove;
	}

	private bool CheckMoveUp()
	{
		bool canMove = RoverTipHandler.checkMoveForeach(this.upRayBoxes);
		if (canMove && ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			canMove = this.drillHandler.getRayBoxes().CheckUpMoveAllCrane();
		}
		return canMove;
	}

	private bool CheckMoveDown()
	{
		bool canMove = RoverTipHandler.checkMoveForeach(this.downRayBoxes);
		if (canMove && ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			canMove = this.drillHandler.getRayBoxes().CheckDownMoveAllCrane();
		}
		return canMove;
	}

	/// <summary>
	/// Activates the ray box set of exactly one tool and deactivates the other two. Any other end
	/// value, such as none, leaves all three sets inactive; the end is remembered for changeUse.
	/// </summary>
	public void setRayBoxesCrainEnd(CrainEnd end)
	{
		if (end == global::CrainEnd.graber)
		{
			this.grabberRayBoxes.toogleActive(true);
		}
		else
		{
			this.grabberRayBoxes.toogleActive(false);
		}
		if (end == global::CrainEnd.hamer)
		{
			this.drillHandler.getRayBoxes().ToogleActive(true);
		}
		else
		{
			this.drillHandler.getRayBoxes().ToogleActive(false);
		}
		if (end == global::CrainEnd.welder)
		{
			this.welderHandler.ToggleActive(true);
		}
		else
		{
			this.welderHandler.ToggleActive(false);
		}
		this.lastSetCrainEnd = new CrainEnd?(end);
	}

	/// <summary>
	/// Subscribed to the start-button and rover-enter events in Start; it hides the object and
	/// starts the two-frame coroutine that shows it again.
	/// </summary>
	private void DisableAfterLoad()
	{
		this.Disableonload.SetActive(false);
		base.StartCoroutine(this.EnableafterLoad());
	}

	/// <summary>
	/// The two null yields delay re-enabling by two rendered frames.
	/// </summary>
	private IEnumerator EnableafterLoad()
	{
		yield return null;
		yield return null;
		this.Disableonload.SetActive(true);
		yield break;
	}

	/// <summary>
	/// OnComplete of the first half of a seam-crossing rotation tween. Example: from 10 to 340 the
	/// first half ends at 0, so this jumps to 360 and tweens to 340 in duration × 20 / 30. From 350
	/// to 20 the first half ends at 360, so this jumps to 0 and tweens to 20 in duration × 20 / 30.
	/// </summary>
	public void crainRotBeyond0()
	{
		if (this.CrainRotation == 0f)
		{
			this.CrainRotation = 360f;
			this.crainRotationTween = DOTween.To(() => this.CrainRotation, delegate(float x)
			{
				this.CrainRotation = x;
			}, this.automaticMovementManager.NextAnimStep[this.tmpStep].CrainRotation, this.automaticMovementManager.NextAnimStep[this.tmpStep].CrainRotationTime * ((360f - this.automaticMovementManager.NextAnimStep[this.tmpStep].CrainRotation) / this.absRot)).SetEase(Ease.Linear);
			return;
		}
		this.CrainRotation = 0f;
		this.crainRotationTween = DOTween.To(() => this.CrainRotation, delegate(float x)
		{
			this.CrainRotation = x;
		}, this.automaticMovementManager.NextAnimStep[this.tmpStep].CrainRotation, this.automaticMovementManager.NextAnimStep[this.tmpStep].CrainRotationTime * (this.automaticMovementManager.NextAnimStep[this.tmpStep].CrainRotation / this.absRot)).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Fade-out used during automatic movement. The first frame's yield lets a start issued in the
	/// same frame cancel it; if the source is still playing it ramps down, then stops and clears
	/// looping. The handle is cleared at the end so callers can tell it has finished.
	/// </summary>
	private IEnumerator disableAutomaticAudioAfterTime()
	{
		yield return null;
		if (this.m_AudioSource.isPlaying)
		{
			while (this.m_AudioSource.volume > 0f)
			{
				this.audioVolume = Mathf.Clamp(this.audioVolume - this.soundSpeed * Time.deltaTime, 0f, this.startAudioVolume);
				this.m_AudioSource.volume = Mathfx.Coserp(0f, this.startAudioVolume, this.audioVolume / this.startAudioVolume);
				yield return null;
			}
			this.m_AudioSource.Stop();
			this.m_AudioSource.loop = false;
		}
		this.disableAutomaticAudioCor = null;
		yield break;
	}

	/// <summary>
	/// Fade-in used during automatic movement. It starts the clip chosen for the current step
	/// (tmpAudioToPlay) as a loop if nothing is playing, then ramps the volume up to the stored
	/// level.
	/// </summary>
	private IEnumerator enableAutomaticAudioAfterTime()
	{
		yield return null;
		if (!this.m_AudioSource.isPlaying)
		{
			MonoSingleton<SoundManager>.Instance.PlayClip(this.m_AudioSource, MonoSingleton<SoundManager>.Instance.vehicleClips, this.tmpAudioToPlay, true);
		}
		while (this.m_AudioSource.volume < this.startAudioVolume)
		{
			this.audioVolume = Mathf.Clamp(this.audioVolume + this.soundSpeed * Time.deltaTime, 0f, this.startAudioVolume);
			this.m_AudioSource.volume = Mathfx.Coserp(0f, this.startAudioVolume, this.audioVolume / this.startAudioVolume);
			yield return null;
		}
		this.enableAutomaticAudioCor = null;
		yield break;
	}

	/// <summary>
	/// Stops any running automatic fade in either direction before starting a fresh fade-in, so two
	/// coroutines never drive the volume at once. SetNextAnimStepBase also calls it by name through
	/// Invoke.
	/// </summary>
	public void playAutomaticSound()
	{
		if (this.enableAutomaticAudioCor != null)
		{
			base.StopCoroutine(this.enableAutomaticAudioCor);
			this.enableAutomaticAudioCor = null;
		}
		if (this.disableAutomaticAudioCor != null)
		{
			base.StopCoroutine(this.disableAutomaticAudioCor);
			this.disableAutomaticAudioCor = null;
		}
		this.enableAutomaticAudioCor = base.StartCoroutine(this.enableAutomaticAudioAfterTime());
	}

	public void playAutomaticSoundGrabber()
	{
		this.grabberAudioSource.Play();
	}

	/// <summary>
	/// Stops the manual-mode motor and arm fade coroutines and clears their handles; automatic
	/// fades and the grabber delay are left alone.
	/// </summary>
	public void ClearAudioCors()
	{
		if (this.enableAudioCor != null)
		{
			base.StopCoroutine(this.enableAudioCor);
			this.enableAudioCor = null;
		}
		if (this.enableAudioArmCor != null)
		{
			base.StopCoroutine(this.enableAudioArmCor);
			this.enableAudioArmCor = null;
		}
		if (this.disableAudioArmCor != null)
		{
			base.StopCoroutine(this.disableAudioArmCor);
			this.disableAudioArmCor = null;
		}
		if (this.disableAudioCor != null)
		{
			base.StopCoroutine(this.disableAudioCor);
			this.disableAudioCor = null;
		}
	}

	/// <summary>
	/// Called for each automatic step after the manager has advanced Step, so the current entry is
	/// Step - 1. Sound: a playing motor is faded and restarted 0.1 s later only if this step
	/// changes a joint compared with the previous step, or, for the first step, differs from the
	/// live pose by more than 0.1. The grabber sound follows the same rule. It then applies any end
	/// change and starts a tween for each float whose target differs from its current value.
	/// </summary>
	public void SetNextAnimStepBase()
	{
		GameControllerSecond.WheelPerformanceMode = true;
		this.tmpAudioToPlay = this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].audioType;
		if (this.m_AudioSource.isPlaying)
		{
			if (this.enableAutomaticAudioCor != null)
			{
				base.StopCoroutine(this.enableAutomaticAudioCor);
				this.enableAutomaticAudioCor = null;
			}
			if (this.disableAutomaticAudioCor == null)
			{
				this.disableAutomaticAudioCor = base.StartCoroutine(this.disableAutomaticAudioAfterTime());
			}
			if (this.automaticMovementManager.Step - 1 > 0)
			{
				if (!Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainHeight, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight) || !Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainHeight2, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2) || !Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValue) || !Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainRotation, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation))
				{
					base.Invoke("playAutomaticSound", 0.1f);
				}
			}
			else if (Mathf.Abs(this.CrainHeight - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight) > 0.1f || Mathf.Abs(this.CrainHeight2 - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2) > 0.1f || Mathf.Abs(this.CrainOpenValue - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValue) > 0.1f || Mathf.Abs(this.CrainRotation - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation) > 0.1f)
			{
				base.Invoke("playAutomaticSound", 0.1f);
			}
		}
		else if (this.automaticMovementManager.Step - 1 > 0)
		{
			if (!Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainHeight, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight) || !Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainHeight2, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2) || !Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValue) || !Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].CrainRotation, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation))
			{
				this.playAutomaticSound();
			}
		}
		else if (Mathf.Abs(this.CrainHeight - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight) > 0.1f || Mathf.Abs(this.CrainHeight2 - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2) > 0.1f || Mathf.Abs(this.CrainOpenValue - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValue) > 0.1f || Mathf.Abs(this.CrainRotation - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation) > 0.1f)
		{
			this.playAutomaticSound();
		}
		if (this.grabberAudioSource.isPlaying)
		{
			this.grabberAudioSource.Stop();
			if (this.automaticMovementManager.Step - 1 > 0)
			{
				if (!Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].GrabberOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValue))
				{
					base.Invoke("playAutomaticSoundGrabber", 0.1f);
				}
			}
			else if (Mathf.Abs(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValue - this.GrabberOpenValue) > 0.1f)
			{
				base.Invoke("playAutomaticSoundGrabber", 0.1f);
			}
		}
		else if (this.automaticMovementManager.Step - 1 > 0)
		{
			if (!Mathf.Approximately(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1 - 1].GrabberOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValue))
			{
				this.playAutomaticSoundGrabber();
			}
		}
		else if (Mathf.Abs(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValue - this.GrabberOpenValue) > 0.1f)
		{
			this.playAutomaticSoundGrabber();
		}
		// A step whose changeEnd is anything other than nothingChange swaps the mounted end
		// through CRBit.Change, which SetCrainEndInChangePos or SetCrainEndInTransportPos stored
		// earlier.
		if (this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].changeEnd != global::CrainEnd.nothingChange)
		{
			this.CRBit.Change(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].changeEnd);
		}
		if (!Mathf.Approximately(this.CrainOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValue))
		{
			this.crainOpenValueTween = DOTween.To(() => this.CrainOpenValue, delegate(float x)
			{
				this.CrainOpenValue = x;
			}, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainOpenValueTime);
		}
		// The three tests skip rotation when the target equals the current angle directly or
		// through 360 minus either side, which makes 0 and 360 count as the same angle.
		if (!Mathf.Approximately(this.CrainRotation, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation) && !Mathf.Approximately(Mathf.Abs(this.CrainRotation - 360f), this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation) && !Mathf.Approximately(this.CrainRotation, Mathf.Abs(this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation - 360f)))
		{
			this.absRot = Mathf.Abs(this.CrainRotation - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation);
			// Arcs over 180 are taken the short way through the seam. Example: from 300 to 30,
			// absRot becomes 360 - 300 + 30 = 90; the first tween runs to 360 in duration × 60 /
			// 90, and crainRotBeyond0 covers the remaining 30.
			if (this.absRot > 180f)
			{
				this.tmpStep = this.automaticMovementManager.Step - 1;
				float seamAngle = (this.CrainRotation > 180f) ? 360 : 0;
				if (Mathf.Approximately(seamAngle, 360f))
				{
					this.absRot = 360f - this.CrainRotation + this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation;
				}
				else
				{
					this.absRot = 360f - this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation + this.CrainRotation;
				}
				// When the target is itself 0 or 360, reaching the seam finishes the move, so no
				// second half is chained.
				if (this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation != 0f && this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation != 360f)
				{
					this.crainRotationTween = DOTween.To(() => this.CrainRotation, delegate(float x)
					{
						this.CrainRotation = x;
					}, seamAngle, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotationTime * ((seamAngle == 0f) ? this.CrainRotation : (360f - this.CrainRotation)) / this.absRot).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.crainRotBeyond0));
				}
				else
				{
					this.crainRotationTween = DOTween.To(() => this.CrainRotation, delegate(float x)
					{
						this.CrainRotation = x;
					}, seamAngle, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotationTime * ((seamAngle == 0f) ? this.CrainRotation : (360f - this.CrainRotation)) / this.absRot).SetEase(Ease.Linear);
				}
			}
			else
			{
				this.crainRotationTween = DOTween.To(() => this.CrainRotation, delegate(float x)
				{
					this.CrainRotation = x;
				}, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotation, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainRotationTime);
			}
		}
		if (!Mathf.Approximately(this.CrainHeight, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight))
		{
			this.crainHeightTween = DOTween.To(() => this.CrainHeight, delegate(float x)
			{
				this.CrainHeight = x;
			}, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeightTime);
		}
		if (!Mathf.Approximately(this.CrainHeight2, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2))
		{
			this.crainHeight2Tween = DOTween.To(() => this.CrainHeight2, delegate(float x)
			{
				this.CrainHeight2 = x;
			}, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].CrainHeight2Time);
		}
		if (!Mathf.Approximately(this.GrabberOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValue))
		{
			this.grabberOpenValueTween = DOTween.To(() => this.GrabberOpenValue, delegate(float x)
			{
				this.GrabberOpenValue = x;
			}, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValue, this.automaticMovementManager.NextAnimStep[this.automaticMovementManager.Step - 1].GrabberOpenValueTime);
		}
	}

	/// <summary>
	/// Skipped during automatic movement. An idle open door closes at once. A door still opening
	/// has its close scheduled for 3.25 s after timeOfStartOpenClose, for example 2.25 s from now
	/// if it started 1 s ago. A door already closing is left alone.
	/// </summary>
	public void forceCloseEndsDoor()
	{
		if (!this.automaticMovementManager.AutomaticMovement)
		{
			if (!this.endsDoorMoving)
			{
				if (this.endsDoorOpen)
				{
					this.closeEndsFrame();
				}
				return;
			}
			if (!this.endsDoorOpen)
			{
				base.Invoke("closeEndsFrame", 3.25f - (Time.time - this.timeOfStartOpenClose));
			}
		}
	}

	/// <summary>
	/// Ignored while a door sequence is running; otherwise it records the start time and toggles
	/// toward the opposite state.
	/// </summary>
	public void openCloseEndsDoorManually()
	{
		if (!this.endsDoorMoving)
		{
			this.timeOfStartOpenClose = Time.time;
			if (this.endsDoorOpen)
			{
				this.closeEndsFrame();
				return;
			}
			this.openEndsDoors();
		}
	}

	/// <summary>
	/// First stage of opening: both doors move sideways to x 1.679 in 0.2 s. Only the right door's
	/// tween carries the OnComplete, because both take the same time. openEndsDoor and
	/// openEdnsFrame then follow in turn, each taking 0.85 s.
	/// </summary>
	public void openEndsDoors()
	{
		this.endsDoorMoving = true;
		this.leftEndsDoor.DOLocalMove(new Vector3(1.679f, this.leftEndsDoor.localPosition.y, this.leftEndsDoor.localPosition.z), 0.2f, false);
		this.rightEndsDoor.DOLocalMove(new Vector3(1.679f, this.rightEndsDoor.localPosition.y, this.rightEndsDoor.localPosition.z), 0.2f, false).OnComplete(new TweenCallback(this.openEndsDoor));
	}

	public void openEndsDoor()
	{
		this.leftEndsDoor.DOLocalMove(new Vector3(this.leftEndsDoor.localPosition.x, this.leftEndsDoor.localPosition.y, 2.589f), 0.85f, false);
		this.rightEndsDoor.DOLocalMove(new Vector3(this.rightEndsDoor.localPosition.x, this.rightEndsDoor.localPosition.y, 4.548f), 0.85f, false).OnComplete(new TweenCallback(this.openEdnsFrame));
	}

	public void openEdnsFrame()
	{
		this.endsFrame.DOLocalMove(new Vector3(2.066f, this.endsFrame.localPosition.y, this.endsFrame.localPosition.z), 0.85f, false).OnComplete(new TweenCallback(this.openEndsDoorBools));
	}

	/// <summary>
	/// Final callback of the opening chain, about 1.9 s after openEndsDoors started.
	/// </summary>
	public void openEndsDoorBools()
	{
		this.endsDoorMoving = false;
		this.endsDoorOpen = true;
	}

	/// <summary>
	/// Closing runs the opening chain in reverse: frame in (0.85 s), doors slide (0.85 s), doors
	/// move sideways (0.2 s), then the flags are reset.
	/// </summary>
	public void closeEndsFrame()
	{
		this.endsDoorMoving = true;
		this.endsFrame.DOLocalMove(new Vector3(1.23226f, this.endsFrame.localPosition.y, this.endsFrame.localPosition.z), 0.85f, false).OnComplete(new TweenCallback(this.closeEndsDoors));
	}

	public void closeEndsDoors()
	{
		this.leftEndsDoor.DOLocalMove(new Vector3(this.leftEndsDoor.localPosition.x, this.leftEndsDoor.localPosition.y, 3.568f), 0.85f, false);
		this.rightEndsDoor.DOLocalMove(new Vector3(this.rightEndsDoor.localPosition.x, this.rightEndsDoor.localPosition.y, 3.5677555f), 0.85f, false).OnComplete(new TweenCallback(this.closeEndsDoors2));
	}

	public void closeEndsDoors2()
	{
		this.leftEndsDoor.DOLocalMove(new Vector3(1.633802f, this.leftEndsDoor.localPosition.y, this.leftEndsDoor.localPosition.z), 0.2f, false);
		this.rightEndsDoor.DOLocalMove(new Vector3(1.633802f, this.rightEndsDoor.localPosition.y, this.rightEndsDoor.localPosition.z), 0.2f, false).OnComplete(new TweenCallback(this.closeEndsDoorBools));
	}

	public void closeEndsDoorBools()
	{
		this.endsDoorMoving = false;
		this.endsDoorOpen = false;
	}

	/// <summary>
	/// Queues a tool swap and starts it, returning the total sequence time. A folded arm (first
	/// joint at or below 0 and second at or below -75) is unfolded first. The arm then passes
	/// through a common pose at rotation 181.5, drops any mounted end at that end's own slot pose,
	/// and picks up the new end at its slot pose. Steps built with a CrainEnd argument carry that
	/// end for SetNextAnimStepBase to apply.
	/// </summary>
	public float SetCrainEndInChangePos(CrainEnd endType, ChangeRoverBit CRBit)
	{
		this.newEndType = endType;
		this.CRBit = CRBit;
		this.openEndsDoors();
		this.automaticMovementManager.ClearSteps();
		float result = 0f;
		if (this.CrainHeight <= 0f && this.CrainHeight2 <= -75f)
		{
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 90f, -89f, -130f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 90f, 39.2f, -130f, 0f, 0.75f, 0.75f, 0.75f, 0.75f, 0.5f, 0.75f, 9, Ease.Linear, null));
		}
		this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -39f, 0f, 1.75f, 1.75f, 0.75f, 0.75f, 0.5f, 1.75f, 9, Ease.Linear, null));
		if (ChangeRoverBit.actualUseEnd != global::CrainEnd.none)
		{
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 240.5f, 3.2f, -34f, 0f, 1f, 1f, 1.5f, 1.5f, 1f, 1.5f, 9, Ease.Linear, null));
			if (ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 229.5f, 15.2f, -62f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
			}
			else if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 241f, 21.2f, -74f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
			}
			else
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 221.5f, 5.2f, -44f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
			}
			// result is the time of all steps queued so far. closeEndsFrame is invoked after that
			// delay, so the frame starts closing as the arm leaves the slot.
			if (this.newEndType == global::CrainEnd.none)
			{
				result = this.automaticMovementManager.CalculateAllTime();
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -39f, 0f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, global::CrainEnd.none, 9, Ease.Linear, null));
			}
			else
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 229.5f, 22.2f, -62f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, global::CrainEnd.none, 9, Ease.Linear, null));
				if (this.newEndType == global::CrainEnd.graber)
				{
					this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 229.5f, 15.2f, -62f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
				}
				else if (this.newEndType == global::CrainEnd.hamer)
				{
					this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 241f, 21.2f, -74f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
				}
				else
				{
					this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 221.5f, 5.2f, -44f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
				}
				result = this.automaticMovementManager.CalculateAllTime();
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 240.5f, 3.2f, -34f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, this.newEndType, 9, Ease.Linear, null));
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -35f, 0f, 1.5f, 1.5f, 0.5f, 1.5f, 1.5f, 1.5f, 9, Ease.Linear, null));
			}
		}
		else
		{
			if (this.newEndType == global::CrainEnd.graber)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 229.5f, 15.2f, -62f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
			}
			else if (this.newEndType == global::CrainEnd.hamer)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 241f, 21.2f, -74f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
			}
			else
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 221.5f, 5.2f, -44f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
			}
			result = this.automaticMovementManager.CalculateAllTime();
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 240.5f, 3.2f, -34f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, this.newEndType, 9, Ease.Linear, null));
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -35f, 0f, 1.5f, 1.5f, 0.5f, 1.5f, 1.5f, 1.5f, 9, Ease.Linear, null));
		}
		base.Invoke("closeEndsFrame", result);
		this.automaticMovementManager.AnimStepStart();
		return this.automaticMovementManager.CalculateAllTime();
	}

	/// <summary>
	/// Queues the transport pose and returns its total time. A mounted end is first stowed in its
	/// slot with the frame closing after the drop. Without an end, an arm already folded low gets a
	/// single fold step and returns early. Otherwise the arm is raised at rotation 90, the second
	/// joint is folded and then the first joint is lowered.
	/// </summary>
	public float SetCrainEndInTransportPos(ChangeRoverBit CRBit)
	{
		this.CRBit = CRBit;
		this.automaticMovementManager.ClearSteps();
		float result = 0f;
		if (ChangeRoverBit.actualUseEnd != global::CrainEnd.none)
		{
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -39f, 0f, 1.75f, 1.75f, 0.75f, 0.75f, 0.5f, 1.75f, 9, Ease.Linear, null));
			this.openEndsDoors();
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 240.5f, 3.2f, -34f, 0f, 1f, 1f, 1.5f, 1.5f, 1f, 1.5f, 9, Ease.Linear, null));
			if (ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 229.5f, 15.2f, -62f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
			}
			else if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 241f, 21.2f, -74f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
			}
			else
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 221.5f, 5.2f, -44f, 0f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9, Ease.Linear, null));
			}
			result = this.automaticMovementManager.CalculateAllTime();
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -39f, 0f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, global::CrainEnd.none, 9, Ease.Linear, null));
			base.Invoke("closeEndsFrame", result);
		}
		else
		{
			if (this.CrainHeight <= 0f && this.CrainHeight2 <= -75f)
			{
				this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 90f, -89f, -130f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
				this.automaticMovementManager.AnimStepStart();
				return this.automaticMovementManager.CalculateAllTime();
			}
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 90f, 39.2f, -39f, 0f, 1.75f, 1.75f, 0.75f, 0.75f, 0.5f, 1.75f, 9, Ease.Linear, null));
		}
		this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 90f, 39.2f, -130f, 0f, 1.75f, 1.75f, 0.75f, 0.75f, 0.5f, 1.75f, 9, Ease.Linear, null));
		this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 90f, -89f, -130f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
		this.automaticMovementManager.AnimStepStart();
		return this.automaticMovementManager.CalculateAllTime();
	}

	/// <summary>
	/// Single slow step to the common pose at rotation 181.5, with no return value.
	/// </summary>
	public void SetCrainLoadPos()
	{
		this.automaticMovementManager.ClearSteps();
		this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(0f, 181.5f, 39.2f, -39f, 0f, 3.5f, 3.5f, 1.5f, 1.5f, 1f, 3.5f, 9, Ease.Linear, null));
		this.automaticMovementManager.AnimStepStart();
	}

	/// <summary>
	/// Auto-grab. It raycasts 25 units down from automaticGrabPontFromRaycast, computes an arm pose
	/// that reaches the hit, and queues reach-and-open, close, and lift steps. If a tipper trailer
	/// is attached, it also queues swing-to-trailer, lower-and-open and rise steps and schedules
	/// the release. The rock is attached by SetCrainGrabRockAfter after attachDelay; the return
	/// value is the total time of the queue, or of an empty queue when the hit is not a rock.
	/// </summary>
	public float SetCrainGrabRock()
	{
		float attachDelay = 0f;
		float releaseDelay = 0f;
		this.automaticMovementManager.ClearSteps();
		RaycastHit raycastHit;
		Physics.Raycast(this.automaticGrabPontFromRaycast.transform.position, -this.automaticGrabPontFromRaycast.transform.up, out raycastHit, 25f, 37750784, QueryTriggerInteraction.Ignore);
		RockStats rockStats = raycastHit.collider.gameObject.GetComponent<RockStats>();
		if (!rockStats)
		{
			rockStats = raycastHit.collider.gameObject.GetComponentInParent<RockStats>();
		}
		if (rockStats)
		{
			GameControllerSecond.helmetGUI.HelmetTPP.AutograbMessageGUITPP.IsGrabbing = true;
			// hitHeight is the hit height relative to the crane and hitDistance its distance; the arm
			// extension is the distance beyond 4.5. Example: a hit 7 away and 1 below gives
			// extension 2.5, height -20.8 + 15.5 * -2 - 7 * -2 = -37.8, and second joint 19.5.
			float hitHeight = raycastHit.point.y - base.transform.position.y;
			float hitDistance = Vector3.Distance(raycastHit.point, base.transform.position);
			float armExtension = hitDistance - 4.5f;
			float armHeight = -20.8f + 15.5f * (hitHeight - 1f) - hitDistance * (hitHeight - 1f);
			float secondJoint = 19.5f;
			// A target nearer than 4.5 uses the retracted arm and bends the joints instead.
			// Example: distance 4 and height 0 give extension 0, first joint -29.5 - 10 + 18 =
			// -21.5 and second joint 16.5 - 28 = -11.5.
			if (armExtension < 0f)
			{
				armExtension = 0f;
				armHeight = -29.5f + 10f * (hitHeight - 1f) - (hitDistance - 4.5f) * 36f;
				secondJoint = 16.5f + (hitDistance - 4.5f) * 56f;
			}
			armExtension = Mathf.Clamp(armExtension, 0f, 6f);
			armHeight = Mathf.Clamp(armHeight, -89f, 40f);
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(armExtension, this.CrainRotation, armHeight, secondJoint, 55.05f, 2f, 2f, 2f, 2f, 2f, 2f, 8, Ease.Linear, null));
			// attachDelay is the delay until the jaws reach the rock and SetCrainGrabRockAfter attaches
			// it. releaseDelay runs on to the release time.
			attachDelay += 2f;
			releaseDelay += 2f;
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(armExtension, this.CrainRotation, armHeight, secondJoint, 10f, 1f, 1f, 1f, 1f, 1f, 1f, -1, Ease.Linear, null));
			releaseDelay += 1f;
			this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(armExtension, this.CrainRotation, 25.7f, -24f, 10f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 9, Ease.Linear, null));
			releaseDelay += 1.5f;
			Trailer trailer;
			if (this._roverEnabler.tyl.TryGetComponent<Trailer>(out trailer))
			{
				if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
				{
					GameControllerSecond.helmetGUI.HelmetTPP.AutograbMessageGUITPP.NotUsingTipper = false;
					// The swing time scales with how far the crane must turn, and the target angle
					// points at the trailer; see FindRouteForCraine.
					float tipperRotation = this.FindRouteForCraine(out var timeUpKipper);
					this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(2f, tipperRotation, 25.7f, -24f, 10f, timeUpKipper, timeUpKipper, timeUpKipper, timeUpKipper, timeUpKipper, timeUpKipper, 9, Ease.Linear, null));
					releaseDelay += timeUpKipper;
					// The lowering depth follows the bucket material's _Progress value, so a
					// fuller bucket stops the first joint higher: a progress of 0.5 gives 10.
					float bucketDepth = trailer._roverBucket.Bucket.material.GetFloat("_Progress") * 20f;
					this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(2f, tipperRotation, bucketDepth, -24f, 50f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
					// Adding 0.9 instead of the step's 1 s lets the release fire just before the
					// lowering step finishes. With a 5 s swing, the release comes 2 + 1 + 1.5 + 5
					// + 0.9 = 10.4 s after the request.
					releaseDelay += 0.9f;
					this.automaticMovementManager.NextAnimStep.Add(new NextAnimStepsRoverCrane(2f, tipperRotation, 25.7f, -24f, 10f, 1f, 1f, 1f, 1f, 1f, 1f, 9, Ease.Linear, null));
					base.Invoke("SetCrainGrabRockRelease", releaseDelay);
				}
				else
				{
					GameControllerSecond.helmetGUI.HelmetTPP.AutograbMessageGUITPP.NotUsingTipper = true;
					// Without a tipper the rock stays held after the lift, and the jaw colour is
					// set to transparent green.
					this.automaticGrabIndicator.material.SetColor("_JawColor", new Color(0f, 1f, 0f, 0f));
				}
			}
			else
			{
				GameControllerSecond.helmetGUI.HelmetTPP.AutograbMessageGUITPP.NotUsingTipper = true;
				this.automaticGrabIndicator.material.SetColor("_JawColor", new Color(0f, 1f, 0f, 0f));
			}
			this.automaticMovementManager.AnimStepStart();
			this.tempObjToParent = rockStats.gameObject;
			this.tempObjToParentLastPosition = this.tempObjToParent.transform.position;
			this.tempRoverToParentLastPosition = this.vehicleCont.transform.position;
			base.Invoke("SetCrainGrabRockAfter", attachDelay);
		}
		return this.automaticMovementManager.CalculateAllTime();
	}

	/// <summary>
	/// Returns the crane rotation that faces the trailer, and through timeUpKipper the swing time.
	/// The time is 5 s × (angular distance from 0) / 180, clamped to 1..5; for example, rotation
	/// 270 gives 2.5 s.
	/// </summary>
	private float FindRouteForCraine(out float timeUpKipper)
	{
		timeUpKipper = 5f;
		if (this.CrainRotation > 180f)
		{
			timeUpKipper = (360f - this.CrainRotation) / 180f * timeUpKipper;
		}
		else
		{
			timeUpKipper = this.CrainRotation / 180f * timeUpKipper;
		}
		timeUpKipper = Mathf.Clamp(timeUpKipper, 1f, 5f);
		float trailerAngle;
		// The relative yaw of trailer against rover is unwrapped across 0/360. Example: rover 350
		// and trailer 10 give -(350 - 10 - 360) = 20; rover 10 and trailer 350 give -20, which
		// becomes 340 below.
		if (this.vehicleCont.transform.localEulerAngles.y > 270f && this._roverEnabler.tyl.transform.localEulerAngles.y < 90f)
		{
			trailerAngle = -(this.vehicleCont.transform.localEulerAngles.y - this._roverEnabler.tyl.transform.localEulerAngles.y - 360f);
		}
		else if (this.vehicleCont.transform.localEulerAngles.y < 90f && this._roverEnabler.tyl.transform.localEulerAngles.y > 270f)
		{
			trailerAngle = -(this.vehicleCont.transform.localEulerAngles.y - this._roverEnabler.tyl.transform.localEulerAngles.y + 360f);
		}
		else
		{
			trailerAngle = -(this.vehicleCont.transform.localEulerAngles.y - this._roverEnabler.tyl.transform.localEulerAngles.y);
		}
		if (trailerAngle < 0f)
		{
			trailerAngle = 360f + trailerAngle;
		}
		// The angle is pulled 20% toward straight back (0/360): 20 becomes 16 and 340 becomes 344.
		if (trailerAngle < 180f)
		{
			trailerAngle *= 0.8f;
		}
		else
		{
			trailerAngle += (360f - trailerAngle) * 0.2f;
		}
		trailerAngle = Mathf.Clamp(trailerAngle, 0f, 360f);
		return trailerAngle;
	}

	/// <summary>
	/// Runs after the reach step. It attaches only if the rock and the rover have each moved less
	/// than 0.1 and the rock's mass is within the limit. If the rock's nearest collider point is
	/// more than 0.45 from Point0, the rock is shifted so that point lands on Point0 before
	/// setParent. If either has moved, the jaw colour turns red; a too-heavy rock leaves everything
	/// unchanged.
	/// </summary>
	public void SetCrainGrabRockAfter()
	{
		if (this.tempObjToParent && Vector3.Distance(this.tempObjToParentLastPosition, this.tempObjToParent.transform.position) < 0.1f && Vector3.Distance(this.tempRoverToParentLastPosition, this.vehicleCont.transform.position) < 0.1f)
		{
			if (this.tempObjToParent.GetComponent<Rigidbody>().mass <= Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB)
			{
				Collider collider = this.tempObjToParent.GetComponent<Collider>();
				if (!collider)
				{
					collider = this.tempObjToParent.GetComponentInChildren<Collider>(true);
				}
				Vector3 position = collider.ClosestPoint(this.Point0.transform.position);
				if (Vector3.Distance(position, this.Point0.transform.position) > 0.45f)
				{
					this.tempObjToParent.transform.position -= position - this.Point0.transform.position;
				}
				this.objToParnt = this.tempObjToParent;
				this.indicatorLastPosition = this.automaticGrabIndicator.transform.position;
				this.setParent();
				return;
			}
		}
		else
		{
			this.automaticGrabIndicator.material.SetColor("_JawColor", Color.red);
		}
	}

	/// <summary>
	/// Invoked by name from SetCrainGrabRock at the computed release time.
	/// </summary>
	public void SetCrainGrabRockRelease()
	{
		this.ForceReleaseObject();
	}

	/// <summary>
	/// Creates the automatic movement manager in code, replacing any serialized value. It resets
	/// the indicator colours, records the seat and foot rest pose and looks up the audio sources.
	/// It sets the shared mounted end to graber, sorts ray boxes into the direction lists and
	/// records grabber ray box start positions, which forceSetCrain needs as index-aligned lists.
	/// It then mutes both sources after storing their volumes.
	/// </summary>
	private void Awake()
	{
		this.automaticMovementManager = new AutomaticMovementManagerRoverCrane(this);
		this.automaticGrabIndicator.material.SetColor("_JawColor", Color.red);
		this.automaticGrabIndicator.material.SetColor("_CrossColor", Color.red);
		this.automaticDrillIndicator.material.SetColor("_JawColor", Color.red);
		this.automaticDrillIndicator.material.SetColor("_CrossColor", Color.red);
		this.normalChairRot = this.chairRotBase.localRotation.eulerAngles;
		this.leftFootPos = this.leftFoot.localPosition;
		this.leftFootRot = this.leftFoot.localRotation.eulerAngles;
		this.RightFootPos = this.RightFoot.localPosition;
		this.RightFootRot = this.RightFoot.localRotation.eulerAngles;
		this.m_AudioSource = base.GetComponent<AudioSource>();
		this.grabberAudioSource = this.CrainEnd.GetComponent<AudioSource>();
		this.canAutmoaticGrab = false;
		this.automaticMovementManager.AutomaticMovement = false;
		this.objToParnt = null;
		ChangeRoverBit.actualUseEnd = global::CrainEnd.graber;
		this.setRayBoxesCrainEnd(global::CrainEnd.graber);
		foreach (RayBox rayBox in base.GetComponentsInChildren<RayBox>(true))
		{
			if (rayBox.addToCraneList)
			{
				switch (rayBox.moveType)
				{
				case RayBox.MoveType.Left:
					this.leftRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.Right:
					this.rightRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.Up:
					this.upRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.Down:
					this.downRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.Forward:
					this.forwardRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.Backward:
					this.backwardRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.ArmUp:
					this.armUpRayBoxes.Add(rayBox);
					break;
				case RayBox.MoveType.ArmDown:
					this.armDownRayBoxes.Add(rayBox);
					break;
				}
			}
		}
		// Counts down from the original last index, so colliders appended during the loop are
		// never expanded again. Every collider after the first on the same object is added.
		for (int j = this.collidersDriveMode.Count - 1; j >= 0; j--)
		{
			Collider[] components = this.collidersDriveMode[j].GetComponents<Collider>();
			if (components.Length > 1)
			{
				for (int k = 1; k < components.Length; k++)
				{
					this.collidersDriveMode.Add(components[k]);
				}
			}
		}
		for (int l = 0; l < this.grabberRayBoxes.downRayBoxes.Count; l++)
		{
			this.grabberRayBoxes.downRayBoxesStartPosition.Add(this.grabberRayBoxes.downRayBoxes[l].transform.localPosition);
		}
		for (int m = 0; m < this.grabberRayBoxes.upperRayBoxes.Count; m++)
		{
			this.grabberRayBoxes.upperRayBoxesStartPosition.Add(this.grabberRayBoxes.upperRayBoxes[m].transform.localPosition);
		}
		this.startAudioVolume = this.m_AudioSource.volume;
		this.m_AudioSource.volume = 0f;
		this.startAudioVolumeArm = this.m_AudioSourceArm.volume;
		this.m_AudioSourceArm.volume = 0f;
	}

	/// <summary>
	/// Subscribes DisableAfterLoad and the autograb unlock. It stores the crane's local position,
	/// records the raised seat position, excludes the wheel colliders from the jaw colliders and
	/// applies the initial pose.
	/// </summary>
	private void Start()
	{
		DataManager.OnStartButtonClick += this.DisableAfterLoad;
		RoverEnabler.OnRoverEnter += this.DisableAfterLoad;
		this.automaticPickingCrainFeature = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<AutomaticPickingCrainFeature>();
		// An already learned feature unlocks auto-grab at once; otherwise the handler waits for
		// the feature's unlock event.
		if (this.automaticPickingCrainFeature.WasLearned)
		{
			this.OnAutograbFeatureUnlocked();
		}
		else
		{
			this.automaticPickingCrainFeature.OnFeatureUnlocked += this.OnAutograbFeatureUnlocked;
		}
		this.localpos = base.transform.localPosition;
		this.m_Transform = base.transform;
		this.normalChairPos = this.chairBase.localPosition + new Vector3(0f, 0.25f);
		for (int i = 0; i < this.Point0.ignoringCollidersList.Count; i++)
		{
			for (int j = 0; j < this.colliderInsideWheel.Count; j++)
			{
				Physics.IgnoreCollision(this.Point0.ignoringCollidersList[i], this.colliderInsideWheel[j], true);
			}
		}
		this.forceSetCrain();
	}

	/// <summary>
	/// Removes the same three subscriptions that Start added.
	/// </summary>
	private void OnDestroy()
	{
		DataManager.OnStartButtonClick -= this.DisableAfterLoad;
		RoverEnabler.OnRoverEnter -= this.DisableAfterLoad;
		this.automaticPickingCrainFeature.OnFeatureUnlocked -= this.OnAutograbFeatureUnlocked;
	}

	private void OnAutograbFeatureUnlocked()
	{
		this.automaticGrabWasUnlocked = true;
	}

	/// <summary>
	/// Makes physics ignore collisions between the given collider and each FivePointCheker child
	/// that has a collider, including inactive children.
	/// </summary>
	public void AddTriggerToIgnor(Collider colliderToAdd)
	{
		FivePointCheker[] pointCheckers = base.GetComponentsInChildren<FivePointCheker>(true);
		for (int i = 0; i < pointCheckers.Length; i++)
		{
			if (pointCheckers[i].GetComponent<Collider>())
			{
				Physics.IgnoreCollision(colliderToAdd, pointCheckers[i].GetComponent<Collider>());
			}
		}
	}

	/// <summary>
	/// Setting it enables drive colliders when false and idle colliders when true, shows the
	/// auto-grab indicator only in crane mode, and notifies OnCrainUseChange.
	/// </summary>
	public bool CanUse
	{
		get
		{
			return this.canUse;
		}
		set
		{
			this.canUse = value;
			this._roverEnabler.driveColliders.SetActive(!this.CanUse);
			this._roverEnabler.idleColliders.SetActive(this.CanUse);
			if (value)
			{
				this.automaticGrabIndicator.gameObject.SetActive(true);
			}
			else
			{
				this.automaticGrabIndicator.gameObject.SetActive(false);
			}
			if (this.OnCrainUseChange != null)
			{
				this.OnCrainUseChange(this.canUse);
			}
		}
	}

	/// <summary>
	/// Toggles crane mode. Switching is allowed when the rover is grounded, moving slower than 0.5,
	/// or already in crane mode. If none of these holds and isGrounded1 is set, it retries once
	/// after 0.2 s through WaitForGrounded. Entering crane mode swaps to crane input and panels,
	/// moves the seat and foot rests over 1.5 s, disables drive colliders, sets the camera and
	/// freezes the rover 0.3 s later. Leaving reverses each of these.
	/// </summary>
	public void changeUse()
	{
		if (this._roverEnabler.IsGrounded() || this._roverEnabler.vehicleController.Speed < 0.5f || this.CanUse)
		{
			if (this.lastSetCrainEnd != null)
			{
				this.setRayBoxesCrainEnd(this.lastSetCrainEnd.Value);
			}
			if (this.remoteController != null)
			{
				this.remoteController.ChangeMode();
			}
			this.CanUse = !this.CanUse;
			if (this.canUse)
			{
				PlayerInputHandler.copyAndEreaseDelegate();
				MovmentInfo.Instance.SetProperTip(InfoTyme.CRAIN);
				MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.buildingClips, 19, 2f);
				this.timeToWait = 1.6f;
				base.Invoke("addRigid", 0.1f);
				this.MainPanel.SetActive(false);
				this.MainPanelSmallTopScreens.SetActive(false);
				this.RightPanel.SetActive(true);
				this.chairBase.DOLocalMove(this.chairPosCrain.localPosition, 1.5f, false);
				this.chairRotBase.DOLocalRotate(this.chairRotCrain.localRotation.eulerAngles, 1.5f, RotateMode.Fast);
				this.leftFoot.DOLocalMove(this.leftFootCrain.localPosition, 1.5f, false);
				this.leftFoot.DOLocalRotate(this.leftFootCrain.localRotation.eulerAngles, 1.5f, RotateMode.Fast);
				this.RightFoot.DOLocalMove(this.RightFootCrain.localPosition, 1.5f, false);
				this.RightFoot.DOLocalRotate(this.RightFootCrain.localRotation.eulerAngles, 1.5f, RotateMode.Fast);
				GameControllerSecond.RewiredInput.setRoverCrainInput();
				using (List<Collider>.Enumerator enumerator = this.collidersDriveMode.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						enumerator.Current.enabled = false;
					}
				}
				ThirdPersonOrbitCamMod orbitCamera = GameControllerSecond.cameraTypeToggler.TPPCameraScript;
				if (this.remoteController != null)
				{
					orbitCamera.mode = ThirdPersonOrbitCamMod.Mode.OnClick;
				}
				else
				{
					orbitCamera.mode = ThirdPersonOrbitCamMod.Mode.Manual;
					orbitCamera.player = MonoSingleton<CrainManipulation>.Instance.cameraTPPPlayerTransform;
				}
				orbitCamera.canScroll = false;
				if (this.remoteController != null && this.remoteController.LockedCamera)
				{
					MouseLook.Instance.locked = true;
					MouseLook.Instance.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
				}
				else if (this.RPC.craneCameraEnabled)
				{
					this.RPC.addToogleCameraEvent();
					MouseLook.Instance.locked = true;
					GameController.LocalPlayer.transform.localRotation = Quaternion.identity;
					MouseLook.Instance.transform.localEulerAngles = new Vector3(-5f, -5f, 0f);
					if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
					{
						GameControllerSecond.cameraTypeToggler.canScroll = false;
						GameControllerSecond.cameraTypeToggler.SetFovLerp(Evlemex.OccupyMars.GameSettings.Values.Game.FOV - 20f);
						this.RPC.toogleCameraObject(true);
					}
				}
				// During automatic movement the switch to the grabber is deferred to the end of
				// that movement instead of interrupting it.
				if (!this.automaticMovementManager.AutomaticMovement)
				{
					if (ChangeRoverBit.actualUseEnd == global::CrainEnd.none || this.RPC.transprtModeActived)
					{
						RoverChangeBitController.Instance.setGrabberEnd();
					}
				}
				else
				{
					this.automaticMovementManager.ChangeToGrabberOnEndAutomaticMovement = true;
				}
				GameControllerSecond.helmetGUI.HelmetTPP.ContainerInventoryComponentsGUITPP.ConditionCraneMode = true;
				GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionCraneMode = true;
			}
			else
			{
				PlayerInputHandler.restoreDelegate();
				// Objects over the mass limit are dropped on leaving crane mode; lighter ones stay
				// held.
				if (this.objToParnt && this.objToParnt.GetComponent<Rigidbody>().mass > Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB)
				{
					this.ForceReleaseObject();
				}
				this.MainPanel.SetActive(true);
				this.MainPanelSmallTopScreens.SetActive(true);
				this.RightPanel.SetActive(false);
				foreach (GameObject gameObject in this.additionalColliderOnCrainUseList)
				{
					gameObject.SetActive(false);
				}
				MovmentInfo.Instance.SetProperTip(InfoTyme.ROVER);
				this.vehicleCont.Wake();
				this.trailer.Wake();
				this.timeToWait = 0.15f;
				base.Invoke("enableRoverRigidAfterTime", 0.1f);
				this.chairToNormalPos();
				GameControllerSecond.RewiredInput.setRoverInput();
				using (List<Collider>.Enumerator enumerator = this.collidersDriveMode.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						enumerator.Current.enabled = true;
					}
				}
				ThirdPersonOrbitCamMod orbitCamera = GameControllerSecond.cameraTypeToggler.TPPCameraScript;
				orbitCamera.mode = ThirdPersonOrbitCamMod.Mode.Normal;
				MouseLook.Instance.locked = false;
				if (this.remoteController == null)
				{
					orbitCamera.player = MonoSingleton<CrainManipulation>.Instance.transform;
				}
				orbitCamera.canScroll = true;
				if (this.RPC.craneCameraEnabled)
				{
					GameControllerSecond.cameraTypeToggler.canScroll = true;
					GameControllerSecond.cameraTypeToggler.ResetFovLerp();
					if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
					{
						this.RPC.toogleCameraObject(false);
					}
				}
				GameControllerSecond.helmetGUI.HelmetTPP.ContainerInventoryComponentsGUITPP.ConditionCraneMode = false;
				GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionCraneMode = false;
			}
		}
		else if (this._roverEnabler.isGrounded1)
		{
			base.StartCoroutine(this.WaitForGrounded());
		}
	}

	/// <summary>
	/// Clearing isGrounded1 for the 0.2 s wait stops further presses from queuing extra retries;
	/// the flag is restored before changeUse is called again.
	/// </summary>
	private IEnumerator WaitForGrounded()
	{
		this._roverEnabler.isGrounded1 = false;
		yield return new WaitForSeconds(0.2f);
		this._roverEnabler.isGrounded1 = true;
		this.changeUse();
		yield break;
	}

	/// <summary>
	/// Invoked 0.1 s after entering crane mode. It puts the rover and trailer to sleep, enables the
	/// extra colliders and makes both rigidbodies kinematic 0.2 s later.
	/// </summary>
	public void addRigid()
	{
		vehicleCont.Sleep();
		this.trailer.Sleep();
		foreach (GameObject gameObject in this.additionalColliderOnCrainUseList)
		{
			gameObject.SetActive(true);
		}
		base.Invoke("disableRoverRigidAfterTime", 0.2f);
	}

	/// <summary>
	/// Makes the rover and trailer kinematic; the manager's helpers are cleared only when no
	/// automatic movement is running.
	/// </summary>
	public void disableRoverRigidAfterTime()
	{
		this.vehicleCont.GetComponent<Rigidbody>().isKinematic = true;
		this.trailer.GetComponent<Rigidbody>().isKinematic = true;
		if (!this.automaticMovementManager.AutomaticMovement)
		{
			this.automaticMovementManager.ClearHelpers();
		}
	}

	public void enableRoverRigidAfterTime()
	{
		this.vehicleCont.GetComponent<Rigidbody>().isKinematic = false;
		this.trailer.GetComponent<Rigidbody>().isKinematic = false;
	}

	/// <summary>
	/// Attaches objToParnt if its mass is within the limit. Its colliders stop colliding with the
	/// jaw colliders, its layers are cached and replaced with the crane collider layer, and it is
	/// parented to Point0. Rocks are made kinematic, fully frozen and have their mesh colliders
	/// disabled, with their freeze and drag coroutines stopped. Any other object must carry a
	/// GrabbableObject and handles its own grab.
	/// </summary>
	public void setParent()
	{
		if (this.objToParnt != null)
		{
			Rigidbody heldBody = this.objToParnt.GetComponent<Rigidbody>();
			if (heldBody.mass <= Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB)
			{
				foreach (Collider jawCollider in this.Point0.ignoringCollidersList)
				{
					Collider rootCollider;
					if (this.objToParnt.TryGetComponent<Collider>(out rootCollider))
					{
						Physics.IgnoreCollision(rootCollider, jawCollider, true);
					}
					foreach (Collider childCollider in this.objToParnt.GetComponentsInChildren<Collider>(true))
					{
						Physics.IgnoreCollision(childCollider, jawCollider, true);
					}
				}
				this.objToParntCachedLayers.Clear();
				this.objToParnt.transform.CacheLayers(ref this.objToParntCachedLayers);
				this.objToParnt.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.CRAIN_COLLIDERS;
				foreach (Transform transform in this.objToParnt.GetComponentsInChildren<Transform>(true))
				{
					transform.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.CRAIN_COLLIDERS;
				}
				this.objToParnt.transform.parent = this.Point0.transform;
				if (this.objToParnt.GetComponent<RockStats>())
				{
					DragableObject dragableObject;
					if (this.objToParnt.TryGetComponent<DragableObject>(out dragableObject))
					{
						dragableObject.endRigidCor();
					}
					this.objToParnt.GetComponent<RockStats>().stopCorFreezeCoroutine();
					heldBody.isKinematic = true;
					heldBody.constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ);
					if (heldBody.mass > Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB)
					{
						MonoSingleton<CrainManipulation>.Instance.tooManyWieght = true;
					}
					MeshCollider rootMeshCollider;
					if (this.objToParnt.TryGetComponent<MeshCollider>(out rootMeshCollider))
					{
						rootMeshCollider.enabled = false;
					}
					foreach (MeshCollider meshCollider in this.objToParnt.GetComponentsInChildren<MeshCollider>(true))
					{
						meshCollider.enabled = false;
					}
					return;
				}
				this.objToParnt.GetComponent<GrabbableObject>().GrabObject();
			}
		}
	}

	/// <summary>
	/// The setter uses objToParnt without a null check, so a held object must already be set before
	/// a value of 5 or more is assigned. At that value it parents the object and freezes it with
	/// physics left non-kinematic.
	/// </summary>
	public int GrabController
	{
		get
		{
			return this.grabController;
		}
		set
		{
			this.grabController = value;
			if (this.grabController >= 5)
			{
				foreach (Collider jawCollider in this.Point0.ignoringCollidersList)
				{
					Collider rootCollider;
					if (this.objToParnt.TryGetComponent<Collider>(out rootCollider))
					{
						Physics.IgnoreCollision(rootCollider, jawCollider, true);
					}
					foreach (Collider childCollider in this.objToParnt.GetComponentsInChildren<Collider>(true))
					{
						Physics.IgnoreCollision(childCollider, jawCollider, true);
					}
				}
				this.objToParnt.transform.parent = this.Point0.transform;
				this.objToParnt.GetComponent<Rigidbody>().isKinematic = false;
				this.objToParnt.GetComponent<Rigidbody>().constraints = (RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ);
			}
		}
	}

	/// <summary>
	/// Plain accessors; Enable only gates the mode toggle in Update.
	/// </summary>
	public bool Enable
	{
		get
		{
			return this.enable;
		}
		set
		{
			this.enable = value;
		}
	}

	public AudioSource AudioSourceArm
	{
		get
		{
			return this.m_AudioSourceArm;
		}
		set
		{
			this.m_AudioSourceArm = value;
		}
	}

	public AudioSource GrabberAudioSource
	{
		get
		{
			return this.grabberAudioSource;
		}
		set
		{
			this.grabberAudioSource = value;
		}
	}

	public AudioSource AudioSource
	{
		get
		{
			return this.m_AudioSource;
		}
		set
		{
			this.m_AudioSource = value;
		}
	}

	/// <summary>
	/// Tweens the seat and foot rests back to the poses recorded in Awake and Start over 1.5 s and
	/// plays the seat sound.
	/// </summary>
	public void chairToNormalPos()
	{
		this.chairBase.DOLocalMove(this.normalChairPos, 1.5f, false);
		this.chairRotBase.DOLocalRotate(this.normalChairRot, 1.5f, RotateMode.Fast);
		this.leftFoot.DOLocalMove(this.leftFootPos, 1.5f, false);
		this.leftFoot.DOLocalRotate(this.leftFootRot, 1.5f, RotateMode.Fast);
		this.RightFoot.DOLocalMove(this.RightFootPos, 1.5f, false);
		this.RightFoot.DOLocalRotate(this.RightFootRot, 1.5f, RotateMode.Fast);
		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.vehicleClips, 12, 1.5f);
	}

	/// <summary>
	/// Used when the player leaves the rover in crane mode. It drops heavy objects, leaves crane
	/// mode and, if the entry cooldown has not expired, cancels the pending freeze. It restores the
	/// seat to its unraised position, re-enables drive colliders and unfreezes the rover at once
	/// rather than after a delay.
	/// </summary>
	public void onRoverExit()
	{
		if (this.CanUse)
		{
			if (this.objToParnt && this.objToParnt.GetComponent<Rigidbody>().mass > Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB)
			{
				this.ForceReleaseObject();
			}
			this.CanUse = !this.CanUse;
			if (Time.time <= this.waitForUse + this.timeToWait)
			{
				base.CancelInvoke("addRigid");
				base.CancelInvoke("disableRoverRigidAfterTime");
			}
			foreach (GameObject gameObject in this.additionalColliderOnCrainUseList)
			{
				gameObject.SetActive(false);
			}
			this.normalChairPos -= new Vector3(0f, 0.25f);
			this.chairToNormalPos();
			this.normalChairPos += new Vector3(0f, 0.25f);
			foreach (Collider collider in this.collidersDriveMode)
			{
				collider.enabled = true;
			}
			this.enableRoverRigidAfterTime();
			GameControllerSecond.cameraTypeToggler.TPPCameraScript.canScroll = true;
		}
	}

	/// <summary>
	/// Runs 51 passes from alpha 1 down to 0 with a 0.01 s wait each. Because each wait lasts at
	/// least a frame, the fade spans about 51 frames.
	/// </summary>
	private IEnumerator indicatorGoToAplhaEnumerator(Projector indicator)
	{
		int i = 0;
		while (i <= 50)
		{
			yield return new WaitForSeconds(0.01f);
			indicator.material.SetColor("_JawColor", new Color(0f, 1f, 0f, (50 - i) / 50f));
			i = i + 1;
		}
		this.indicatorAlphaCoroutine = null;
		yield break;
	}

	/// <summary>
	/// Runs every frame before input. In crane mode it keeps the projector pointing straight down,
	/// shows the grabber or drill indicator for the mounted end and decides canAutmoaticGrab. While
	/// something is held, only the green jaw fade can start. Otherwise the downward ray must hit a
	/// RockStats with a rigidbody within the mass limit that is not a non-special big rock. The
	/// drill end always ends with the flag false.
	/// </summary>
	public void grabIndicatorUpdate()
	{
		if (this.enable && this.CanUse)
		{
			this.automaticGrabIndicator.transform.eulerAngles = new Vector3(90f, this.automaticGrabIndicator.transform.eulerAngles.y, 0f);
			if (this.automaticMovementManager.AutomaticMovement)
			{
				this.automaticGrabIndicator.gameObject.SetActive(false);
				this.automaticDrillIndicator.gameObject.SetActive(false);
				this.canAutmoaticGrab = false;
				return;
			}
			if (ChangeRoverBit.actualUseEnd == global::CrainEnd.graber || ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
			{
				RaycastHit raycastHit;
				Projector projector = null;
				if (ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
				{
					projector = this.automaticGrabIndicator;
					projector.material.SetFloat("_JawGrab", 1f - this.GrabberOpenValue / 58f);
				}
				else if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
				{
					projector = this.automaticDrillIndicator;
					projector.material.SetFloat("_JawGrab", 1f);
				}
				projector.gameObject.SetActive(true);
				if (this.objToParnt != null)
				{
					this.canAutmoaticGrab = false;
					if (Vector3.Distance(this.indicatorLastPosition, projector.transform.position) > 0.15f && this.indicatorAlphaCoroutine == null && projector.material.GetColor("_JawColor").a != 0f)
					{
						this.indicatorAlphaCoroutine = base.StartCoroutine(this.indicatorGoToAplhaEnumerator(projector));
					}
				}
				else if (Physics.Raycast(this.automaticGrabPontFromRaycast.transform.position, -this.automaticGrabPontFromRaycast.transform.up, out raycastHit, 25f, 37750784, QueryTriggerInteraction.Ignore))
				{
					RockStats rockStats = raycastHit.collider.GetComponent<RockStats>();
					if (!rockStats)
					{
						rockStats = raycastHit.collider.GetComponentInParent<RockStats>();
					}
					if (rockStats)
					{
						Rigidbody rockBody = rockStats.GetComponent<Rigidbody>();
						if (rockBody == null)
						{
							projector.material.SetColor("_CrossColor", Color.red);
							this.canAutmoaticGrab = false;
							return;
						}
						if (rockBody.mass > Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB)
						{
							projector.material.SetColor("_CrossColor", Color.red);
							this.canAutmoaticGrab = false;
						}
						else
						{
							float hitHeight = raycastHit.point.y - base.transform.position.y;
							float hitDistance = Vector3.Distance(raycastHit.point, base.transform.position);
							RockDestroyerBigRock bigRock = rockBody.GetComponent<RockDestroyerBigRock>();
							// Inside a zone (rotation 162–204, distance 6.36–9.4, height at or
							// below 0.18 + (distance − 6.36) × 0.05) neither colour nor flag is
							// updated this frame. Example: rotation 180, distance 8, height 0.2
							// stays below the 0.262 limit, so both keep last frame's values.
							if (bigRock == null || bigRock.special)
							{
								if (this.CrainRotation > 204f || this.CrainRotation < 162f || hitDistance > 9.4f || hitDistance < 6.36f || hitHeight > 0.18f + (hitDistance - 6.36f) * 0.05f)
								{
									projector.material.SetColor("_CrossColor", Color.green);
									this.canAutmoaticGrab = true;
								}
							}
							else
							{
								projector.material.SetColor("_CrossColor", Color.red);
								this.canAutmoaticGrab = false;
							}
						}
					}
					else
					{
						projector.material.SetColor("_CrossColor", Color.red);
						this.canAutmoaticGrab = false;
					}
				}
				else
				{
					projector.material.SetColor("_CrossColor", Color.red);
					this.canAutmoaticGrab = false;
				}
				if (ChangeRoverBit.actualUseEnd != global::CrainEnd.graber)
				{
					this.canAutmoaticGrab = false;
					return;
				}
			}
			else
			{
				this.automaticGrabIndicator.gameObject.SetActive(false);
				this.automaticDrillIndicator.gameObject.SetActive(false);
				this.canAutmoaticGrab = false;
			}
		}
	}

	/// <summary>
	/// Called while the jaws open. A held object stays held while Point0 records it with a Key of 5
	/// or more and the opening is below 57; otherwise it is released. Release unparents it,
	/// restores physics, collisions, layers and mesh colliders, adds RockPhysics, clears the hold
	/// and resets the indicator and weight flag. The grabber sound keeps playing while the opening
	/// changes.
	/// </summary>
	private void grabberOpening()
	{
		if (this.objToParnt != null && this.Point0.transform.childCount > 0)
		{
			bool stillHeld = false;
			if (this.Point0.touchedObjects.ContainsKey(this.objToParnt))
			{
				KeyValuePair<int, int> keyValuePair = this.Point0.touchedObjects[this.objToParnt];
				stillHeld = keyValuePair.Key >= 5 && this.GrabberOpenValue < 57f;
			}
			if (!stillHeld)
			{
				if (this.RPC.transprtModeActived)
				{
					this.RPC.disableTransportModeEmis();
				}
				this.maxGrabberClose = 0f;
				this.objToParnt.transform.parent = null;
				if (this.Point0.touchedObjects.ContainsKey(this.objToParnt))
				{
					this.Point0.touchedObjects.Remove(this.objToParnt);
				}
				if (this.objToParnt.GetComponent<RockStats>())
				{
					DragableObject dragableObject;
					if (this.objToParnt.TryGetComponent<DragableObject>(out dragableObject))
					{
						dragableObject.endRigidCor();
						dragableObject.WaitForCheckingOfMovement();
					}
					this.objToParnt.GetComponent<RockStats>().startFreezeCoroutine();
					this.objToParnt.GetComponent<Rigidbody>().isKinematic = false;
					this.objToParnt.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
				}
				else
				{
					this.objToParnt.GetComponent<GrabbableObject>().ReleaseObject();
				}
				foreach (Collider jawCollider in this.Point0.ignoringCollidersList)
				{
					Collider rootCollider;
					if (this.objToParnt.TryGetComponent<Collider>(out rootCollider))
					{
						Physics.IgnoreCollision(rootCollider, jawCollider, false);
					}
					foreach (Collider childCollider in this.objToParnt.GetComponentsInChildren<Collider>(true))
					{
						Physics.IgnoreCollision(childCollider, jawCollider, false);
					}
				}
				this.objToParnt.transform.LoadCacheLayers(this.objToParntCachedLayers);
				MeshCollider rootMeshCollider;
				if (this.objToParnt.TryGetComponent<MeshCollider>(out rootMeshCollider))
				{
					rootMeshCollider.enabled = true;
				}
				foreach (MeshCollider meshCollider in this.objToParnt.GetComponentsInChildren<MeshCollider>(true))
				{
					meshCollider.enabled = true;
				}
				this.objToParnt.AddComponent<RockPhysics>();
				this.objToParnt = null;
				if (this.indicatorAlphaCoroutine != null)
				{
					base.StopCoroutine(this.indicatorAlphaCoroutine);
					this.indicatorAlphaCoroutine = null;
				}
				this.automaticGrabIndicator.material.SetColor("_JawColor", Color.red);
				this.tooManyWieght = false;
			}
		}
		if (this.diableAudioGrabberCor != null)
		{
			base.StopCoroutine(this.diableAudioGrabberCor);
			this.diableAudioGrabberCor = null;
		}
		if (!this.grabberAudioSource.isPlaying && ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
		{
			this.grabberAudioSource.Play();
		}
	}

	/// <summary>
	/// Called while the jaws close. It scans a snapshot of Point0's touched objects and removes
	/// destroyed ones. It grabs the first one with a Key of 5 or more whose Value is at least 27
	/// and more than 10 above the current opening, if nothing is held. Example: Value 40 at opening
	/// 29.5 grabs and sets maxGrabberClose to 18.5.
	/// </summary>
	private void grabberClosing()
	{
		if (this.RPC.transprtModeActived)
		{
			this.RPC.disableTransportModeEmis();
		}
		this.grabberClosingKeys.Clear();
		this.grabberClosingKeys.AddRange(this.Point0.touchedObjects.Keys);
		for (int i = 0; i < this.grabberClosingKeys.Count; i++)
		{
			if (this.grabberClosingKeys[i] != null)
			{
				if (!this.Point0.touchedObjects.ContainsKey(this.grabberClosingKeys[i]))
				{
					continue;
				}
				KeyValuePair<int, int> keyValuePair = this.Point0.touchedObjects[this.grabberClosingKeys[i]];
				if (keyValuePair.Key >= 5 && this.objToParnt == null && keyValuePair.Value >= 27 && keyValuePair.Value > this.GrabberOpenValue + 10f)
				{
					Rigidbody touchedBody = this.grabberClosingKeys[i].GetComponent<Rigidbody>();
					if (touchedBody == null)
					{
						// An entry without a rigidbody ends the method here, before the grabber
						// audio handling below.
						return;
					}
					RockDestroyerBigRock bigRock = touchedBody.GetComponent<RockDestroyerBigRock>();
					if (touchedBody.mass > Evlemex.OccupyMars.Utils.Keys.Values.RoverValue.MAX_ROCK_MASS_TO_GRAB || (bigRock != null && !bigRock.special))
					{
						// A too-heavy rock or a non-special big rock ends the scan without
						// grabbing anything.
						break;
					}
					this.maxGrabberClose = this.GrabberOpenValue - 11f;
					this.objToParnt = this.grabberClosingKeys[i];
					this.indicatorLastPosition = this.automaticGrabIndicator.transform.position;
					this.automaticGrabIndicator.material.SetColor("_JawColor", Color.green);
					this.setParent();
					break;
				}
			}
			else
			{
				this.Point0.touchedObjects.Remove(this.grabberClosingKeys[i]);
			}
		}
		if (this.diableAudioGrabberCor != null)
		{
			base.StopCoroutine(this.diableAudioGrabberCor);
			this.diableAudioGrabberCor = null;
		}
		if (!this.grabberAudioSource.isPlaying && ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
		{
			this.grabberAudioSource.Play();
		}
	}

	/// <summary>
	/// Applies one rotation substep if the right or left check passes, wrapping into [0, 360): 359
	/// + 2 becomes 1 and 1 - 2 becomes 359. A value of 0 does nothing. Any movement cancels
	/// transport-mode emission, cancels the motor fade-out and marks the motor sound as used this
	/// frame.
	/// </summary>
	private void crainRotating(float value, ref bool audioPlayed)
	{
		if (value > 0f)
		{
			if (this.CheckMoveRight())
			{
				if (this.RPC.transprtModeActived)
				{
					this.RPC.disableTransportModeEmis();
				}
				this.CrainRotation += value;
				if (this.CrainRotation >= 360f)
				{
					this.CrainRotation -= 360f;
				}
				if (this.disableAudioCor != null)
				{
					base.StopCoroutine(this.disableAudioCor);
					this.disableAudioCor = null;
				}
				if (this.enableAudioCor == null)
				{
					this.enableAudioCor = base.StartCoroutine(this.enableAudioAfterTime());
				}
				audioPlayed = true;
			}
		}
		else if (value < 0f && this.CheckMoveLeft())
		{
			if (this.RPC.transprtModeActived)
			{
				this.RPC.disableTransportModeEmis();
			}
			this.CrainRotation -= -value;
			if (this.CrainRotation < 0f)
			{
				this.CrainRotation = 360f + this.CrainRotation;
			}
			if (this.disableAudioCor != null)
			{
				base.StopCoroutine(this.disableAudioCor);
				this.disableAudioCor = null;
			}
			if (this.enableAudioCor == null)
			{
				this.enableAudioCor = base.StartCoroutine(this.enableAudioAfterTime());
			}
			audioPlayed = true;
		}
	}

	/// <summary>
	/// Applies one extension substep clamped to 0..6. Audio is marked as used only when the clamped
	/// value actually changed, so pushing against a limit lets the arm sound fade out. Extending
	/// also restarts the arm clip each call.
	/// </summary>
	private void crainPistonsMoving(float value, ref bool audioPlayedArm)
	{
		if (value > 0f)
		{
			if (this.CheckMoveForward())
			{
				float previousOpenValue = this.CrainOpenValue;
				this.CrainOpenValue = Mathf.Clamp(this.CrainOpenValue + value, 0f, 6f);
				if (!Mathf.Approximately(this.CrainOpenValue, previousOpenValue))
				{
					if (this.RPC.transprtModeActived)
					{
						this.RPC.disableTransportModeEmis();
					}
					if (this.disableAudioArmCor != null)
					{
						base.StopCoroutine(this.disableAudioArmCor);
						this.disableAudioArmCor = null;
					}
					if (this.enableAudioArmCor == null)
					{
						this.enableAudioArmCor = base.StartCoroutine(this.enableAudioArmAfterTime());
					}
					MonoSingleton<SoundManager>.Instance.PlayClip(this.m_AudioSourceArm, MonoSingleton<SoundManager>.Instance.vehicleClips, 8, true);
					audioPlayedArm = true;
				}
			}
		}
		else if (value < 0f && this.CheckMoveBackward())
		{
			float previousOpenValue = this.CrainOpenValue;
			this.CrainOpenValue = Mathf.Clamp(this.CrainOpenValue + value, 0f, 6f);
			if (!Mathf.Approximately(this.CrainOpenValue, previousOpenValue))
			{
				if (this.RPC.transprtModeActived)
				{
					this.RPC.disableTransportModeEmis();
				}
				if (this.disableAudioArmCor != null)
				{
					base.StopCoroutine(this.disableAudioArmCor);
					this.disableAudioArmCor = null;
				}
				if (this.enableAudioArmCor == null)
				{
					this.enableAudioArmCor = base.StartCoroutine(this.enableAudioArmAfterTime());
				}
				audioPlayedArm = true;
			}
		}
	}

	/// <summary>
	/// First joint substep clamped to -89..40. Besides the general down or up check, any
	/// arm-specific ray box reporting a hit blocks the move.
	/// </summary>
	private void crainArmMoving(float value, ref bool audioPlayed)
	{
		if (value < 0f)
		{
			bool canMove = this.CheckMoveDown();
			if (canMove)
			{
				foreach (RayBox rayBox in this.armDownRayBoxes)
				{
					if (rayBox.raycast())
					{
						canMove = false;
						break;
					}
				}
			}
			if (canMove)
			{
				float previousHeight = this.CrainHeight;
				this.CrainHeight = Mathf.Clamp(this.CrainHeight + value, -89f, 40f);
				if (!Mathf.Approximately(this.CrainHeight, previousHeight))
				{
					if (this.RPC.transprtModeActived)
					{
						this.RPC.disableTransportModeEmis();
					}
					if (this.disableAudioCor != null)
					{
						base.StopCoroutine(this.disableAudioCor);
						this.disableAudioCor = null;
					}
					if (this.enableAudioCor == null)
					{
						this.enableAudioCor = base.StartCoroutine(this.enableAudioAfterTime());
					}
					audioPlayed = true;
					return;
				}
			}
		}
		else if (value > 0f)
		{
			bool canMove = this.CheckMoveUp();
			if (canMove)
			{
				foreach (RayBox rayBox in this.armUpRayBoxes)
				{
					if (rayBox.raycast())
					{
						canMove = false;
						break;
					}
				}
			}
			if (canMove)
			{
				float previousHeight = this.CrainHeight;
				this.CrainHeight = Mathf.Clamp(this.CrainHeight + value, -89f, 40f);
				if (!Mathf.Approximately(this.CrainHeight, previousHeight))
				{
					if (this.RPC.transprtModeActived)
					{
						this.RPC.disableTransportModeEmis();
					}
					if (this.disableAudioCor != null)
					{
						base.StopCoroutine(this.disableAudioCor);
						this.disableAudioCor = null;
					}
					if (this.enableAudioCor == null)
					{
						this.enableAudioCor = base.StartCoroutine(this.enableAudioAfterTime());
					}
					audioPlayed = true;
				}
			}
		}
	}

	/// <summary>
	/// Second joint substep clamped to -130..20, checked only against the general up or down lists.
	/// </summary>
	private void crainArm2Moving(float value, ref bool audioPlayed)
	{
		if (value < 0f)
		{
			if (this.CheckMoveDown())
			{
				float previousHeight = this.CrainHeight2;
				this.CrainHeight2 = Mathf.Clamp(this.CrainHeight2 + value, -130f, 20f);
				if (!Mathf.Approximately(this.CrainHeight2, previousHeight))
				{
					if (this.RPC.transprtModeActived)
					{
						this.RPC.disableTransportModeEmis();
					}
					if (this.disableAudioCor != null)
					{
						base.StopCoroutine(this.disableAudioCor);
						this.disableAudioCor = null;
					}
					if (this.enableAudioCor == null)
					{
						this.enableAudioCor = base.StartCoroutine(this.enableAudioAfterTime());
					}
					audioPlayed = true;
				}
			}
		}
		else if (value > 0f && this.CheckMoveUp())
		{
			float previousHeight = this.CrainHeight2;
			this.CrainHeight2 = Mathf.Clamp(this.CrainHeight2 + value, -130f, 20f);
			if (!Mathf.Approximately(this.CrainHeight2, previousHeight))
			{
				if (this.RPC.transprtModeActived)
				{
					this.RPC.disableTransportModeEmis();
				}
				if (this.disableAudioCor != null)
				{
					base.StopCoroutine(this.disableAudioCor);
					this.disableAudioCor = null;
				}
				if (this.enableAudioCor == null)
				{
					this.enableAudioCor = base.StartCoroutine(this.enableAudioAfterTime());
				}
				audioPlayed = true;
			}
		}
	}

	/// <summary>
	/// Drill tip roll substep, wrapped like the base rotation. It is checked only by the drill's
	/// tip-only ray boxes, and the drill handler receives the new and previous angles together with
	/// the current tip height.
	/// </summary>
	private void crainEndRotating(float value)
	{
		if (value > 0f)
		{
			if (this.drillHandler.getRayBoxes().CheckRightMoveOnlyTip())
			{
				if (this.RPC.transprtModeActived)
				{
					this.RPC.disableTransportModeEmis();
				}
				float previousRotation = this.EndRotation;
				this.EndRotation += value;
				if (this.EndRotation >= 360f)
				{
					this.EndRotation -= 360f;
				}
				this.drillHandler.SetDrillRotationIncrement(this.EndRotation, previousRotation, this.EndHeight);
				return;
			}
		}
		else if (value < 0f && this.drillHandler.getRayBoxes().CheckLeftMoveOnlyTip())
		{
			if (this.RPC.transprtModeActived)
			{
				this.RPC.disableTransportModeEmis();
			}
			float previousRotation = this.EndRotation;
			this.EndRotation -= -value;
			if (this.EndRotation < 0f)
			{
				this.EndRotation = 360f + this.EndRotation;
			}
			this.drillHandler.SetDrillRotationDecrement(this.EndRotation, previousRotation, this.EndHeight);
		}
	}

	/// <summary>
	/// Drill tip pitch substep clamped to -58..58. A negative value is checked as backward and a
	/// positive one as forward by the tip-only ray boxes.
	/// </summary>
	private void crainEndHeight(float value)
	{
		if (value < 0f)
		{
			if (this.drillHandler.getRayBoxes().CheckBackwardMoveOnlyTip())
			{
				float previousHeight = this.EndHeight;
				this.EndHeight = Mathf.Clamp(this.EndHeight + value, -58f, 58f);
				if (!Mathf.Approximately(this.EndHeight, previousHeight))
				{
					if (this.RPC.transprtModeActived)
					{
						this.RPC.disableTransportModeEmis();
					}
					this.drillHandler.SetDrillHeightDecrement(this.EndHeight, previousHeight, this.EndRotation);
					return;
				}
			}
		}
		else if (value > 0f && this.drillHandler.getRayBoxes().CheckForwardMoveOnlyTip())
		{
			float previousHeight = this.EndHeight;
			this.EndHeight = Mathf.Clamp(this.EndHeight + value, -58f, 58f);
			if (!Mathf.Approximately(this.EndHeight, previousHeight))
			{
				if (this.RPC.transprtModeActived)
				{
					this.RPC.disableTransportModeEmis();
				}
				this.drillHandler.SetDrillHeightIncrement(this.EndHeight, previousHeight, this.EndRotation);
			}
		}
	}

	/// <summary>
	/// Per-frame driver. It does nothing while paused or when the local player is missing or dead.
	/// It refreshes the indicator, handles the mode toggle and then, in crane mode with battery
	/// charge, handles camera, auto-grab, jaw input and joint input. Outside crane mode it fades
	/// every sound unless an automatic movement is running, and it always ends by applying the
	/// pose.
	/// </summary>
	private void Update()
	{
		if (Time.timeScale == 0f || !GameController.LocalPlayer || GameController.LocalPlayer.Health.Get() == 0f)
		{
			return;
		}
		this.grabIndicatorUpdate();
		// wasInCraneMode captures CanUse before the toggle below, so the frame that switches modes does not
		// also apply crane input.
		bool wasInCraneMode = this.CanUse;
		if (this.Enable)
		{
			InputVariableRover inputVarRover = GameControllerSecond.RewiredInput.inputVarRover;
			if (inputVarRover.changeToCrainDown || GameControllerSecond.RewiredInput.inputVarRoverCrain.changeToDriveDown)
			{
				// The cooldown stops the toggle from firing again until the seat and camera
				// transition has had time to finish; no toggle happens during an unload.
				if (Time.time > this.waitForUse + this.timeToWait && !this.RPC.isDuringUnload)
				{
					this.waitForUse = Time.time;
					this.changeUse();
				}
			}
		}
		if (this.CanUse && wasInCraneMode)
		{
			InputVariableRoverCrain inputVarRoverCrain = GameControllerSecond.RewiredInput.inputVarRoverCrain;
			if (inputVarRoverCrain.manualCameraDown)
			{
				ThirdPersonOrbitCamMod orbitCamera = GameControllerSecond.cameraTypeToggler.TPPCameraScript;
				if (orbitCamera.mode != ThirdPersonOrbitCamMod.Mode.OnClick)
				{
					this.cameraTPPPlayerTransformOnClick.position = this.cameraTPPPlayerTransform.position;
					if (this.remoteController == null)
					{
						orbitCamera.player = this.cameraTPPPlayerTransformOnClick;
					}
					orbitCamera.mode = ThirdPersonOrbitCamMod.Mode.OnClick;
				}
			}
			if (inputVarRoverCrain.manualCameraBackDown)
			{
				if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
				{
					if (this.remoteController == null)
					{
						ThirdPersonOrbitCamMod orbitCamera = GameControllerSecond.cameraTypeToggler.TPPCameraScript;
						orbitCamera.player = this.cameraTPPPlayerTransform;
						orbitCamera.mode = ThirdPersonOrbitCamMod.Mode.Manual;
					}
				}
				else if (this.remoteController != null)
				{
					if (this.remoteController.LockedCamera)
					{
						this.remoteController.LockedCamera = false;
						MouseLook.Instance.locked = false;
					}
					else
					{
						this.remoteController.LockedCamera = true;
						MouseLook.Instance.locked = true;
						MouseLook.Instance.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
					}
				}
			}
			if (inputVarRoverCrain.zoomCameraDown)
			{
				GameControllerSecond.cameraTypeToggler.TPPCameraScript.canScroll = true;
			}
			else if (inputVarRoverCrain.zoomCameraUp)
			{
				GameControllerSecond.cameraTypeToggler.TPPCameraScript.canScroll = false;
			}
			if (this._roverEnabler.batteryController.CurrentBatteryLevel > 0f)
			{
				if (!this.automaticMovementManager.AutomaticMovement && inputVarRoverCrain.automaticGrabDown && this.canAutmoaticGrab && this.automaticGrabWasUnlocked)
				{
					if (this.grabOnClickCor != null)
					{
						base.StopCoroutine(this.grabOnClickCor);
						this.grabOnClickCor = null;
					}
					// The returned total time drives both the progress bar and when the auto-grab
					// message is cleared.
					float time = this.SetCrainGrabRock();
					if (this.timeToDisableWarning != null)
					{
						StopCoroutine(this.timeToDisableWarning);
						this.timeToDisableWarning = null;
					}
					this.timeToDisableWarning = StartCoroutine(this.StopShowWarning(time));
					this.RPC.startProgressCoroutine(RoverPanelController.ProgressRoverNotification.ProgressType.AUTOMATIC_GRAB, time);
				}
				if (!inputVarRoverCrain.zoomCamera && !inputVarRoverCrain.manualCamera && !this.automaticMovementManager.AutomaticMovement)
				{
					bool audioPlayed = false;
					bool audioPlayedArm = false;
					if (Time.time > this.waitForUse + this.timeToWait)
					{
						// Keyboard axes are scaled by inputStepCount / 2 (×2). Mouse or stick axes
						// are scaled by 3 × sensitivity and the invert setting. Extension from the
						// stick is further scaled by a factor falling from 1 to 0.5 as sensitivity
						// goes from 0 to 20; for example, sensitivity 10 gives 3 × 10 × 0.75 =
						// 22.5.
						float keyboardHorizontal = inputVarRoverCrain.moveHorizontal * this.inputStepCount / 2f;
						float keyboardVertical = inputVarRoverCrain.moveVertical * this.inputStepCount / 2f;
						float noKeyboardHorizontal = inputVarRoverCrain.noKeyboardMoveHorizontal * 3f * Evlemex.OccupyMars.GameSettings.Values.Game.CRANE_SENSITIVITY * (Evlemex.OccupyMars.GameSettings.Values.Game.MOUSE_INVERT_HORIZONTAL ? -1f : 1f);
						float noKeyboardVertical = inputVarRoverCrain.noKeyboardMoveVertical * 3f * Evlemex.OccupyMars.GameSettings.Values.Game.CRANE_SENSITIVITY * (Evlemex.OccupyMars.GameSettings.Values.Game.MOUSE_INVERT ? -1f : 1f);
						float noKeyboardVerticalArm2 = inputVarRoverCrain.noKeyboardMoveVerticalArm2 * 3f * Evlemex.OccupyMars.GameSettings.Values.Game.CRANE_SENSITIVITY * (Evlemex.OccupyMars.GameSettings.Values.Game.MOUSE_INVERT ? -1f : 1f);
						float noKeyboardSize = inputVarRoverCrain.noKeyboardCrainSize * 3f * Evlemex.OccupyMars.GameSettings.Values.Game.CRANE_SENSITIVITY * Mathf.Lerp(1f, 0.5f, Evlemex.OccupyMars.GameSettings.Values.Game.CRANE_SENSITIVITY / 20f);
						float keyboardRotation = 0f;
						float noKeyboardRotation = 0f;
						float keyboardExtension = 0f;
						float keyboardArm = 0f;
						float noKeyboardExtension = 0f;
						float noKeyboardArm2 = 0f;
						float keyboardArm2 = 0f;
						float noKeyboardArm = 0f;
						float keyboardEndRotation = 0f;
						float noKeyboardEndRotation = 0f;
						float keyboardEndHeight = 0f;
						float noKeyboardEndHeight = 0f;
						// In transport mode any axis beyond 0.2 switches back to the grabber end
						// instead of moving the crane; stick axes count only in third-person view
						// or with the crane camera.
						if (this.RPC.transprtModeActived)
						{
							if (Mathf.Abs(keyboardHorizontal) > 0.2 || Mathf.Abs(keyboardVertical) > 0.2)
							{
								RoverChangeBitController.Instance.setGrabberEnd();
							}
							else if ((GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP || this.RPC.craneCameraEnabled) && (Mathf.Abs(noKeyboardHorizontal) > 0.2 || Mathf.Abs(noKeyboardVertical) > 0.2 || Mathf.Abs(noKeyboardVerticalArm2) > 0.2 || Mathf.Abs(noKeyboardSize) > 0.2))
							{
								RoverChangeBitController.Instance.setGrabberEnd();
							}
						}
						else
						{
							if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP || this.noKeyboardInputEnabled)
							{
								// A click toggles the click-driven open or close: it starts the
								// coroutine if none runs, or stops the one that is running.
								if (inputVarRoverCrain.grabberClick)
								{
									if (this.grabOnClickCor != null)
									{
										base.StopCoroutine(this.grabOnClickCor);
										this.grabOnClickCor = null;
									}
									else
									{
										this.grabOnClickCor = base.StartCoroutine(this.grabOnClikEnumerator());
									}
								}
							}
							if (this.grabOnClickCor == null && (inputVarRoverCrain.grabberOpen || inputVarRoverCrain.grabberClose))
							{
								if (inputVarRoverCrain.grabberOpen)
								{
									float previousGrabberOpenValue = this.GrabberOpenValue;
									// Held open or close moves the jaws at 60 per second. Closing
									// stops at maxGrabberClose, so a held object is not crushed
									// past 11 below its grab opening; a jaw already at its limit
									// silences the grabber.
									this.GrabberOpenValue = Mathf.Clamp(this.GrabberOpenValue + 60f * Time.deltaTime, 0f, 58f);
									if (!Mathf.Approximately(previousGrabberOpenValue, this.GrabberOpenValue))
									{
										this.grabberOpening();
									}
									else if (this.diableAudioGrabberCor == null)
									{
										this.diableAudioGrabberCor = base.StartCoroutine(this.disableAudioGrabberAfterTime());
									}
								}
								else
								{
									float previousGrabberOpenValue = this.GrabberOpenValue;
									this.GrabberOpenValue = Mathf.Clamp(this.GrabberOpenValue - 60f * Time.deltaTime, Mathf.Max(0f, this.maxGrabberClose), 58f);
									if (!Mathf.Approximately(previousGrabberOpenValue, this.GrabberOpenValue))
									{
										this.grabberClosing();
									}
									else if (this.grabberAudioSource.isPlaying)
									{
										this.grabberAudioSource.Stop();
									}
								}
							}
							else if (this.diableAudioGrabberCor == null)
							{
								this.diableAudioGrabberCor = base.StartCoroutine(this.disableAudioGrabberAfterTime());
							}
							if (!this.tooManyWieght)
							{
								if (inputVarRoverCrain.sizeModifier)
								{
									// With the size modifier held, horizontal input extends the
									// arm and vertical input moves the second joint; with the
									// end-rotation modifier, it drives the drill tip when the
									// drill is fitted. Otherwise horizontal input rotates the base
									// and vertical input moves the first joint. Example: full
									// keyboard rotation at a 0.02 s frame gives 2 × 30 × 0.02 =
									// 1.2 degrees.
									if (keyboardHorizontal > 0f)
									{
										keyboardExtension += Mathf.Clamp(keyboardHorizontal * 4f * Time.deltaTime, 0f, this.inputStepCount - 2);
									}
									if (keyboardHorizontal < 0f)
									{
										keyboardExtension -= Mathf.Clamp(-keyboardHorizontal * 4f * Time.deltaTime, 0f, this.inputStepCount - 2);
									}
									if (keyboardVertical < 0f)
									{
										keyboardArm2 -= Mathf.Clamp(-keyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
									}
									else if (keyboardVertical > 0f)
									{
										keyboardArm2 += Mathf.Clamp(keyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
									}
								}
								else if (inputVarRoverCrain.endRotationModifier)
								{
									if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
									{
										if (keyboardHorizontal < 0f)
										{
											keyboardEndRotation -= Mathf.Clamp(-keyboardHorizontal * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
										else if (keyboardHorizontal > 0f)
										{
											keyboardEndRotation += Mathf.Clamp(keyboardHorizontal * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
										if (keyboardVertical < 0f)
										{
											keyboardEndHeight -= Mathf.Clamp(-keyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
										else if (keyboardVertical > 0f)
										{
											keyboardEndHeight += Mathf.Clamp(keyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
									}
								}
								else
								{
									if (keyboardHorizontal > 0f)
									{
										keyboardRotation += Mathf.Clamp(keyboardHorizontal * 30f * Time.deltaTime, 0f, this.inputStepCount);
									}
									if (keyboardHorizontal < 0f)
									{
										keyboardRotation -= Mathf.Clamp(-keyboardHorizontal * 30f * Time.deltaTime, 0f, this.inputStepCount);
									}
									if (keyboardVertical < 0f)
									{
										keyboardArm -= Mathf.Clamp(-keyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
									}
									else if (keyboardVertical > 0f)
									{
										keyboardArm += Mathf.Clamp(keyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
									}
								}
								if (MonoSingleton<CrainManipulation>.Instance.remoteController != null && MonoSingleton<CrainManipulation>.Instance.remoteController.LockedCamera || GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP || this.noKeyboardInputEnabled)
								{
									if (inputVarRoverCrain.endRotationModifier)
									{
										if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
										{
											if (noKeyboardHorizontal < 0f)
											{
												noKeyboardEndRotation -= Mathf.Clamp(-noKeyboardHorizontal * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
											}
											else if (noKeyboardHorizontal > 0f)
											{
												noKeyboardEndRotation += Mathf.Clamp(noKeyboardHorizontal * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
											}
											if (noKeyboardVertical < 0f)
											{
												noKeyboardEndHeight -= Mathf.Clamp(-noKeyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
											}
											else if (noKeyboardVertical > 0f)
											{
												noKeyboardEndHeight += Mathf.Clamp(noKeyboardVertical * 30f * Time.deltaTime, 0f, this.inputStepCount - 1);
											}
										}
									}
									else
									{
										if (noKeyboardHorizontal > 0f)
										{
											noKeyboardRotation += Mathf.Clamp(noKeyboardHorizontal * 7.5f * Time.deltaTime, 0f, this.inputStepCount);
										}
										if (noKeyboardHorizontal < 0f)
										{
											noKeyboardRotation -= Mathf.Clamp(-noKeyboardHorizontal * 7.5f * Time.deltaTime, 0f, this.inputStepCount);
										}
										if (noKeyboardSize > 0f)
										{
											noKeyboardExtension += Mathf.Clamp(noKeyboardSize * 4f * Time.deltaTime, 0f, this.inputStepCount - 2);
										}
										if (noKeyboardSize < 0f)
										{
											noKeyboardExtension -= Mathf.Clamp(-noKeyboardSize * 4f * Time.deltaTime, 0f, this.inputStepCount - 2);
										}
										if (noKeyboardVerticalArm2 < 0f)
										{
											noKeyboardArm -= Mathf.Clamp(-noKeyboardVerticalArm2 * 4f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
										else if (noKeyboardVerticalArm2 > 0f)
										{
											noKeyboardArm += Mathf.Clamp(noKeyboardVerticalArm2 * 4f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
										if (noKeyboardVertical < 0f)
										{
											noKeyboardArm2 -= Mathf.Clamp(-noKeyboardVertical * 4f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
										else if (noKeyboardVertical > 0f)
										{
											noKeyboardArm2 += Mathf.Clamp(noKeyboardVertical * 4f * Time.deltaTime, 0f, this.inputStepCount - 1);
										}
									}
								}
								float rotationDelta = keyboardRotation + noKeyboardRotation;
								float extensionDelta = keyboardExtension + noKeyboardExtension;
								float armDelta = keyboardArm + noKeyboardArm;
								float arm2Delta = keyboardArm2 + noKeyboardArm2;
								float endRotationDelta = keyboardEndRotation + noKeyboardEndRotation;
								float endHeightDelta = keyboardEndHeight + noKeyboardEndHeight;
								// The clamps keep each total below the cap by 0.01, so the whole
								// part of any delta is at most 3 and substepCount stays at most 4.
								rotationDelta = Mathf.Clamp(rotationDelta, -(float)this.inputStepCount + 0.01f, this.inputStepCount - 0.01f);
								extensionDelta = Mathf.Clamp(extensionDelta, -(float)this.inputStepCount + 2.01f, this.inputStepCount - 2.01f);
								armDelta = Mathf.Clamp(armDelta, -(float)this.inputStepCount + 1.01f, this.inputStepCount - 1.01f);
								arm2Delta = Mathf.Clamp(arm2Delta, -(float)this.inputStepCount + 1.01f, this.inputStepCount - 1.01f);
								endRotationDelta = Mathf.Clamp(endRotationDelta, -(float)this.inputStepCount + 1.01f, this.inputStepCount - 1.01f);
								endHeightDelta = Mathf.Clamp(endHeightDelta, -(float)this.inputStepCount + 1.01f, this.inputStepCount - 1.01f);
								// Splitting into equal substeps of at most one unit lets each move
								// be checked against ray boxes at intermediate poses. Example:
								// rotation 2.5 and first joint 0.6 give 3 substeps of 0.833 and
								// 0.2.
								int substepCount = 1 + (int)Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Abs(extensionDelta), Mathf.Abs(rotationDelta)), Mathf.Abs(endRotationDelta)), Mathf.Abs(armDelta)), Mathf.Abs(arm2Delta)), Mathf.Abs(endHeightDelta));
								float rotationStep = rotationDelta / substepCount;
								float extensionStep = extensionDelta / substepCount;
								float armStep = armDelta / substepCount;
								float arm2Step = arm2Delta / substepCount;
								float endRotationStep = endRotationDelta / substepCount;
								float endHeightStep = endHeightDelta / substepCount;
								for (int i = 0; i < substepCount; i++)
								{
									this.crainRotating(rotationStep, ref audioPlayed);
									this.crainPistonsMoving(extensionStep, ref audioPlayedArm);
									this.crainArmMoving(armStep, ref audioPlayed);
									this.crainArm2Moving(arm2Step, ref audioPlayed);
									this.crainEndRotating(endRotationStep);
									this.crainEndHeight(endHeightStep);
									// The light pose update runs between substeps so the ray boxes
									// move with the crane; the last substep is covered by
									// forceSetCrain at the end of Update.
									if (i != substepCount - 1)
									{
										this.forceSetCrainSimple();
									}
								}
							}
							else
							{
								// While overloaded, any movement input plays a warning clip and
								// every frame queues the alert.
								if (inputVarRoverCrain.moveHorizontal != 0f || inputVarRoverCrain.moveVertical != 0f || inputVarRoverCrain.noKeyboardCrainSize != 0f || inputVarRoverCrain.noKeyboardMoveHorizontal != 0f || inputVarRoverCrain.noKeyboardMoveVertical != 0f || inputVarRoverCrain.noKeyboardMoveVerticalArm2 != 0f)
								{
									MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 10, false);
								}
								MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[17], 0f);
							}
						}
						// audioPlayed and audioPlayedArm stay false when no substep moved a joint, which fades
						// out the motor or arm sound.
						if (!audioPlayed)
						{
							if (this.enableAudioCor != null)
							{
								base.StopCoroutine(this.enableAudioCor);
								this.enableAudioCor = null;
							}
							if (this.enableAutomaticAudioCor != null)
							{
								base.StopCoroutine(this.enableAutomaticAudioCor);
								this.enableAutomaticAudioCor = null;
							}
							if (this.disableAutomaticAudioCor != null)
							{
								base.StopCoroutine(this.disableAutomaticAudioCor);
								this.disableAutomaticAudioCor = null;
							}
							if (this.disableAudioCor == null)
							{
								this.disableAudioCor = base.StartCoroutine(this.disableAudioAfterTime());
							}
						}
						if (!audioPlayedArm)
						{
							if (this.enableAudioArmCor != null)
							{
								base.StopCoroutine(this.enableAudioArmCor);
								this.enableAudioArmCor = null;
							}
							if (this.disableAudioArmCor == null)
							{
								this.disableAudioArmCor = base.StartCoroutine(this.disableAudioArmAfterTime());
							}
						}
					}
				}
			}
		}
		else if (!this.automaticMovementManager.AutomaticMovement)
		{
			if (this.enableAudioCor != null)
			{
				base.StopCoroutine(this.enableAudioCor);
				this.enableAudioCor = null;
			}
			if (this.enableAudioArmCor != null)
			{
				base.StopCoroutine(this.enableAudioArmCor);
				this.enableAudioArmCor = null;
			}
			if (this.enableAutomaticAudioCor != null)
			{
				base.StopCoroutine(this.enableAutomaticAudioCor);
				this.enableAutomaticAudioCor = null;
			}
			if (this.disableAutomaticAudioCor != null)
			{
				base.StopCoroutine(this.disableAutomaticAudioCor);
				this.disableAutomaticAudioCor = null;
			}
			if (this.disableAudioCor == null)
			{
				this.disableAudioCor = base.StartCoroutine(this.disableAudioAfterTime());
			}
			if (this.disableAudioArmCor == null)
			{
				this.disableAudioArmCor = base.StartCoroutine(this.disableAudioArmAfterTime());
			}
			if (this.diableAudioGrabberCor == null)
			{
				this.diableAudioGrabberCor = base.StartCoroutine(this.disableAudioGrabberAfterTime());
			}
		}
		this.forceSetCrain();
	}

	/// <summary>
	/// Clears the auto-grab message once the whole grab sequence has had time to finish.
	/// </summary>
	private IEnumerator StopShowWarning(float allTime)
	{
		yield return new WaitForSeconds(allTime);
		GameControllerSecond.helmetGUI.HelmetTPP.AutograbMessageGUITPP.IsGrabbing = false;
		yield break;
	}

	/// <summary>
	/// Opens the jaws to 58 if they are not fully open, otherwise closes them to maxGrabberClose,
	/// moving 60 per second and calling grabberOpening or grabberClosing each frame so grabs and
	/// releases happen along the way.
	/// </summary>
	private IEnumerator grabOnClikEnumerator()
	{
		Debug.LogError("Grabber click performed");
		this.GrabberOpenValue = Mathf.Clamp(this.GrabberOpenValue, 0f, 58f);
		if (this.GrabberOpenValue < 58f)
		{
			Debug.LogError("Entered opening");
			while (!Mathf.Approximately(this.GrabberOpenValue, 58f))
			{
				this.GrabberOpenValue = Mathf.Clamp(this.GrabberOpenValue + 60f * Time.deltaTime, 0f, 58f);
				this.grabberOpening();
				yield return null;
			}
		}
		else
		{
			Debug.LogError("Entered closing");
			while (!Mathf.Approximately(this.GrabberOpenValue, this.maxGrabberClose))
			{
				this.GrabberOpenValue = Mathf.Clamp(this.GrabberOpenValue - 60f * Time.deltaTime, this.maxGrabberClose, 58f);
				this.grabberClosing();
				yield return null;
			}
		}
		this.grabOnClickCor = null;
		yield break;
	}

	/// <summary>
	/// Manual motor fade-out, matching the automatic one but using its own handle so the two can be
	/// stopped separately.
	/// </summary>
	private IEnumerator disableAudioAfterTime()
	{
		yield return null;
		if (this.m_AudioSource.isPlaying)
		{
			while (this.m_AudioSource.volume > 0f)
			{
				this.audioVolume = Mathf.Clamp(this.audioVolume - this.soundSpeed * Time.deltaTime, 0f, this.startAudioVolume);
				this.m_AudioSource.volume = Mathfx.Coserp(0f, this.startAudioVolume, this.audioVolume / this.startAudioVolume);
				yield return null;
			}
			this.m_AudioSource.Stop();
			this.m_AudioSource.loop = false;
		}
		this.disableAudioCor = null;
		yield break;
	}

	/// <summary>
	/// Manual motor fade-in; it starts the looping motor clip at index 9 if the source is silent.
	/// </summary>
	private IEnumerator enableAudioAfterTime()
	{
		yield return null;
		if (!this.m_AudioSource.isPlaying)
		{
			MonoSingleton<SoundManager>.Instance.PlayClip(this.m_AudioSource, MonoSingleton<SoundManager>.Instance.vehicleClips, 9, true);
		}
		while (this.m_AudioSource.volume < this.startAudioVolume)
		{
			this.audioVolume = Mathf.Clamp(this.audioVolume + this.soundSpeed * Time.deltaTime, 0f, this.startAudioVolume);
			this.m_AudioSource.volume = Mathfx.Coserp(0f, this.startAudioVolume, this.audioVolume / this.startAudioVolume);
			yield return null;
		}
		this.enableAudioCor = null;
		yield break;
	}

	/// <summary>
	/// Arm fade-out on the separate arm source, using its own stored volume and progress.
	/// </summary>
	private IEnumerator disableAudioArmAfterTime()
	{
		yield return null;
		if (this.m_AudioSourceArm.isPlaying)
		{
			while (this.m_AudioSourceArm.volume > 0f)
			{
				this.audioVolumeArm = Mathf.Clamp(this.audioVolumeArm - this.soundSpeed * Time.deltaTime, 0f, this.startAudioVolumeArm);
				this.m_AudioSourceArm.volume = Mathfx.Coserp(0f, this.startAudioVolumeArm, this.audioVolumeArm / this.startAudioVolumeArm);
				yield return null;
			}
			this.m_AudioSourceArm.Stop();
			this.m_AudioSourceArm.loop = false;
		}
		this.disableAudioArmCor = null;
		yield break;
	}

	/// <summary>
	/// Arm fade-in; it starts the looping arm clip at index 8 if the source is silent.
	/// </summary>
	private IEnumerator enableAudioArmAfterTime()
	{
		yield return null;
		if (!this.m_AudioSourceArm.isPlaying)
		{
			MonoSingleton<SoundManager>.Instance.PlayClip(this.m_AudioSourceArm, MonoSingleton<SoundManager>.Instance.vehicleClips, 8, true);
		}
		while (this.m_AudioSourceArm.volume < this.startAudioVolumeArm)
		{
			this.audioVolumeArm = Mathf.Clamp(this.audioVolumeArm + this.soundSpeed * Time.deltaTime, 0f, this.startAudioVolumeArm);
			this.m_AudioSourceArm.volume = Mathfx.Coserp(0f, this.startAudioVolumeArm, this.audioVolumeArm / this.startAudioVolumeArm);
			yield return null;
		}
		this.enableAudioArmCor = null;
		yield break;
	}

	/// <summary>
	/// The 0.1 s grace lets a one-frame gap in jaw input pass without cutting the sound;
	/// grabberOpening and grabberClosing cancel it.
	/// </summary>
	private IEnumerator disableAudioGrabberAfterTime()
	{
		yield return new WaitForSeconds(0.1f);
		if (this.grabberAudioSource.isPlaying)
		{
			this.grabberAudioSource.Stop();
		}
		this.diableAudioGrabberCor = null;
		yield break;
	}

	/// <summary>
	/// Writes every pose float onto the transforms: base rotation, both joints, the three extension
	/// pistons, piston look-at pairs, jaws, grabber ray boxes and the drill tip. In manual camera
	/// mode it places the orbit camera behind the crane. Called once per frame from Update and once
	/// from Start.
	/// </summary>
	public void forceSetCrain()
	{
		this.m_Transform.localRotation = Quaternion.Euler(0f, 0f, this.CrainRotation);
		this.Ramie1.localRotation = Quaternion.Euler(this.CrainHeight, 0f, 0f);
		this.Ramie2.localRotation = Quaternion.Euler(this.CrainHeight2, 0f, 0f);
		// Extension is split into three consecutive pistons. Up to 2 only the first moves (0.09 +
		// value). Up to 4 the second moves (value - 1.96). Beyond 4 the third moves (value -
		// 3.97). At 2 and 4 the stages meet at the fixed rest heights 0.04 and 0.03, so the pose
		// is continuous.
		if (this.CrainOpenValue <= 2f)
		{
			this.m_CrainPistons[0].localPosition = new Vector3(this.m_CrainPistons[0].localPosition.x, 0.09f + this.CrainOpenValue, this.m_CrainPistons[0].localPosition.z);
			this.m_CrainPistons[1].localPosition = new Vector3(this.m_CrainPistons[1].localPosition.x, 0.04f, this.m_CrainPistons[1].localPosition.z);
			this.m_CrainPistons[2].localPosition = new Vector3(this.m_CrainPistons[2].localPosition.x, 0.03f, this.m_CrainPistons[2].localPosition.z);
			foreach (RayBox rayBox in this.armSecondLengthRayBoxes)
			{
				rayBox.actived = false;
			}
			foreach (RayBox rayBox2 in this.armThirdLengthRayBoxes)
			{
				rayBox2.actived = false;
			}
		}
		else if (this.CrainOpenValue <= 4f)
		{
			this.m_CrainPistons[0].localPosition = new Vector3(this.m_CrainPistons[0].localPosition.x, 2.09f, this.m_CrainPistons[0].localPosition.z);
			this.m_CrainPistons[1].localPosition = new Vector3(this.m_CrainPistons[1].localPosition.x, this.CrainOpenValue - 1.96f, this.m_CrainPistons[1].localPosition.z);
			this.m_CrainPistons[2].localPosition = new Vector3(this.m_CrainPistons[2].localPosition.x, 0.03f, this.m_CrainPistons[2].localPosition.z);
			foreach (RayBox rayBox3 in this.armSecondLengthRayBoxes)
			{
				rayBox3.actived = true;
			}
			foreach (RayBox rayBox8 in this.armThirdLengthRayBoxes)
			{
				rayBox8.actived = false;
			}
		}
		else
		{
			this.m_CrainPistons[0].localPosition = new Vector3(this.m_CrainPistons[0].localPosition.x, 2.09f, this.m_CrainPistons[0].localPosition.z);
			this.m_CrainPistons[1].localPosition = new Vector3(this.m_CrainPistons[1].localPosition.x, 2.04f, this.m_CrainPistons[1].localPosition.z);
			this.m_CrainPistons[2].localPosition = new Vector3(this.m_CrainPistons[2].localPosition.x, this.CrainOpenValue - 3.97f, this.m_CrainPistons[2].localPosition.z);
			foreach (RayBox rayBox4 in this.armSecondLengthRayBoxes)
			{
				rayBox4.actived = true;
			}
			foreach (RayBox rayBox5 in this.armThirdLengthRayBoxes)
			{
				rayBox5.actived = true;
			}
		}
		if (this.localpos.y != 0f)
		{
			this.m_Transform.localPosition = this.localpos;
		}
		// Each piston pair looks at the other and then keeps only its x rotation, so the cylinder
		// and rod stay aligned in the arm's plane.
		for (int i = 0; i < this.pistonsA.Length; i++)
		{
			this.pistonsA[i].LookAt(this.pistonsB[i], Vector3.forward);
			this.pistonsB[i].LookAt(this.pistonsA[i], Vector3.forward);
			this.pistonsA[i].localRotation = Quaternion.Euler(this.pistonsA[i].localRotation.eulerAngles.x, 0f, 0f);
			this.pistonsB[i].localRotation = Quaternion.Euler(this.pistonsB[i].localRotation.eulerAngles.x, 180f, 0f);
		}
		for (int j = 0; j < this.m_CraneGrabber.Length; j++)
		{
			this.m_CraneGrabber[j].localRotation = Quaternion.Euler(-this.GrabberOpenValue, this.m_CraneGrabber[j].localRotation.eulerAngles.y, this.m_CraneGrabber[j].localRotation.eulerAngles.z);
		}
		if (ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
		{
			for (int k = 0; k < this.grabberPistonA.Length; k++)
			{
				this.grabberPistonA[k].LookAt(this.grabberPistonB[k], Vector3.forward);
				this.grabberPistonB[k].LookAt(this.grabberPistonA[k], Vector3.forward);
				this.grabberPistonA[k].localRotation = Quaternion.Euler(this.grabberPistonA[k].localRotation.eulerAngles.x, 180f, 0f);
				this.grabberPistonB[k].localRotation = Quaternion.Euler(this.grabberPistonB[k].localRotation.eulerAngles.x, 0f, 0f);
			}
			// Grabber ray boxes follow the jaw opening. Down boxes shift forward by up to 0.425 at
			// fully open, lower boxes switch off above 33, and upper boxes spread outward by up to
			// 0.3 along their direction.
			for (int l = 0; l < this.grabberRayBoxes.downRayBoxes.Count; l++)
			{
				this.grabberRayBoxes.downRayBoxes[l].transform.localPosition = this.grabberRayBoxes.downRayBoxesStartPosition[l] + new Vector3(0f, 0f, this.GrabberOpenValue / 58f * 0.425f);
			}
			if (this.GrabberOpenValue > 33f)
			{
				foreach (RayBox rayBox6 in this.grabberRayBoxes.lowerRayBoxes)
				{
					rayBox6.actived = false;
				}
			}
			else
			{
				foreach (RayBox rayBox7 in this.grabberRayBoxes.lowerRayBoxes)
				{
					rayBox7.actived = true;
				}
			}
			for (int m = 0; m < this.grabberRayBoxes.upperRayBoxes.Count; m++)
			{
				switch (this.grabberRayBoxes.upperRayBoxes[m].moveType)
				{
				case RayBox.MoveType.Left:
					this.grabberRayBoxes.upperRayBoxes[m].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[m] + new Vector3(this.GrabberOpenValue / 58f * 0.3f, 0f, 0f);
					break;
				case RayBox.MoveType.Right:
					this.grabberRayBoxes.upperRayBoxes[m].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[m] - new Vector3(this.GrabberOpenValue / 58f * 0.3f, 0f, 0f);
					break;
				case RayBox.MoveType.Forward:
					this.grabberRayBoxes.upperRayBoxes[m].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[m] + new Vector3(0f, this.GrabberOpenValue / 58f * 0.3f, 0f);
					break;
				case RayBox.MoveType.Backward:
					this.grabberRayBoxes.upperRayBoxes[m].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[m] - new Vector3(0f, this.GrabberOpenValue / 58f * 0.3f, 0f);
					break;
				}
			}
		}
		if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			this.CrainEndParent.localRotation = Quaternion.Euler(0f, 0f, this.EndRotation);
			this.CrainEnd.localRotation = Quaternion.Euler(this.EndHeight, 0f, 0f);
		}
		else
		{
			this.CrainEndParent.localRotation = Quaternion.Euler(0f, 0f, 0f);
			this.CrainEnd.rotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
			this.CrainEnd.localRotation = Quaternion.Euler(new Vector3(this.CrainEnd.localEulerAngles.x, 0f, 0f));
		}
		ThirdPersonOrbitCamMod orbitCamera = GameControllerSecond.cameraTypeToggler.TPPCameraScript;
		// Camera yaw is 180 plus crane rotation plus rover yaw, so a manual camera always sits
		// behind the crane at pitch -30.
		if (orbitCamera.mode == ThirdPersonOrbitCamMod.Mode.Manual)
		{
			orbitCamera.setPositionManual(180f + this.CrainRotation + this.vehicleCont.transform.localEulerAngles.y, -30f);
		}
	}

	/// <summary>
	/// Light version of forceSetCrain used between substeps. It skips the piston look-at pairs,
	/// grabber pistons and camera, updating only what the ray box checks depend on.
	/// </summary>
	private void forceSetCrainSimple()
	{
		this.m_Transform.localRotation = Quaternion.Euler(0f, 0f, this.CrainRotation);
		this.Ramie1.localRotation = Quaternion.Euler(this.CrainHeight, 0f, 0f);
		this.Ramie2.localRotation = Quaternion.Euler(this.CrainHeight2, 0f, 0f);
		if (this.CrainOpenValue <= 2f)
		{
			this.m_CrainPistons[0].localPosition = new Vector3(this.m_CrainPistons[0].localPosition.x, 0.09f + this.CrainOpenValue, this.m_CrainPistons[0].localPosition.z);
			this.m_CrainPistons[1].localPosition = new Vector3(this.m_CrainPistons[1].localPosition.x, 0.04f, this.m_CrainPistons[1].localPosition.z);
			this.m_CrainPistons[2].localPosition = new Vector3(this.m_CrainPistons[2].localPosition.x, 0.03f, this.m_CrainPistons[2].localPosition.z);
			foreach (RayBox rayBox in this.armSecondLengthRayBoxes)
			{
				rayBox.actived = false;
			}
			foreach (RayBox rayBox2 in this.armThirdLengthRayBoxes)
			{
				rayBox2.actived = false;
			}
		}
		else if (this.CrainOpenValue <= 4f)
		{
			this.m_CrainPistons[0].localPosition = new Vector3(this.m_CrainPistons[0].localPosition.x, 2.09f, this.m_CrainPistons[0].localPosition.z);
			this.m_CrainPistons[1].localPosition = new Vector3(this.m_CrainPistons[1].localPosition.x, this.CrainOpenValue - 1.96f, this.m_CrainPistons[1].localPosition.z);
			this.m_CrainPistons[2].localPosition = new Vector3(this.m_CrainPistons[2].localPosition.x, 0.03f, this.m_CrainPistons[2].localPosition.z);
			foreach (RayBox rayBox3 in this.armSecondLengthRayBoxes)
			{
				rayBox3.actived = true;
			}
			foreach (RayBox rayBox8 in this.armThirdLengthRayBoxes)
			{
				rayBox8.actived = false;
			}
		}
		else
		{
			this.m_CrainPistons[0].localPosition = new Vector3(this.m_CrainPistons[0].localPosition.x, 2.09f, this.m_CrainPistons[0].localPosition.z);
			this.m_CrainPistons[1].localPosition = new Vector3(this.m_CrainPistons[1].localPosition.x, 2.04f, this.m_CrainPistons[1].localPosition.z);
			this.m_CrainPistons[2].localPosition = new Vector3(this.m_CrainPistons[2].localPosition.x, this.CrainOpenValue - 3.97f, this.m_CrainPistons[2].localPosition.z);
			foreach (RayBox rayBox4 in this.armSecondLengthRayBoxes)
			{
				rayBox4.actived = true;
			}
			foreach (RayBox rayBox5 in this.armThirdLengthRayBoxes)
			{
				rayBox5.actived = true;
			}
		}
		if (this.localpos.y != 0f)
		{
			this.m_Transform.localPosition = this.localpos;
		}
		for (int i = 0; i < this.m_CraneGrabber.Length; i++)
		{
			this.m_CraneGrabber[i].localRotation = Quaternion.Euler(-this.GrabberOpenValue, this.m_CraneGrabber[i].localRotation.eulerAngles.y, this.m_CraneGrabber[i].localRotation.eulerAngles.z);
		}
		if (ChangeRoverBit.actualUseEnd == global::CrainEnd.graber)
		{
			for (int j = 0; j < this.grabberRayBoxes.downRayBoxes.Count; j++)
			{
				this.grabberRayBoxes.downRayBoxes[j].transform.localPosition = this.grabberRayBoxes.downRayBoxesStartPosition[j] + new Vector3(0f, 0f, this.GrabberOpenValue / 58f * 0.425f);
			}
			if (this.GrabberOpenValue > 33f)
			{
				foreach (RayBox rayBox6 in this.grabberRayBoxes.lowerRayBoxes)
				{
					rayBox6.actived = false;
				}
			}
			else
			{
				foreach (RayBox rayBox7 in this.grabberRayBoxes.lowerRayBoxes)
				{
					rayBox7.actived = true;
				}
			}
			for (int k = 0; k < this.grabberRayBoxes.upperRayBoxes.Count; k++)
			{
				switch (this.grabberRayBoxes.upperRayBoxes[k].moveType)
				{
				case RayBox.MoveType.Left:
					this.grabberRayBoxes.upperRayBoxes[k].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[k] + new Vector3(this.GrabberOpenValue / 58f * 0.3f, 0f, 0f);
					break;
				case RayBox.MoveType.Right:
					this.grabberRayBoxes.upperRayBoxes[k].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[k] - new Vector3(this.GrabberOpenValue / 58f * 0.3f, 0f, 0f);
					break;
				case RayBox.MoveType.Forward:
					this.grabberRayBoxes.upperRayBoxes[k].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[k] + new Vector3(0f, this.GrabberOpenValue / 58f * 0.3f, 0f);
					break;
				case RayBox.MoveType.Backward:
					this.grabberRayBoxes.upperRayBoxes[k].transform.localPosition = this.grabberRayBoxes.upperRayBoxesStartPosition[k] - new Vector3(0f, this.GrabberOpenValue / 58f * 0.3f, 0f);
					break;
				}
			}
		}
		if (ChangeRoverBit.actualUseEnd == global::CrainEnd.hamer)
		{
			this.CrainEndParent.localRotation = Quaternion.Euler(0f, 0f, this.EndRotation);
			this.CrainEnd.localRotation = Quaternion.Euler(this.EndHeight, 0f, 0f);
			return;
		}
		this.CrainEndParent.localRotation = Quaternion.Euler(0f, 0f, 0f);
		this.CrainEnd.rotation = Quaternion.Euler(new Vector3(-90f, 0f, 0f));
		this.CrainEnd.localRotation = Quaternion.Euler(new Vector3(this.CrainEnd.localEulerAngles.x, 0f, 0f));
	}

	/// <summary>
	/// Drops the held object at once, whatever the opening. It restores the object's physics,
	/// collisions, layers and mesh colliders and resets maxGrabberClose and the indicator. Unlike
	/// grabberOpening, it adds no RockPhysics, skips DragableObject handling and leaves
	/// tooManyWieght and transport emission alone.
	/// </summary>
	public void ForceReleaseObject()
	{
		if (this.objToParnt == null)
		{
			return;
		}
		this.maxGrabberClose = 0f;
		this.objToParnt.transform.parent = null;
		if (this.objToParnt.GetComponent<RockStats>())
		{
			this.objToParnt.GetComponent<RockStats>().startFreezeCoroutine();
			this.objToParnt.GetComponent<Rigidbody>().isKinematic = false;
			this.objToParnt.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		}
		else
		{
			this.objToParnt.GetComponent<GrabbableObject>().ReleaseObject();
		}
		foreach (Collider jawCollider in this.Point0.ignoringCollidersList)
		{
			Collider rootCollider;
			if (this.objToParnt.TryGetComponent<Collider>(out rootCollider))
			{
				Physics.IgnoreCollision(rootCollider, jawCollider, false);
			}
			foreach (Collider childCollider in this.objToParnt.GetComponentsInChildren<Collider>(true))
			{
				Physics.IgnoreCollision(childCollider, jawCollider, false);
			}
		}
		this.objToParnt.transform.LoadCacheLayers(this.objToParntCachedLayers);
		MeshCollider rootMeshCollider;
		if (this.objToParnt.TryGetComponent<MeshCollider>(out rootMeshCollider))
		{
			rootMeshCollider.enabled = true;
		}
		foreach (MeshCollider meshCollider in this.objToParnt.GetComponentsInChildren<MeshCollider>(true))
		{
			meshCollider.enabled = true;
		}
		this.objToParnt = null;
		if (this.indicatorAlphaCoroutine != null)
		{
			base.StopCoroutine(this.indicatorAlphaCoroutine);
			this.indicatorAlphaCoroutine = null;
		}
		this.automaticGrabIndicator.material.SetColor("_JawColor", Color.red);
	}

	/// <summary>
	/// Only when the player holds an item named "RoverController" and no placement is pending: it
	/// spawns a belt without its rigidbody or pickup save, parents it to the slot over the next
	/// frames, and removes the item from the hotbar and the player's hands.
	/// </summary>
	public void onIteractRoverBeltSlot()
	{
		if (!this.waitingForItemPickupTool && !this.waitingForRoverBelt && GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name == "RoverController")
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.roverBeltPrefab);
			base.StartCoroutine(this.waitForRoverController(gameObject));
			gameObject.GetComponent<ItemPickup>().useItemPickupSave = false;
			UnityEngine.Object.Destroy(gameObject.GetComponent<Rigidbody>());
			GameControllerSecond.hotbar.m_HotbarContainer.TryRemoveItem(GameController.LocalPlayer.EquippedItem.Get());
			GameController.LocalPlayer.ChangeEquippedItem.Try(null, true);
		}
	}

	/// <summary>
	/// Restarting stops any running wait, so the 1.8 s window counts from the latest call.
	/// </summary>
	public void startWaitingForItemPickupTool()
	{
		if (this.waitingForItemPickupToolCor != null)
		{
			base.StopCoroutine(this.waitingForItemPickupToolCor);
		}
		this.waitingForItemPickupToolCor = base.StartCoroutine(this.waitForItemPickupToolEnumerator());
	}

	/// <summary>
	/// Waits a frame before parenting the new belt to the slot at zero local offset, and keeps the
	/// guard set for one more frame.
	/// </summary>
	private IEnumerator waitForRoverController(GameObject newRoverBelt)
	{
		this.waitingForRoverBelt = true;
		yield return null;
		newRoverBelt.transform.parent = this.roverBeltSlot;
		newRoverBelt.transform.localPosition = Vector3.zero;
		newRoverBelt.transform.localRotation = Quaternion.identity;
		yield return null;
		this.waitingForRoverBelt = false;
		yield break;
	}

	/// <summary>
	/// Holds waitingForItemPickupTool for 1.8 s, blocking belt placement during that time.
	/// </summary>
	private IEnumerator waitForItemPickupToolEnumerator()
	{
		this.waitingForItemPickupTool = true;
		yield return new WaitForSeconds(1.8f);
		this.waitingForItemPickupTool = false;
		this.waitingForItemPickupToolCor = null;
		yield break;
	}

	/// <summary>
	/// Signature of OnCrainUseChange; the argument is the new crane-mode state.
	/// </summary>
	public delegate void CrainEvent(bool crainUse);

	/// <summary>
	/// Base for tool-specific ray box sets; setRayBoxesCrainEnd switches one on and the others off.
	/// </summary>
	public abstract class TipRayBoxes
	{
		public abstract void toogleActive(bool value);
	}

	[Serializable]
	public class GrabberRayBoxes : CrainManipulation.TipRayBoxes
	{
		/// <summary>
		/// Sets the actived flag of every box in all three lists to the same value.
		/// </summary>
		public override void toogleActive(bool value)
		{
			foreach (RayBox rayBox in this.downRayBoxes)
			{
				rayBox.actived = value;
			}
			foreach (RayBox rayBox2 in this.lowerRayBoxes)
			{
				rayBox2.actived = value;
			}
			foreach (RayBox rayBox3 in this.upperRayBoxes)
			{
				rayBox3.actived = value;
			}
		}

		/// <summary>
		/// The start-position lists are filled in Awake in the same order as downRayBoxes and
		/// upperRayBoxes and are indexed in step with them by forceSetCrain, so boxes added after
		/// Awake would have no start position.
		/// </summary>
		public List<RayBox> downRayBoxes = new List<RayBox>();

		[HideInInspector]
		public List<Vector3> downRayBoxesStartPosition = new List<Vector3>();

		public List<RayBox> lowerRayBoxes = new List<RayBox>();

		public List<RayBox> upperRayBoxes = new List<RayBox>();

		[HideInInspector]
		public List<Vector3> upperRayBoxesStartPosition = new List<Vector3>();
	}
}
