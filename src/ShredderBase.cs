/*
 * Base behaviour for a shredder that a rover with a semi-trailer drives into. Trigger callbacks
 * set the stay flags and the player-place flag, and CheckPosition turns them into at most one
 * rover panel notification plus matching helmet GUI flags. Opening the doors starts power
 * tracking, which switches the rollers and smoke on and off. The trailer reference arrives about
 * five seconds after Start. Subclasses supply the inventory, power device and power test; the base
 * returns null for the first two and reports enough power. Most semi-trailer handler members
 * return zero or do nothing here.
 */
using System.Collections;
using DG.Tweening;
using PELLANOR.VehiclePhysics2;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.SemiTrailer;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ShredderBase : MonoBehaviour, ISemiTrailerHandler
{
	/// <summary>
	/// Set true by AddResources and cleared by CheckIsDone.
	/// </summary>
	protected bool isWorking;

	protected bool isDone;

	protected bool isLoaded;

	protected bool hasRoverKeeper;

	protected bool isPlayerPlace;

	protected bool roverInsideSnapTrigger;

	/// <summary>
	/// True between OpenShredderDoors and CloseShredderDoors. It gates the smoke effect and the
	/// one-time power listener subscription.
	/// </summary>
	protected bool spinRollers;

	/// <summary>
	/// The three stay flags are written by outside triggers. Refresh resets the load state only
	/// when all three are false.
	/// </summary>
	protected bool stayInEnterCollider;

	protected bool stayInBlockDropingTrigger;

	protected bool stayInExitCollider;

	protected Trailer trailer;

	protected RoverPanelController roverPanel;

	[SerializeField]
	protected Transform deadSmokes;

	[SerializeField]
	protected Transform DoorL;

	[SerializeField]
	protected Transform DoorP;

	[SerializeField]
	protected ShredderRoller Roller1;

	[SerializeField]
	protected ShredderRoller Roller2;

	[SerializeField]
	protected Transform placeToSpawnSemiTrailers;

	[SerializeField]
	protected ShredderLever shredderLever;

	[SerializeField]
	private PieceVitals pieceVitals;

	[SerializeField]
	private ItemRecyclerShredder itemRecyclerShredder;

	/// <summary>
	/// Edge detector for CheckPower. It starts false, so the first check that finds power does the
	/// enable work once. It stays true until a check finds power missing.
	/// </summary>
	private bool lastCheckHasEnoughtPower;

	public RoverPanelController RoverPanel => roverPanel;

	public bool StayInEnterCollider
	{
		get
		{
			return stayInEnterCollider;
		}
		set
		{
			stayInEnterCollider = value;
		}
	}

	public bool StayInBlockDropingTrigger
	{
		get
		{
			return stayInBlockDropingTrigger;
		}
		set
		{
			stayInBlockDropingTrigger = value;
		}
	}

	public bool StayInExitCollider
	{
		get
		{
			return stayInExitCollider;
		}
		set
		{
			stayInExitCollider = value;
		}
	}

	public bool RoverInsideSnapTrigger
	{
		get
		{
			return roverInsideSnapTrigger;
		}
		set
		{
			roverInsideSnapTrigger = value;
		}
	}

	public bool HasRoverKeeper
	{
		get
		{
			return hasRoverKeeper;
		}
		set
		{
			hasRoverKeeper = value;
		}
	}

	public Trailer Trailer => trailer;

	public PieceVitals PieceVitals => pieceVitals;

	public bool IsDoorOpen { get; set; }

	protected virtual void Start()
	{
		deadSmokes.gameObject.SetActive(value: false);
		// Init runs after 3 s and its coroutine waits 2 s more, so trailer stays null for roughly
		// 5 s. CheckPosition returns early while it is null.
		Invoke("Init", 3f);
	}

	protected void Init()
	{
		StartCoroutine(Init2());
	}

	protected virtual IEnumerator Init2()
	{
		yield return new WaitForSeconds(2f);
		// Takes the Trailer component from the object held by the crane singleton's rover enabler.
		trailer = MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.GetComponent<Trailer>();
	}

	/// <summary>
	/// Returns null in the base. AddResources and the full-inventory test in CheckPosition call
	/// straight into the result, so a subclass must override this before either runs.
	/// </summary>
	protected virtual UltimateSurvival.GUISystem.ItemContainer GetShredderInventory()
	{
		return null;
	}

	public void AddResources(RockResources rockResources, float mass)
	{
		// The cast truncates toward zero: 12.9 becomes 12 units, and 0.7 becomes 0.
		AddResources(rockResources, (int)mass);
	}

	public void AddResources(RockResources rockResources, int mass)
	{
		ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
		// Set before the item lookup, so the shredder counts as working even if the lookup fails.
		if (!isWorking)
		{
			isWorking = true;
		}
		// If the resource's item name is not in the database, nothing is added and no
		// resource-change event fires.
		if (database.FindItemByName(rockResources.GetItemNameByRockResource(), out var item))
		{
			SavableItem savableItem = new SavableItem(item, mass, null);
			GetShredderInventory().TryAddItem(savableItem);
			MonoSingleton<GameEvents>.Instance.CallOnResourceChange(rockResources, mass, false);
		}
	}

	protected void CheckIsDone()
	{
		isDone = true;
		isWorking = false;
		// Needs roverPanel, which SetRoverPanel assigns.
		roverPanel.removeNotification(new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification.UnloadType.UNLOAD));
	}

	public void SetActiveSpinRollers(bool value)
	{
		// Does nothing until the doors have been opened, which sets spinRollers, and only while
		// power suffices. CloseShredderDoors turns the smoke off on its own, without this guard.
		if (!spinRollers || !HasEnoughPower())
		{
			return;
		}
		if (value)
		{
			if (!deadSmokes.gameObject.activeSelf)
			{
				deadSmokes.gameObject.SetActive(value: true);
			}
			// Plays each child's ParticleSystem, so every child of deadSmokes must carry one.
			for (int i = 0; i < deadSmokes.childCount; i++)
			{
				deadSmokes.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
			}
		}
		else
		{
			deadSmokes.gameObject.SetActive(value: false);
			for (int j = 0; j < deadSmokes.childCount; j++)
			{
				deadSmokes.transform.GetChild(j).GetComponent<ParticleSystem>().Pause();
			}
		}
	}

	public void EffectOnAddResources(bool setActive)
	{
		SetActiveSpinRollers(setActive);
	}

	public void SetRoverPanel(RoverPanelController _panelToSet)
	{
		roverPanel = _panelToSet;
		// Back-link so the panel can reach this shredder through the semi-trailer handler
		// interface.
		roverPanel.SemiTrailerHandler = this;
	}

	public void InvokeRefresh()
	{
		// Debounce: each call cancels the pending Refresh and schedules a new one. Calls at 0.0 s
		// and 0.6 s therefore give a single Refresh at 1.6 s.
		CancelInvoke("Refresh");
		Invoke("Refresh", 1f);
	}

	private void Refresh()
	{
		// Resets loaded, keeper and done state and clears the placement errors only once the rover
		// has left all three zones.
		if (!(stayInEnterCollider || stayInExitCollider || stayInBlockDropingTrigger))
		{
			isLoaded = false;
			hasRoverKeeper = false;
			isDone = false;
			if (roverPanel != null)
			{
				roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.wrongPlace));
				roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.wrongWay));
			}
		}
	}

	public void BlockDrooping(bool value)
	{
		stayInBlockDropingTrigger = value;
		Trailer.IsOnRestrictedArea = value;
	}

	public void SetPlayerPlace(bool _value)
	{
		isPlayerPlace = _value;
		// Re-evaluates the panel right away with the new player-place value.
		CheckPosition();
	}

	protected void CheckPosition()
	{
		if (trailer == null)
		{
			return;
		}
		if (roverPanel != null)
		{
			// Unloading is offered only when the player place is occupied, the trailer is on a
			// drop zone, and a tipper is coupled.
			if (isPlayerPlace && Trailer.isOnDropZone && trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
			{
				if (!isLoaded)
				{
					isLoaded = true;
				}
				// Priority order is full inventory, then no power, then unload. Full inventory
				// counts only when a rover keeper is present. Each branch removes the other two
				// notifications before showing its own, so only one is visible.
				if (hasRoverKeeper && GetShredderInventory().CheckIsFull())
				{
					roverPanel.removeNotification(new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification.UnloadType.UNLOAD));
					roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.CrusherNoEnergy));
					roverPanel.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.shraderInventoryIsFull);
					GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionInventoryFull = true;
					GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionNoElectricity = false;
				}
				else if (!HasEnoughPower())
				{
					roverPanel.removeNotification(new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification.UnloadType.UNLOAD));
					roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.shraderInventoryIsFull));
					roverPanel.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.CrusherNoEnergy);
					GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionNoElectricity = true;
					GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionInventoryFull = false;
				}
				else
				{
					roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.shraderInventoryIsFull));
					roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.CrusherNoEnergy));
					roverPanel.ShowUnloadPanel(true, RoverPanelController.UnloadRoverNotification.UnloadType.UNLOAD, trailer);
					GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionNoElectricity = false;
					GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionInventoryFull = false;
				}
				// Set in all three branches, so the helmet shows the unload zone even while an
				// error is displayed.
				GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionUnloadZone = true;
			}
			else
			{
				// Any other state clears all three notifications and the unload-zone flag.
				roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.CrusherNoEnergy));
				roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.shraderInventoryIsFull));
				roverPanel.removeNotification(new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification.UnloadType.UNLOAD));
				GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionUnloadZone = false;
			}
		}
	}

	public void OpenShredderDoors()
	{
		if (!spinRollers)
		{
			// CheckPower runs before spinRollers is set. The listener is added only on the first
			// open, so repeated opens do not subscribe CheckPower twice.
			CheckPower();
			spinRollers = true;
			GetPowerDevice().valueGainedPer10Min.AddChangeListener(CheckPower);
		}
		// Both doors tween over 1 s to local Z ±3.48. Closing moves them back to ±1.6.
		DoorL.DOLocalMoveZ(3.48f, 1f);
		DoorP.DOLocalMoveZ(-3.48f, 1f);
		IsDoorOpen = true;
	}

	public void CloseShredderDoors()
	{
		spinRollers = false;
		deadSmokes.gameObject.SetActive(value: false);
		// Unsubscribes the listener that the first open added. GetPowerDevice must return the same
		// device both times.
		GetPowerDevice().valueGainedPer10Min.RemoveChangeListener(CheckPower);
		for (int i = 0; i < deadSmokes.childCount; i++)
		{
			deadSmokes.transform.GetChild(i).GetComponent<ParticleSystem>().Pause();
		}
		DoorL.DOLocalMoveZ(1.6f, 1f);
		DoorP.DOLocalMoveZ(-1.6f, 1f);
		IsDoorOpen = false;
	}

	public void OnSomethingEnterMainTrigger()
	{
		OpenShredderDoors();
		// The lever moves with the doors: false on entry, true on exit.
		StartCoroutine(shredderLever.MoveLever(false));
	}

	public void OnSomethingExitMainTrigger()
	{
		CloseShredderDoors();
		StartCoroutine(shredderLever.MoveLever(true));
	}

	protected void ChangeDoorVisible()
	{
		DoorL.gameObject.SetActive(value: false);
		DoorP.gameObject.SetActive(value: false);
	}

	protected void CheckPower()
	{
		if (HasEnoughPower())
		{
			// Enables only on the transition from no power to power, not on every check.
			if (!lastCheckHasEnoughtPower)
			{
				lastCheckHasEnoughtPower = true;
				itemRecyclerShredder.RefreshColliders();
				Roller1.enableRotation = true;
				Roller2.enableRotation = true;
				// removeNotification reports whether the no-energy error was present. Only then
				// does CheckPosition rerun after 0.3 s, so the unload panel can replace the error.
				if (roverPanel != null && roverPanel.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.CrusherNoEnergy)))
				{
					Invoke("CheckPosition", 0.3f);
				}
			}
		}
		else
		{
			// Runs on every check without power, keeping the rollers stopped and the smoke hidden.
			lastCheckHasEnoughtPower = false;
			Roller1.enableRotation = false;
			Roller2.enableRotation = false;
			if (deadSmokes.gameObject.activeSelf)
			{
				deadSmokes.gameObject.SetActive(value: false);
			}
		}
	}

	protected void SnapRoverAfterDestroy()
	{
		if (RoverInsideSnapTrigger)
		{
			VehicleController vehicle = MonoSingleton<CrainManipulation>.Instance.vehicleCont;
			VehicleController trailer = MonoSingleton<CrainManipulation>.Instance.trailer;
			// The vehicle goes to the second-to-last spawn child and the trailer to the last, so
			// placeToSpawnSemiTrailers needs at least two children.
			vehicle.transform.position = placeToSpawnSemiTrailers.GetChild(placeToSpawnSemiTrailers.childCount - 2).position;
			vehicle.transform.eulerAngles = placeToSpawnSemiTrailers.GetChild(placeToSpawnSemiTrailers.childCount - 2).eulerAngles;
			trailer.transform.position = placeToSpawnSemiTrailers.GetChild(placeToSpawnSemiTrailers.childCount - 1).position;
			trailer.transform.eulerAngles = placeToSpawnSemiTrailers.GetChild(placeToSpawnSemiTrailers.childCount - 1).eulerAngles;
			// Settles the repositioned rover onto the ground.
			vehicle.GetComponentInChildren<RoverEnabler>().snapToTerrain();
		}
	}

	public virtual void SemiTrailerCheck(bool value, Collider other)
	{
		stayInBlockDropingTrigger = value;
		// The Trailer property is needed here, so this runs only after the delayed init has set
		// it.
		Trailer.IsOnRestrictedArea = value;
		if (value && other.CompareTag("Feeder"))
		{
			// Only a Feeder-tagged collider sets the drop-zone flag, and only to true. Leaving
			// does not clear it here.
			Trailer.isOnDropZone = value;
		}
		CheckPosition();
	}

	public virtual bool HasEnoughPower()
	{
		return true;
	}

	public virtual SinglePowerDevice GetPowerDevice()
	{
		return null;
	}

	public virtual void CheckMission()
	{
	}

	public virtual void BasicDeathMethod()
	{
	}

	public int RemoveResources(out RockResources rockResources, int howManyIsPossible)
	{
		// Reports nothing removed: resource None and a count of 0. The wait methods below all
		// return zero delay.
		rockResources = RockResources.None;
		return 0;
	}

	public float WaitForStartAddResourcesTipper(Transform semiTrailerPoint)
	{
		return 0f;
	}

	public float WaitForStopAddResourcesTipper(Transform semiTrailerPoint)
	{
		return 0f;
	}

	public float WaitForStartAddResourcesContainer(Transform semiTrailerPoint)
	{
		return 0f;
	}

	public float WaitForStartAddResourcesContainerRealTimeDifference(Transform semiTrailerPoint)
	{
		return 0f;
	}

	public float WaitForStopAddResourcesContainer(Transform semiTrailerPoint)
	{
		return 0f;
	}

	public void OnProgressStart(bool container)
	{
	}

	public void OnProgressEnd(bool container)
	{
	}

	public void OnLoadButtonClickedFromVehicle()
	{
	}

	public float GetStorageSum()
	{
		return 0f;
	}

	public void SetProgress(float value)
	{
	}

	public void SetActiveProgress(bool value)
	{
	}

	public void SetImortality(bool value)
	{
		// Resistance is 1 when immortal and 0 otherwise.
		pieceVitals.m_Resistance = (value ? 1f : 0f);
	}
}
