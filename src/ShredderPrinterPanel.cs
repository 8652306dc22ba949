/*
 * Drives the UI panel of a shredder building built on the 3D-printer panel. It shows an error
 * overlay when power runs short, keeps a fixed-size magazine of stored semi-trailer snapshots, and
 * lets the player drag trailers between that magazine and the trailer hitched to the rover. Awake
 * sizes the magazine from the shredder drag container and wires the listeners. RefreshSlots copies
 * the magazine and the rover's trailer into the drag slots and saves them as a baseline; ApplyMove
 * reads the edited slots back and, if the rover slot changed, hands a store, deploy or swap to the
 * shredder's TrailerChanger. The semiTrailersInMagazine list is shared by the slot UI, save/load
 * and basicDeathMethod, which respawns stored trailers and empties the printer inventories into
 * them or onto the ground.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using Mirror;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine.EventSystems;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.UI.ChangePanel;

/// <summary>
/// Start, manageConatainer and save cast printerPanelInventoryDropDown to
/// ShredderPrinterPanelInventoryDropDown, so the panel expects the drop-down to be of that type.
/// </summary>
public class ShredderPrinterPanel : Printer3DPanel
{
	public BigShredder bShreder;
	/// <summary>
	/// Snapshot of the trailer hitched to the rover, rebuilt by CheckTrailerInTrigger; it is null
	/// when there is no rover, nothing is hitched, or the trailer type matches no branch.
	/// </summary>
	ShredderSemiTrailer roverSemiTrailer;
	/// <summary>
	/// Set by SelectSemiTrailer from the focused shredder slot and left unchanged when that slot is
	/// empty; manageConatainer looks up its magazine index.
	/// </summary>
	ShredderSemiTrailer selectedSemiTrailer;

	[SerializeField]
	SemiTrailerDragContainer semiTrailerContainerRover;
	[SerializeField]
	SemiTrailerDragContainer semiTrailerContainerShredder;

	[SerializeField]
	GameObject semiTrailerButtonsPanel;
	[SerializeField]
	GameObject semiTrailerInfoPanel;
	[SerializeField]
	Button semiTrailerApplyButton;

	[Header("Sprite ref")]
	public Sprite iconContainer;
	public Sprite iconTipper;
	public Sprite iconTank;
	public Sprite iconTank3In1;

	[Header("Detail semi trailer")]
	public TextMeshProUGUI semiTrailerDetailname;
	public Image semiTrailerDetailImage;
	public GameObject semiTrailerDetailContent;
	public GameObject semiTrailerDetailContainerContent;
	public TextMeshProUGUI[] selectedSemiTrailerContentText;

	[SerializeField]
	GameObject manageButtons;
	[SerializeField]
	Button manageButton;

	[SerializeField]
	ChangePanel semiTrailersChangePanel;
	/// <summary>
	/// Set by pointer enter and exit on the manage button; DeselectSemiTrailer reads it to forward
	/// a click, because pressing the button first takes selection away from the slot.
	/// </summary>
	bool pointerOnManageButton;

	/// <summary>
	/// Passed to the drop-down's Init in Start as the third slot count, after the to-printer and
	/// from-printer counts.
	/// </summary>
	public int containerItemSlotCount = 45;

	/// <summary>
	/// One entry per shredder drag slot, with null meaning an empty bay. Awake fills it with nulls
	/// so its Count stays fixed, and index k matches DragElements[k] and child k of
	/// placeToSpawnSemiTrailers.
	/// </summary>
	public List<ShredderSemiTrailer> semiTrailersInMagazine = new List<ShredderSemiTrailer>();
	/// <summary>
	/// Set by Deploy and SwapSemiTrailer before the TrailerChanger is called; afterdeploy reads it
	/// to decide which components receive the stored state.
	/// </summary>
	public ShredderSemiTrailer deployingSemiTrailer;
	[SerializeField]
	protected Transform placeToSpawnSemiTrailers;

	public SinglePowerDevice powerDevice;
	public Transform errorUnloadRocks;
	public Image ProgresBar;

	/// <summary>
	/// The error the overlay currently shows, or none when it is hidden; ShowError and HideError
	/// are the only methods here that write it.
	/// </summary>
	ErrorPanel currentError;

	/// <summary>
	/// Building piece ID as a string, appended to the ES2 save key so that each shredder keeps
	/// separate data.
	/// </summary>
	protected override string ID
	{
		get
		{
			return bShreder.PieceVitals.BuildingPiece.ID.ToString();
		}
	}

	/// <summary>
	/// Counts the occupied bays; for example, [trailer, null, trailer] gives 2.
	/// </summary>
	public int GetHowManyTrailersInMagazine()
	{
		int returning = 0;
		foreach (ShredderSemiTrailer item in semiTrailersInMagazine)
		{
			if (item != null)
				returning++;
		}
		return returning;
	}

	/// <summary>
	/// Returns -1 when every bay is full; addNewSemiTrailer calls it only after
	/// checkCanAddNewSemiTrailer, so the -1 case does not arise there.
	/// </summary>
	public int GetFirstFreeIndexInTrailersInMagazine()
	{
		for (int i = 0; i < semiTrailersInMagazine.Count; i++)
		{
			if (semiTrailersInMagazine[i] == null)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Resets the fill to 0 and lets DOTween raise it linearly to 1 over duration seconds, so the
	/// bar tracks elapsed time evenly.
	/// </summary>
	public void startProgressBar(float duration)
	{
		ProgresBar.gameObject.SetActive(true);
		ProgresBar.fillAmount = 0;
		ProgresBar.DOFillAmount(1, duration).SetEase(Ease.Linear);
	}

	public void stopProgressBar()
	{
		ProgresBar.gameObject.SetActive(false);
	}

	public override bool HasPower()
	{
		return powerDevice.isEnoughValue();
	}

	/// <summary>
	/// The gained value is scaled by six before display, so 2.5 gained shows as 15.0 next to the
	/// needed value.
	/// </summary>
	protected override float GetPowerValueGained()
	{
		return powerDevice.getValueGained() * 6;
	}

	protected override float GetPowerValueNeeded()
	{
		return powerDevice.GetValuePerHourNow();
	}

	/// <summary>
	/// Runs once in Awake and again on every valueGainedPer10Min change. Without power, NoEnergy is
	/// shown only if no error or NoEnergy is already up, so NeedMission keeps priority; the text is
	/// refreshed on every call, e.g. "15.0/20.0 " plus the translated unit. With power, only a
	/// NoEnergy error is hidden and NeedMission stays.
	/// </summary>
	protected override void energyChange()
	{
		if (!HasPower())
		{
			if (currentError == ErrorPanel.none || currentError == ErrorPanel.NoEnergy)
			{
				ShowError(ErrorPanel.NoEnergy);
				energyErrorPanelText.text = GetPowerValueGained().ToString("F1") + "/" + GetPowerValueNeeded().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
			}
		}
		else
		{
			if (currentError == ErrorPanel.NoEnergy)
			{
				HideError();
			}
		}
	}

	/// <summary>
	/// Shown only when no error is up, so it never replaces a NoEnergy message.
	/// </summary>
	public void ShowErrorNeedMission()
	{
		if (currentError == ErrorPanel.none)
		{
			ShowError(ErrorPanel.NeedMission);
		}
	}

	public ErrorPanel GetCurrentErrorPanel()
	{
		return currentError;
	}

	public enum ErrorPanel
	{
		none,
		NoEnergy,
		NeedMission
	}

	/// <summary>
	/// Disables input on each listed change panel and clears the EventSystem selection when one of
	/// them is the master change panel, so no disabled control keeps focus. It then toggles the
	/// energy text's parent against errorUnloadRocks so that only the message for this error type
	/// is visible.
	/// </summary>
	private void ShowError(ErrorPanel type)
	{
		foreach (ChangePanel item in changePanlesToDisableInputOnNoElectricity)
		{
			item.InputEnabled = false;
			if (GameControllerSecond.Instance && GameControllerSecond.MasterChangePanel == item)
			{
				EventSystem.current.SetSelectedGameObject(null);
			}
		}
		if (!errorPanel.activeSelf)
			errorPanel.SetActive(true);
		switch (type)
		{
			case ErrorPanel.NoEnergy:
				currentError = ErrorPanel.NoEnergy;
				if (!energyErrorPanelText.transform.parent.gameObject.activeSelf)
					energyErrorPanelText.transform.parent.gameObject.SetActive(true);
				if (errorUnloadRocks.gameObject.activeSelf)
					errorUnloadRocks.gameObject.SetActive(false);
				break;
			case ErrorPanel.NeedMission:
				currentError = ErrorPanel.NeedMission;
				if (energyErrorPanelText.transform.parent.gameObject.activeSelf)
					energyErrorPanelText.transform.parent.gameObject.SetActive(false);
				if (!errorUnloadRocks.gameObject.activeSelf)
					errorUnloadRocks.gameObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Re-enables input on every listed panel whichever error was shown, then marks the state as
	/// none.
	/// </summary>
	public void HideError()
	{
		foreach (ChangePanel item in changePanlesToDisableInputOnNoElectricity)
		{
			item.InputEnabled = true;
		}
		currentError = ErrorPanel.none;
		if (errorPanel.activeSelf)
			errorPanel.SetActive(false);
	}

	/// <summary>
	/// Returns at once when awaked is already set, so the setup below runs once per panel.
	/// </summary>
	public override void Awake()
	{
		if (awaked)
			return;

		base.Awake();

		// Fixes the magazine size; RefreshSlots, ApplyMove and loading index the magazine and
		// DragElements with the same indices, so the two counts must agree.
		for(int i = 0; i < semiTrailerContainerShredder.ElementsCount;i++)
		{
			semiTrailersInMagazine.Add(null);
		}
		// Brings the overlay in line with the current power before the first change event arrives.
		energyChange();
		powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);

		semiTrailerContainerRover.Setup();
		semiTrailerContainerShredder.Setup();
		semiTrailerContainerRover.messageRefreshed.AddListener(CheckInfoPanel);
		semiTrailerContainerShredder.messageRefreshed.AddListener(CheckInfoPanel);

		// Only shredder slots get select and deselect handlers, so focusing the rover slot does
		// not fill the detail view.
		for (int i = 0; i < semiTrailerContainerShredder.DragElements.Count; i++)
		{
			semiTrailerContainerShredder.DragElements[i].actionSelect += SelectSemiTrailer;
			semiTrailerContainerShredder.DragElements[i].actionDeselect += DeselectSemiTrailer;
		}

		semiTrailerContainerShredder.CreateChangePanelSetLastSelectedOnSelectAction(semiTrailersChangePanel);
		semiTrailerContainerRover.CreateChangePanelSetLastSelectedOnSelectAction(semiTrailersChangePanel);
	}

	/// <summary>
	/// Returns when started is already set; otherwise it waits one frame with yield return null
	/// before initialising the drop-down with the three slot counts and calling OnEndStart.
	/// </summary>
	public override IEnumerator Start()
	{
		if (started)
			yield break;

		started = true;

		yield return null;

		(printerPanelInventoryDropDown as ShredderPrinterPanelInventoryDropDown).Init(toPrinterItemSlotCount, fromPrinterItemSlotCount, containerItemSlotCount);
		OnEndStart();
	}

	/// <summary>
	/// Clears the pointer flag and passes the selected trailer's magazine index; IndexOf gives -1
	/// when the selection is not in the magazine.
	/// </summary>
	public void manageConatainer()
	{
		pointerOnManageButton = false;
		((ShredderPrinterPanelInventoryDropDown)printerPanelInventoryDropDown).manageContainer(semiTrailersInMagazine.IndexOf(selectedSemiTrailer));
	}

	/// <summary>
	/// RefreshSlots does nothing while the TrailerChanger reports isWorking, so the slots update
	/// here only if that flag is already cleared.
	/// </summary>
	public void trailerChangerStopWorking()
	{
		stopProgressBar();
		RefreshSlots();
	}

	#region Semi trailer

	/// <summary>
	/// Waits 0.4 s in afterdeploy, then pushes deployingSemiTrailer's stored state into the spawned
	/// object's components by semiType: a container gets the panel's ContainerData plus the child
	/// ConteinerData, and a 3-in-1 tank gets every child SingleWaterDevice.
	/// </summary>
	public void setParameterToDeploying(GameObject deploying)
	{
		StartCoroutine(afterdeploy(deploying));
	}

	private IEnumerator afterdeploy(GameObject deploying)
	{
		yield return new WaitForSeconds(0.4f);
		if (deployingSemiTrailer.semiType == Trailer.SemiTruckType.Container)
		{
			((ShredderSemiContainer)deployingSemiTrailer).setToDeploying(deploying.GetComponent<ConteinerDataHolder>().conInvPanel.GetComponent<ContainerData>(), deploying.GetComponentInChildren<ConteinerData>());
		}
		else if (deployingSemiTrailer.semiType == Trailer.SemiTruckType.Tipper)
		{
			((ShredderSemiTipper)deployingSemiTrailer).setToDeploying(deploying.GetComponentInChildren<RoverBucket>());
		}
		else if (deployingSemiTrailer.semiType == Trailer.SemiTruckType.Tank)
		{
			((ShredderSemiTank)deployingSemiTrailer).setToDeploying(deploying.GetComponentInChildren<SingleWaterDevice>());
		}
		else if (deployingSemiTrailer.semiType == Trailer.SemiTruckType.Tank3in1)
		{
			((ShredderSemiTank3In1)deployingSemiTrailer).setToDeploying(deploying.GetComponentsInChildren<SingleWaterDevice>());
		}
	}

	/// <summary>
	/// Used when the rover slot held no trailer before the edit; it records the snapshot and asks
	/// the TrailerChanger to bring content of that type out of the magazine.
	/// </summary>
	public void Deploy(ShredderSemiTrailer deploying)
	{
		deployingSemiTrailer = deploying;
		bShreder.GetComponent<TrailerChanger>().TakeTrailerContentFromMagazine(deployingSemiTrailer.semiType);
	}

	/// <summary>
	/// Builds a fresh snapshot of the hitched trailer on each call, choosing the type from
	/// SemiTrailerData. For containers, ContainerData is read from the children here, whereas
	/// addNewSemiTrailer reads it from ConteinerDataHolder.conInvPanel.
	/// </summary>
	public void CheckTrailerInTrigger()
	{
		if (bShreder.HasRover() && bShreder.Trailer.ConnectedObject != null)
		{
			SemiTrailerData data = bShreder.Trailer.ConnectedObject.GetComponent<SemiTrailerData>();
			if (data.semiTrailerType == Trailer.SemiTruckType.Container)
			{
				roverSemiTrailer = new ShredderSemiContainer(bShreder.Trailer.ConnectedObject.GetComponentInChildren<ContainerData>(), bShreder.Trailer.ConnectedObject.GetComponentInChildren<ConteinerData>());
			}
			else if (data.semiTrailerType == Trailer.SemiTruckType.Tipper)
			{
				roverSemiTrailer = new ShredderSemiTipper(bShreder.Trailer.ConnectedObject.GetComponentInChildren<RoverBucket>());
			}
			else if (data.semiTrailerType == Trailer.SemiTruckType.Tank)
			{
				roverSemiTrailer = new ShredderSemiTank(bShreder.Trailer.ConnectedObject.GetComponentInChildren<SingleWaterDevice>());
			}
			else if (data.semiTrailerType == Trailer.SemiTruckType.Tank3in1)
			{
				roverSemiTrailer = new ShredderSemiTank3In1(bShreder.Trailer.ConnectedObject.GetComponentsInChildren<SingleWaterDevice>());
			}
			else
			{
				roverSemiTrailer = null;
			}
		}
		else
		{
			roverSemiTrailer = null;
		}
	}

	/// <summary>
	/// Used when the rover slot has been emptied in the UI.
	/// </summary>
	public void StoreSemiTrailer()
	{
		bShreder.GetComponent<TrailerChanger>().HideTrailerContentInMagazine();
	}

	/// <summary>
	/// Used when the rover slot held a trailer both before and after the edit.
	/// </summary>
	public void SwapSemiTrailer(ShredderSemiTrailer deploying)
	{
		deployingSemiTrailer = deploying;
		bShreder.GetComponent<TrailerChanger>().ChangeTrailerContent(deployingSemiTrailer.semiType);
	}


	/// <summary>
	/// An empty slot returns after clearing the pointer flag, leaving the earlier details on
	/// screen. Otherwise any pending two-frame coroutine is stopped and the detail view is filled
	/// by semiType.
	/// </summary>
	private void SelectSemiTrailer(BaseEventData data, SemiTrailerDragElement slot)
	{
		pointerOnManageButton = false;
		selectedSemiTrailer = slot.SemiTrailer;
		if (selectedSemiTrailer == null)
		{
			return;
		}
		if (disableManageButtonAfterFrameCor != null)
		{
			StopCoroutine(disableManageButtonAfterFrameCor);
			disableManageButtonAfterFrameCor = null;
		}

		semiTrailerDetailname.gameObject.SetActive(true);
		semiTrailerDetailImage.gameObject.SetActive(true);
		switch (selectedSemiTrailer.semiType)
		{
			// Only containers show the manage buttons, whose action opens the container inventory
			// through manageConatainer.
			case Trailer.SemiTruckType.Container:
				manageButtons.gameObject.SetActive(true);
				semiTrailerDetailContainerContent.gameObject.SetActive(true);
				semiTrailerDetailContent.gameObject.SetActive(false);
				semiTrailerDetailname.text = ((ShredderSemiContainer)selectedSemiTrailer).containerName;
				semiTrailerDetailImage.sprite = iconContainer;
				break;
			// A tank uses a single line and hides the rest. A substance other than water, oxygen
			// or methane shows the None key, and values use one decimal, e.g. 12.34 becomes
			// "12.3".
			case Trailer.SemiTruckType.Tank:
				manageButtons.gameObject.SetActive(false);
				semiTrailerDetailContainerContent.gameObject.SetActive(false);
				semiTrailerDetailContent.gameObject.SetActive(true);
				semiTrailerDetailname.text = Language.Get(KeyTranslation.RVRSemiTruckTank).ToUpper();
				semiTrailerDetailImage.sprite = iconTank;
				selectedSemiTrailerContentText[0].gameObject.SetActive(true);
				for (int i = 1; i < selectedSemiTrailerContentText.Length; i++)
				{
					selectedSemiTrailerContentText[i].gameObject.SetActive(false);
				}
				if (((ShredderSemiTank)selectedSemiTrailer).substance == SubstanceType.Water)
				{
					selectedSemiTrailerContentText[0].text = "- " + Language.Get(KeyTranslation.Water).ToUpper() + ": " + ((ShredderSemiTank)selectedSemiTrailer).value.ToString("F1");
				}
				else if (((ShredderSemiTank)selectedSemiTrailer).substance == SubstanceType.Oxygen)
				{
					selectedSemiTrailerContentText[0].text = "- " + Language.Get(KeyTranslation.Oxygen).ToUpper() + ": " + ((ShredderSemiTank)selectedSemiTrailer).value.ToString("F1");
				}
				else if (((ShredderSemiTank)selectedSemiTrailer).substance == SubstanceType.Methane)
				{
					selectedSemiTrailerContentText[0].text = "- " + Language.Get(KeyTranslation.Methane).ToUpper() + ": " + ((ShredderSemiTank)selectedSemiTrailer).value.ToString("F1");
				}
				else
				{
					selectedSemiTrailerContentText[0].text = "- " + Language.Get(KeyTranslation.NoneKey).ToUpper();
				}
				break;
			// Every text entry is turned on here, and the int cast truncates amounts, e.g. 7.9
			// shows as 7; entries past the fifth stay visible with whatever text they had.
			case Trailer.SemiTruckType.Tipper:
				manageButtons.gameObject.SetActive(false);
				semiTrailerDetailContainerContent.gameObject.SetActive(false);
				semiTrailerDetailContent.gameObject.SetActive(true);
				semiTrailerDetailname.text = Language.Get(KeyTranslation.RVRSemiTruckTipper).ToUpper();
				semiTrailerDetailImage.sprite = iconTipper;
				for (int i = 0; i < selectedSemiTrailerContentText.Length; i++)
				{
					selectedSemiTrailerContentText[i].gameObject.SetActive(true);
				}
				// Needs at least five text entries. currAmmount is indexed by RockResources:
				// silicon, iron, calcium, aluminium, uranium.
				selectedSemiTrailerContentText[0].text = "- " + Language.Get(KeyTranslation.Silicon).ToUpper() + ": " + ((int)((ShredderSemiTipper)selectedSemiTrailer).currAmmount[0]).ToString();
				selectedSemiTrailerContentText[1].text = "- " + Language.Get(KeyTranslation.Iron).ToUpper() + ": " + ((int)((ShredderSemiTipper)selectedSemiTrailer).currAmmount[1]).ToString();
				selectedSemiTrailerContentText[2].text = "- " + Language.Get(KeyTranslation.Calcium).ToUpper() + ": " + ((int)((ShredderSemiTipper)selectedSemiTrailer).currAmmount[2]).ToString();
				selectedSemiTrailerContentText[3].text = "- " + Language.Get(KeyTranslation.Aluminium).ToUpper() + ": " + ((int)((ShredderSemiTipper)selectedSemiTrailer).currAmmount[3]).ToString();
				selectedSemiTrailerContentText[4].text = "- " + Language.Get(KeyTranslation.Uranium).ToUpper() + ": " + ((int)((ShredderSemiTipper)selectedSemiTrailer).currAmmount[4]).ToString();
				break;
			// Shows three lines in a fixed order, water, oxygen and methane, taken from value[0],
			// value[1] and value[2].
			case Trailer.SemiTruckType.Tank3in1:
				manageButtons.gameObject.SetActive(false);
				semiTrailerDetailContainerContent.gameObject.SetActive(false);
				semiTrailerDetailContent.gameObject.SetActive(true);
				semiTrailerDetailname.text = Language.Get(KeyTranslation.RVRSemiTruckTank3in1).ToUpper();
				semiTrailerDetailImage.sprite = iconTank3In1;
				for (int i = 0; i < 3; i++)
				{
					selectedSemiTrailerContentText[i].gameObject.SetActive(true);
				}
				for (int i = 3; i < selectedSemiTrailerContentText.Length; i++)
				{
					selectedSemiTrailerContentText[i].gameObject.SetActive(false);
				}
				selectedSemiTrailerContentText[0].text = "- " + Language.Get(KeyTranslation.Water).ToUpper() + ": " + ((ShredderSemiTank3In1)selectedSemiTrailer).value[0].ToString("F1");
				selectedSemiTrailerContentText[1].text = "- " + Language.Get(KeyTranslation.Oxygen).ToUpper() + ": " + ((ShredderSemiTank3In1)selectedSemiTrailer).value[1].ToString("F1");
				selectedSemiTrailerContentText[2].text = "- " + Language.Get(KeyTranslation.Methane).ToUpper() + ": " + ((ShredderSemiTank3In1)selectedSemiTrailer).value[2].ToString("F1");
				break;
		}
	}

	/// <summary>
	/// The pointer flag is read before anything else so that a click on the manage button can still
	/// fire: the submit is forwarded with the same event data after the details are hidden. The
	/// two-frame coroutine is restarted on every deselect.
	/// </summary>
	private void DeselectSemiTrailer(BaseEventData data, SemiTrailerDragElement slot)
	{
		bool onManageButton = pointerOnManageButton;
		semiTrailerDetailname.gameObject.SetActive(false);
		semiTrailerDetailImage.gameObject.SetActive(false);
		semiTrailerDetailContent.gameObject.SetActive(false);
		semiTrailerDetailContainerContent.gameObject.SetActive(false);
		if (disableManageButtonAfterFrameCor != null)
		{
			StopCoroutine(disableManageButtonAfterFrameCor);
		}
		disableManageButtonAfterFrameCor = StartCoroutine(DisableManageButtonAfterFrameEnumerator());

		if (onManageButton)
		{
			manageButton.OnSubmit(data);
		}
		manageButtons.gameObject.SetActive(false);
	}

	public void OnPointerOnManageButtonEnter()
	{
		pointerOnManageButton = true;
	}

	public void OnPointerOnManageButtonExit()
	{
		pointerOnManageButton = false;
	}

	/// <summary>
	/// Non-null for two frames after a deselect; SelectSemiTrailer stops it when a slot is selected
	/// again within that window.
	/// </summary>
	Coroutine disableManageButtonAfterFrameCor;
	private IEnumerator DisableManageButtonAfterFrameEnumerator()
	{
		yield return null;
		yield return null;
		disableManageButtonAfterFrameCor = null;
	}

	/// <summary>
	/// Skipped while the TrailerChanger is working. It rebuilds the rover snapshot, copies each bay
	/// to its slot and the rover snapshot to the single rover slot, then calls SaveValues so
	/// CheckIsDifferentFromSaved compares later edits against this state. The rover container
	/// accepts input only while a rover is present.
	/// </summary>
	public void RefreshSlots()
	{
		if (!bShreder.GetComponent<TrailerChanger>().isWorking)
		{
			CheckTrailerInTrigger();
			for (int i = 0; i < semiTrailersInMagazine.Count; i++)
			{
				semiTrailerContainerShredder.DragElements[i].SetItem(semiTrailersInMagazine[i]);
			}
			semiTrailerContainerRover.DragElements[0].SetItem(roverSemiTrailer);

			semiTrailerContainerShredder.SaveValues();
			semiTrailerContainerRover.SaveValues();
			if (!bShreder.HasRover())
			{
				semiTrailerContainerRover.Interactable = false;
			}
			else
			{
				semiTrailerContainerRover.Interactable = true;
			}
			semiTrailerContainerShredder.Interactable = true;

			semiTrailerContainerShredder.DragElements[0].Refresh();
		}
	}

	/// <summary>
	/// The magazine is always overwritten from the shredder slots first. If the rover slot changed,
	/// an empty slot now means store, an empty saved value means deploy, and anything else means
	/// swap; both containers are then locked until the change finishes. With no rover change,
	/// RefreshSlots resets the baseline.
	/// </summary>
	public void ApplyMove()
	{
		for (int i = 0; i < semiTrailersInMagazine.Count; i++)
		{
			semiTrailersInMagazine[i] = semiTrailerContainerShredder.DragElements[i].SemiTrailer;
		}
		if (semiTrailerContainerRover.CheckIsDifferentFromSaved())
		{
			if (semiTrailerContainerRover.DragElements[0].SemiTrailer == null)
			{
				StoreSemiTrailer();
			}
			else if (semiTrailerContainerRover.DragElements[0].SavedValue == null)
			{
				Deploy(semiTrailerContainerRover.DragElements[0].SemiTrailer);
			}
			else
			{
				SwapSemiTrailer(semiTrailerContainerRover.DragElements[0].SemiTrailer);
			}

			semiTrailerContainerRover.Interactable = false;
			semiTrailerContainerShredder.Interactable = false;
			EnableInfoPanel();
		}
		else
		{
			RefreshSlots();
		}

		GameControllerSecond.MasterChangePanel.SelectLastSelected();
	}

	/// <summary>
	/// Listener for messageRefreshed on both containers: a pending edit in either one shows the
	/// apply buttons, and no edits shows the info panel.
	/// </summary>
	public void CheckInfoPanel(SemiTrailerDragElement semiTrailerElement)
	{
		if (semiTrailerContainerShredder.CheckIsDifferentFromSaved() || semiTrailerContainerRover.CheckIsDifferentFromSaved())
		{
			DisableInfoPanel();
		}
		else
		{
			EnableInfoPanel();
		}
	}

	/// <summary>
	/// Points the first custom down-navigation target of both containers at the apply button and
	/// rebuilds navigation, so moving down from the slots reaches it; EnableInfoPanel clears the
	/// target again.
	/// </summary>
	void DisableInfoPanel()
	{
		semiTrailerButtonsPanel.SetActive(true);
		semiTrailerInfoPanel.SetActive(false);
		semiTrailerContainerShredder.CustomDownNavigationObjects[0] = semiTrailerApplyButton;
		semiTrailerContainerShredder.CreateDownRowNavigation();
		semiTrailerContainerRover.CustomDownNavigationObjects[0] = semiTrailerApplyButton;
		semiTrailerContainerRover.CreateDownRowNavigation();
	}

	void EnableInfoPanel()
	{
		semiTrailerButtonsPanel.SetActive(false);
		semiTrailerInfoPanel.SetActive(true);
		semiTrailerContainerShredder.CustomDownNavigationObjects[0] = null;
		semiTrailerContainerShredder.CreateDownRowNavigation();
		semiTrailerContainerRover.CustomDownNavigationObjects[0] = null;
		semiTrailerContainerRover.CreateDownRowNavigation();
	}

	/// <summary>
	/// True while at least one bay is null; for example, three bays holding two trailers gives
	/// true.
	/// </summary>
	public bool checkCanAddNewSemiTrailer()
	{
		if (GetHowManyTrailersInMagazine() < semiTrailersInMagazine.Count)
			return true;
		return false;
	}

	/// <summary>
	/// Stores a snapshot of a world trailer in the first free bay. It returns true whenever a bay
	/// was free, even if the type matches no branch and the bay stays null.
	/// </summary>
	public bool addNewSemiTrailer(GameObject adding)
	{
		if(checkCanAddNewSemiTrailer())
		{
			int index = GetFirstFreeIndexInTrailersInMagazine();
			SemiTrailerData sData = adding.GetComponent<SemiTrailerData>();
			if (sData.semiTrailerType == Trailer.SemiTruckType.Container)
			{
				semiTrailersInMagazine[index] = new ShredderSemiContainer(adding.GetComponent<ConteinerDataHolder>().conInvPanel.GetComponent<ContainerData>(), adding.GetComponentInChildren<ConteinerData>());
			}
			else if (sData.semiTrailerType == Trailer.SemiTruckType.Tipper)
			{
				semiTrailersInMagazine[index] = new ShredderSemiTipper(adding.GetComponentInChildren<RoverBucket>());
			}
			else if (sData.semiTrailerType == Trailer.SemiTruckType.Tank)
			{
				semiTrailersInMagazine[index] = new ShredderSemiTank(adding.GetComponentInChildren<SingleWaterDevice>());
			}
			else if (sData.semiTrailerType == Trailer.SemiTruckType.Tank3in1)
			{
				semiTrailersInMagazine[index] = new ShredderSemiTank3In1(adding.GetComponentsInChildren<SingleWaterDevice>());
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates default-constructed snapshots by type, with the same return rule as the GameObject
	/// overload.
	/// </summary>
	public bool addNewSemiTrailer(Trailer.SemiTruckType adding)
	{
		if (checkCanAddNewSemiTrailer())
		{
			int index = GetFirstFreeIndexInTrailersInMagazine();
			if (adding == Trailer.SemiTruckType.Container)
			{
				semiTrailersInMagazine[index] = new ShredderSemiContainer();
			}
			else if (adding == Trailer.SemiTruckType.Tipper)
			{
				semiTrailersInMagazine[index] = new ShredderSemiTipper();
			}
			else if (adding == Trailer.SemiTruckType.Tank)
			{
				semiTrailersInMagazine[index] = new ShredderSemiTank();
			}
			else if (adding == Trailer.SemiTruckType.Tank3in1)
			{
				semiTrailersInMagazine[index] = new ShredderSemiTank3In1();
			}
			return true;
		}
		return false;
	}
	#endregion


	/// <summary>
	/// Pushes the drop-down contents into the containers before the V23 record is built and saved
	/// under the shredder-specific key.
	/// </summary>
	public override void save()
	{
		(printerPanelInventoryDropDown as ShredderPrinterPanelInventoryDropDown).SetDataToContainers();
		ES2.Save(new ShredderPrinterES2_V23(this), "BuildingSpecificData?tag=ShredderPanel" + ID);
	}

	/// <summary>
	/// Builds the key from the building piece ID directly, which is the same string that ID
	/// returns, and reads the older ShredderPrinterES2 layout.
	/// </summary>
	protected override void LoadV20()
	{
		if (!ES2.Exists("BuildingSpecificData?tag=ShredderPanel" + bShreder.PieceVitals.BuildingPiece.ID.ToString()))
			return;
		ShredderPrinterES2 fromES2 = ES2.Load<ShredderPrinterES2>("BuildingSpecificData?tag=ShredderPanel" + bShreder.PieceVitals.BuildingPiece.ID.ToString());

		LoadPrintingQueue(fromES2);

		LoadSemiTrailers(fromES2);
	}

	protected override void LoadV21()
	{
		if (!ES2.Exists("BuildingSpecificData?tag=ShredderPanel" + ID))
			return;
		ShredderPrinterES2 fromES2 = ES2.Load<ShredderPrinterES2>("BuildingSpecificData?tag=ShredderPanel" + ID);

		LoadPrintingQueue(fromES2);

		LoadSemiTrailers(fromES2);
	}

	/// <summary>
	/// Reads the V23 record type and uses the V23 loaders, with the same key as save.
	/// </summary>
	protected override void LoadV23()
	{
		if (!ES2.Exists("BuildingSpecificData?tag=ShredderPanel" + ID))
			return;
		ShredderPrinterES2_V23 fromES2 = ES2.Load<ShredderPrinterES2_V23>("BuildingSpecificData?tag=ShredderPanel" + ID);

		LoadPrintingQueueV23(fromES2);

		LoadSemiTrailersV23(fromES2);
	}





	/// <summary>
	/// semiType codes are -1 for empty, 0 for container, 1 for tipper, 2 for tank and 3 for 3-in-1
	/// tank; semiIdRef[i] indexes the per-type arrays. For example, semiType[2]=2 and
	/// semiIdRef[2]=0 put a tank built from tankSubstance[0] and tankValue[0] in bay 2. Other codes
	/// leave the bay unchanged, and the magazine must already hold semiType.Length entries.
	/// </summary>
	private void LoadSemiTrailers(ShredderPrinterES2 fromES2)
	{
		for (int i = 0; i < fromES2.semiType.Length; i++)
		{
			switch (fromES2.semiType[i])
			{
				case -1:
					continue;
				case 0:
					semiTrailersInMagazine[i] = new ShredderSemiContainer(fromES2, i);
					break;
				case 1:
					semiTrailersInMagazine[i] = new ShredderSemiTipper(fromES2.tipperCurrAmmount, fromES2.semiIdRef[i]);
					break;
				case 2:
					semiTrailersInMagazine[i] = new ShredderSemiTank(fromES2.tankSubstance[fromES2.semiIdRef[i]], fromES2.tankValue[fromES2.semiIdRef[i]]);
					break;
				case 3:
					semiTrailersInMagazine[i] = new ShredderSemiTank3In1(fromES2.tank3in1Value, fromES2.semiIdRef[i]);
					break;
			}
		}
	}

	/// <summary>
	/// Same code mapping as LoadSemiTrailers, read from the V23 record.
	/// </summary>
	private void LoadSemiTrailersV23(ShredderPrinterES2_V23 fromES2)
	{
		for (int i = 0; i < fromES2.semiType.Length; i++)
		{
			switch (fromES2.semiType[i])
			{
				case -1:
					continue;
				case 0:
					semiTrailersInMagazine[i] = new ShredderSemiContainer(fromES2, i);
					break;
				case 1:
					semiTrailersInMagazine[i] = new ShredderSemiTipper(fromES2.tipperCurrAmmount, fromES2.semiIdRef[i]);
					break;
				case 2:
					semiTrailersInMagazine[i] = new ShredderSemiTank(fromES2.tankSubstance[fromES2.semiIdRef[i]], fromES2.tankValue[fromES2.semiIdRef[i]]);
					break;
				case 3:
					semiTrailersInMagazine[i] = new ShredderSemiTank3In1(fromES2.tank3in1Value, fromES2.semiIdRef[i]);
					break;
			}
		}
	}

	/// <summary>
	/// Removes the power listener that Awake added.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);
	}



	/// <summary>
	/// Each stored trailer is instantiated from the TrailerChanger prefab for its type, given back
	/// its state, placed at spawn child k and snapped to the terrain. Container slots are filled
	/// from the printer inventories through a cursor i over actualItemHolder; it walks
	/// itemHoldersToPrinter, then itemHoldersFromPrinter, and is shared across containers, so each
	/// container continues where the previous one stopped.
	/// </summary>
	public void basicDeathMethod()
	{
		TrailerChanger tChanger = bShreder.GetComponent<TrailerChanger>();
		GameObject spawnedObj = null;
		//first - deposit items
		int i = 0;
		List<ItemHolder> actualItemHolder = printerPanelInventoryDropDown.itemHoldersToPrinter;
		for (int k = 0; k < semiTrailersInMagazine.Count; k++)
		{
			if (semiTrailersInMagazine[k] != null)
			{
				ContainerData cDataToGetItems;
				List<ItemHolder> ihToGetItems;

				//recreate semi trailer
				switch (semiTrailersInMagazine[k].semiType)
				{
					case Trailer.SemiTruckType.Container:
						spawnedObj = UnityEngine.Object.Instantiate(tChanger.Container);
						spawnedObj.GetComponent<ConteinerDataHolder>().conInvPanel.Setup();
						cDataToGetItems = spawnedObj.GetComponent<ConteinerDataHolder>().conInvPanel.GetComponent<ContainerData>();
						((ShredderSemiContainer)semiTrailersInMagazine[k]).setToDeploying(cDataToGetItems, spawnedObj.GetComponentInChildren<ConteinerData>());

						ihToGetItems = cDataToGetItems._cointainer.GetItemHolderList();
						// Stops when the container has no more slots or the cursor has passed the
						// end of the current list.
						for (int j = 0; j < ihToGetItems.Count && i < actualItemHolder.Count; j++)
						{
							if (ihToGetItems[j].CurrentItem == null)
							{
								// Moves the cursor past empty holders, switching lists if needed,
								// before an item is taken.
								ChangeInventoryHolders(ref actualItemHolder, ref i);
								if (i >= actualItemHolder.Count)
								{
									break;
								}
								else
								{
									// Assigns the item reference to the container slot; the source
									// holder is not cleared in this method.
									ihToGetItems[j].CurrentItem = actualItemHolder[i].CurrentItem;
									i++;
									// At the end of the to-printer list the cursor restarts on the
									// from-printer list; at the end of the from-printer list
									// filling stops.
									if (i >= actualItemHolder.Count)
									{
										if (actualItemHolder != printerPanelInventoryDropDown.itemHoldersToPrinter)
										{
											break;
										}
										else
										{
											i = 0;
											actualItemHolder = printerPanelInventoryDropDown.itemHoldersFromPrinter;
										}
									}
								}
							}
						}

						// Refreshes every container slot so the UI shows the items just assigned.
						foreach (Slot item in cDataToGetItems._cointainer.DragElements)
						{
							item.Refresh();
						}
						break;
					case Trailer.SemiTruckType.Tipper:
						spawnedObj = UnityEngine.Object.Instantiate(tChanger.Keeper);
						((ShredderSemiTipper)semiTrailersInMagazine[k]).setToDeploying(spawnedObj.GetComponentInChildren<RoverBucket>());
						break;
					case Trailer.SemiTruckType.Tank:
						spawnedObj = UnityEngine.Object.Instantiate(tChanger.Tank);
						((ShredderSemiTank)semiTrailersInMagazine[k]).setToDeploying(spawnedObj.GetComponentInChildren<SingleWaterDevice>());
						break;
					case Trailer.SemiTruckType.Tank3in1:
						spawnedObj = UnityEngine.Object.Instantiate(tChanger.Tank3in1);
						((ShredderSemiTank3In1)semiTrailersInMagazine[k]).setToDeploying(spawnedObj.GetComponentsInChildren<SingleWaterDevice>());
						break;
				}
				spawnedObj.transform.position = placeToSpawnSemiTrailers.GetChild(k).position;
				spawnedObj.transform.eulerAngles = placeToSpawnSemiTrailers.GetChild(k).eulerAngles;
				spawnedObj.GetComponent<SemiTrailerData>().snapToTerrain();
			}
		}

		// Drops every remaining item at the shredder's position. The loop ends when
		// ChangeInventoryHolders runs off the from-printer list or the cursor passes its end.
		if (i < actualItemHolder.Count)
		{
			while (true)
			{
				ChangeInventoryHolders(ref actualItemHolder, ref i);
				if (i >= actualItemHolder.Count)
				{
					break;
				}
				else
				{
					InventoryController.Instance.dropItemInWorld(bShreder.transform.position, actualItemHolder[i].CurrentItem.ItemData, actualItemHolder[i].CurrentItem.CurrentInStack);
					i++;
					if (i >= actualItemHolder.Count)
					{
						if (actualItemHolder != printerPanelInventoryDropDown.itemHoldersToPrinter)
						{
							break;
						}
						else
						{
							i = 0;
							actualItemHolder = printerPanelInventoryDropDown.itemHoldersFromPrinter;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Advances holderId past empty holders, jumping from the end of the to-printer list to index 0
	/// of the from-printer list. At the end of the from-printer list it stops with holderId equal
	/// to Count, which callers check. Example: to-printer [empty, empty] and from-printer [item]
	/// leave the from-printer list at index 0. holderId must be a valid index on entry.
	/// </summary>
	private void ChangeInventoryHolders(ref List<ItemHolder> actualHolders, ref int holderId)
	{
		while (actualHolders[holderId].CurrentItem == null)
		{
			holderId++;
			if (holderId >= actualHolders.Count)
			{
				if (actualHolders == printerPanelInventoryDropDown.itemHoldersToPrinter)
				{
					holderId = 0;
					actualHolders = printerPanelInventoryDropDown.itemHoldersFromPrinter;
				}
				else
				{
					break;
				}
			}
		}
	}
}
