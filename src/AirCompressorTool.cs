/*
 * Drives a first-person air compressor that blows dirt off buildings and old bases while consuming
 * air bottles from the player's inventory. Each frame, Update raycasts, lets the player cycle
 * bottles, classifies the hit object and refreshes the progress panel. While interact is held and
 * the selected bottle has durability left, it plays sound and particles, wears the tool, and
 * drains the bottle on a timer. Bottle items live in _savableItemsList with _currentIndex
 * selecting one, and _magazineInfosList mirrors them for the helmet panel. GetMagazineInfos must
 * run after any inventory change, or the index and panel go stale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;
using Rewired;
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Row data for one bottle in the helmet's required panel. ConvertItemsListToMagazineInfos fills it
/// with the stack count plus name, the icon, the bottle's Durability as CurrAmount and a fixed
/// RequiredAmount of 100.
/// </summary>
public class MagazineInfo
{
	public Sprite Icon;

	public string Name;

	public int CurrAmount;

	public int RequiredAmount;
}

public class AirCompressorTool : FPTool
{
	/// <summary>
	/// Classification of the current raycast hit, set by CheckIsSomethingDetected and used by
	/// UpdateToolUI and ChangeDetectedObject to pick the action.
	/// </summary>
	private enum ObjectDetected
	{
		Building = 0,
		OldBase = 1,
		Ground = 2,
		None = 3
	}

	private const int AirCompressorId = 49;

	private const int Co2BottleId = 12;

	private const int O2BottleId = 11;

	[Header("AirCompressor Tool")]
	[SerializeField]
	private float cleaningFrequency = 1f;

	/// <summary>
	/// Item ids accepted as bottles; it holds the same id as Co2BottleId.
	/// </summary>
	private readonly int[] _magazineIdsArray = new int[1]
	{
		12
	};

	private readonly List<MagazineInfo> _magazineInfosList = new List<MagazineInfo>();

	private readonly List<SavableItem> _savableItemsList = new List<SavableItem>();

	/// <summary>
	/// Player raycast result, refreshed every Update; null when nothing is hit.
	/// </summary>
	private RaycastData _toolRaycast;

	private UnitVitals _buildingToClear;

	private BuildingMaterialChanger _buildingMaterialChanger;

	/// <summary>
	/// Time of the last bottle-drain tick; ConsumeMagazine fires again only once cleaningFrequency
	/// seconds have passed since it.
	/// </summary>
	private float _nextActionTime;

	private float _durationOfMassage = 10f;

	private bool _isBottleInMainInventory = true;

	public GameObject magazinePrefabModel;

	private ItemProperty.Float _currentBottleValue;

	/// <summary>
	/// Whether the bottle-switch axis was held last frame, so one press moves the selection by one
	/// and holding it does not keep cycling.
	/// </summary>
	private bool _moveClicked;

	private ObjectDetected _currentObjectDetected;

	/// <summary>
	/// Index into _savableItemsList of the selected bottle; it must stay in range whenever the list
	/// is non-empty.
	/// </summary>
	private int _currentIndex;

	/// <summary>
	/// Time the full-inventory notification last went out, used to throttle it to once per
	/// _durationOfMassage seconds.
	/// </summary>
	private float _timeOfLastMessage;

	[Header("Current Audio")]
	[SerializeField]
	private AudioSource _as;

	[SerializeField]
	private AudioClip airCompressorSoundStart;

	[SerializeField]
	private AudioClip airCompressorSoundLoop;

	[SerializeField]
	private AudioClip airCompressorSoundEnd;

	private Coroutine toolSoundStart;

	private Coroutine toolSoundEnd;

	[Header("Particles")]
	[SerializeField]
	private ParticleSystem airParticle;

	[SerializeField]
	private Transform blowingObject;

	private bool isUsing;

	private Coroutine durabilityCor;

	/// <summary>
	/// Rebuilds the bottle list from the main inventory and then the hotbar, so main inventory
	/// items come first. When startGettingFromMainInventory is false, the index moves to the last
	/// entry whose stack is a single bottle, which lets TakeOneBottle keep the just-split bottle
	/// selected when it sits in the hotbar.
	/// </summary>
	private void GetMagazineInfos(bool startGettingFromMainInventory = true)
	{
		_savableItemsList.Clear();
		int[] magazineIdsArray = _magazineIdsArray;
		for (int i = 0; i < magazineIdsArray.Length; i++)
		{
			int magazineId = magazineIdsArray[i];
			// Both containers are read whenever either holds the id, so ordering stays main
			// inventory then hotbar.
			if (InventoryController.Instance.mainInventory.HasItem(magazineId) || UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.HasItem(magazineId))
			{
				List<SavableItem> allItems = InventoryController.Instance.mainInventory.GetAllItems(magazineId);
				if (allItems.Count > 0)
				{
					_savableItemsList.AddRange(allItems);
				}
				List<SavableItem> hotbarItems = UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetAllItems(magazineId);
				if (hotbarItems.Count > 0)
				{
					_savableItemsList.AddRange(hotbarItems);
				}
			}
		}
		if (!startGettingFromMainInventory)
		{
			for (int j = 0; j < _savableItemsList.Count; j++)
			{
				if (_savableItemsList[j].CurrentInStack == 1)
				{
					_currentIndex = j;
				}
			}
		}
		ConvertItemsListToMagazineInfos();
		UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(_magazineInfosList, _currentIndex);
	}

	/// <summary>
	/// Resizes the info list to match the item list and copies each item's display fields.
	/// </summary>
	private void ConvertItemsListToMagazineInfos()
	{
		_magazineInfosList.Clear();
		for (int i = 0; i < _savableItemsList.Count; i++)
		{
			if (_magazineInfosList.Count < _savableItemsList.Count)
			{
				_magazineInfosList.Add(new MagazineInfo());
			}
			_magazineInfosList[i].Name = _savableItemsList[i].CurrentInStack + " " + _savableItemsList[i].Name;
			_magazineInfosList[i].Icon = _savableItemsList[i].ItemData.Icon;
			_magazineInfosList[i].CurrAmount = (int)_savableItemsList[i].GetPropertyValue("Durability").Float.Current;
			_magazineInfosList[i].RequiredAmount = 100;
			if (_magazineInfosList.Count > _savableItemsList.Count)
			{
				_magazineInfosList.RemoveAt(_magazineInfosList.Count - 1);
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		_as = GetComponent<AudioSource>();
		// Stops the animation, sound and particles as soon as the player starts running; Update
		// also does nothing while running.
		Player.Run.AddStartListener(StopWorkingAnimation);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// HideTool is tied to equipment changes and cancel input, and OnDisable removes both
		// subscriptions.
		GameController.LocalPlayer.EquippedItem.AddChangeListener(HideTool);
		PlayerInputHandler.OnCancel += HideTool;
		airParticle.Stop();
		blowingObject.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		// Skip everything while running or while the tool model is hidden.
		if (Player.Run.Active || !base.ToolModel.gameObject.activeSelf)
		{
			return;
		}
		_toolRaycast = Player.RaycastData.Get();
		ChangeMagazine();
		if (_toolRaycast != null)
		{
			_currentObjectDetected = CheckIsSomethingDetected();
			UpdateToolUI();
		}
		else
		{
			ResetTarget();
		}
		// A broken tool still updates targeting UI but cannot blow.
		if (toolDurability.ToolUnusable)
		{
			return;
		}
		if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interact)
		{
			// No bottles, or an empty selected bottle, stops use at once.
			if (_savableItemsList.Count == 0 || _savableItemsList[_currentIndex].GetPropertyValue("Durability").Float.Current <= 0f)
			{
				StopUsingAirCompresor();
				return;
			}
			// A selected stack of several bottles must be split so only one is consumed; with no
			// free slot for the rest, use is refused. Example: with the last message 4 seconds ago
			// and _durationOfMassage 10, only the red panel flash shows.
			if (_savableItemsList[_currentIndex].CurrentInStack > 1 && !IsPlaceInInventory())
			{
				if (Time.time > _timeOfLastMessage + _durationOfMassage)
				{
					_timeOfLastMessage = Time.time;
					MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
				}
				else
				{
					UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpAll(Color.red);
				}
				StopUsingAirCompresor();
				return;
			}
			if (_savableItemsList[_currentIndex].CurrentInStack > 1 && IsPlaceInInventory())
			{
				TakeOneBottle();
			}
			if (!isUsing)
			{
				isUsing = true;
				// Only one durability coroutine may run; its handle is cleared when it ends or is
				// stopped.
				if ((bool)toolDurability && !toolDurability.ToolUnusable && durabilityCor == null)
				{
					durabilityCor = StartCoroutine(DurabilityCorWhenUsing());
				}
			}
			PlayWorkingAnimation();
			ConsumeMagazine();
		}
		else
		{
			StopUsingAirCompresor();
		}
	}

	/// <summary>
	/// Applies tool wear once per second while isUsing stays true.
	/// </summary>
	private IEnumerator DurabilityCorWhenUsing()
	{
		while (isUsing)
		{
			yield return new WaitForSeconds(1f);
			toolDurability.ManageToolDurability(Values.ToolDurabilityValues.AIR_COMPRESSOR_DURABILITY_MULTIPLIER);
		}
		durabilityCor = null;
	}

	public override void FixedUpdate()
	{
	}

	protected override void OnDisable()
	{
		// Stop the wear coroutine before base teardown so it cannot keep ticking on a disabled
		// tool.
		if ((bool)toolDurability && durabilityCor != null)
		{
			StopCoroutine(durabilityCor);
			durabilityCor = null;
		}
		base.OnDisable();
		PlayerInputHandler.OnCancel -= HideTool;
		GameController.LocalPlayer.EquippedItem.RemoveChangeListener(HideTool);
		HideTool();
	}

	/// <summary>
	/// Checks in priority order: terrain layer counts as Ground; then a UnitVitals on the hit
	/// object or a parent with dirt above zero counts as Building; then a BuildingMaterialChanger
	/// with dirt counts as OldBase. TargetBuilding is called on any found changer, even a clean
	/// one.
	/// </summary>
	private ObjectDetected CheckIsSomethingDetected()
	{
		if (_toolRaycast.GameObject.layer == Values.LayerValue.MAPMAGIC)
		{
			return ObjectDetected.Ground;
		}
		_buildingToClear = _toolRaycast.GameObject.GetComponent<UnitVitals>();
		if (_buildingToClear == null)
		{
			_buildingToClear = _toolRaycast.GameObject.GetComponentInParent<UnitVitals>();
		}
		if ((bool)_buildingToClear && _buildingToClear.DirtLevel > 0f)
		{
			return ObjectDetected.Building;
		}
		_buildingMaterialChanger = _toolRaycast.GameObject.GetComponent<BuildingMaterialChanger>();
		if (_buildingMaterialChanger == null)
		{
			_buildingMaterialChanger = _toolRaycast.GameObject.GetComponentInParent<BuildingMaterialChanger>();
		}
		if ((bool)_buildingMaterialChanger)
		{
			_buildingMaterialChanger.TargetBuilding();
		}
		if ((bool)_buildingMaterialChanger && _buildingMaterialChanger.BiggestDirtVlalue > 0f)
		{
			return ObjectDetected.OldBase;
		}
		return ObjectDetected.None;
	}

	/// <summary>
	/// Reads the vertical axis: positive selects the previous bottle, negative the next. Panel info
	/// and the yellow highlight refresh every frame the axis is held, but the selection changes
	/// only on the first such frame.
	/// </summary>
	private void ChangeMagazine()
	{
		bool axisHeld = false;
		if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical != 0f && _savableItemsList.Count > 0)
		{
			axisHeld = true;
			if (!_moveClicked)
			{
				if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical > 0f)
				{
					SelectMagazine(isUpKey: false);
				}
				else
				{
					SelectMagazine(isUpKey: true);
				}
			}
			UpdateBottleValue();
			UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(_magazineInfosList, _currentIndex);
			UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequested(2, Color.yellow, 1f);
		}
		_moveClicked = axisHeld;
	}

	/// <summary>
	/// Cycles the index with wraparound. Example with three bottles: up from index 2 gives 0, down
	/// from index 0 gives 2.
	/// </summary>
	private void SelectMagazine(bool isUpKey)
	{
		if (isUpKey)
		{
			if (_currentIndex < _savableItemsList.Count - 1)
			{
				_currentIndex++;
			}
			else
			{
				_currentIndex = 0;
			}
		}
		else if (_currentIndex > 0)
		{
			_currentIndex--;
		}
		else
		{
			_currentIndex = _savableItemsList.Count - 1;
		}
	}

	/// <summary>
	/// Safe to call every frame when interact is not held: the wear coroutine is stopped only on
	/// the using-to-idle transition, while animation, sound and ground effect are shut off each
	/// time.
	/// </summary>
	private void StopUsingAirCompresor()
	{
		if (isUsing)
		{
			isUsing = false;
			if ((bool)toolDurability && durabilityCor != null)
			{
				StopCoroutine(durabilityCor);
				durabilityCor = null;
			}
		}
		StopWorkingAnimation();
		blowingObject.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Shows dirt progress for a dirty building or old base. Ground only drops stale targets, and
	/// None clears everything through ResetTarget.
	/// </summary>
	private void UpdateToolUI()
	{
		switch (_currentObjectDetected)
		{
		case ObjectDetected.Building:
			UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.fillImage(_buildingToClear.DirtLevel);
			UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.show();
			blowingObject.gameObject.SetActive(value: false);
			break;
		case ObjectDetected.Ground:
			_buildingToClear = null;
			_buildingMaterialChanger = null;
			break;
		case ObjectDetected.OldBase:
			UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.fillImage(_buildingMaterialChanger.BiggestDirtVlalue);
			UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.show();
			_buildingToClear = null;
			blowingObject.gameObject.SetActive(value: false);
			break;
		default:
			ResetTarget();
			break;
		}
	}

	/// <summary>
	/// Dispatches one cleaning step to the action matching the current target; None does nothing.
	/// </summary>
	private void ChangeDetectedObject()
	{
		switch (_currentObjectDetected)
		{
		case ObjectDetected.Building:
			ClearBuilding();
			break;
		case ObjectDetected.Ground:
			BlowGround();
			break;
		case ObjectDetected.OldBase:
			ClearOldBaseBuilding();
			break;
		}
	}

	/// <summary>
	/// Caches the selected bottle's Durability value, which ConsumeMagazine changes and then writes
	/// back to the item.
	/// </summary>
	private void UpdateBottleValue()
	{
		_currentBottleValue = _savableItemsList[_currentIndex].GetPropertyValue("Durability").Float;
	}

	public override void SetVisibleToolModel(bool isVisible, SavableItem item = null)
	{
		// With nothing equipped, the tool's panels are hidden before the model visibility changes.
		if (!Player.EquippedItem.Get())
		{
			HideTool();
		}
		base.SetVisibleToolModel(isVisible);
		if (isVisible && (bool)item)
		{
			StartTool(item);
		}
	}

	private void HideTool()
	{
		UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.hide();
		UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
	}

	/// <summary>
	/// Without a compressor item (id AirCompressorId) in the main inventory or hotbar, the tool
	/// deactivates itself, clears the current tool and resets the animator tool id. Otherwise it
	/// stops any particles, selects the first bottle and shows the magazine model only if a bottle
	/// exists.
	/// </summary>
	private void StartTool(SavableItem airMagazine)
	{
		if (!InventoryController.Instance.mainInventory.HasItem(AirCompressorId) && !UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.HasItem(AirCompressorId))
		{
			base.gameObject.SetActive(value: false);
			FPManager.Instance.ClearCurrentTool();
			PlayerAnimatorController.Instance.animator.SetInteger(Keys.PlayerAnimatorKeys.TOOL_ID, 0);
			return;
		}
		if (airParticle.isPlaying)
		{
			airParticle.Stop();
			InvokeParticlePlayStateChangedEvent(value: false);
		}
		_currentIndex = 0;
		GetMagazineInfos();
		if (_savableItemsList.Count > 0 && (bool)_savableItemsList[_currentIndex])
		{
			UpdateBottleValue();
			UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequested(2, Color.yellow, 1f);
			magazinePrefabModel.SetActive(value: true);
		}
		else
		{
			magazinePrefabModel.SetActive(value: false);
		}
	}

	private void BlowGround()
	{
		blowingObject.gameObject.SetActive(value: true);
	}

	private void ClearOldBaseBuilding()
	{
		// The cleaning amount scales inversely with the source's max HP, so larger sources take
		// more steps. When dirt reaches zero, the panel hides, props refresh and achievement
		// progress is added.
		_buildingMaterialChanger.CleanAll(Values.ToolsValue.AIR_COMPRESSOR_RESOURCES_SOURCE_MAXHP_FOR_CLEANING_STEP / _buildingMaterialChanger.GetResourceSourceMaxHP() * Values.ToolsValue.AIR_COMPRESSOR_CLEANING_STEP);
		if (_buildingMaterialChanger.BiggestDirtVlalue <= 0f)
		{
			UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.hide();
			_buildingMaterialChanger.GetActualPropsValue();
			_buildingMaterialChanger = null;
			UltimateSurvivalMod.GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_DE_DUST);
		}
	}

	private void ClearBuilding()
	{
		// Dirt drops by a constant divided by the building's max health times the step, so
		// sturdier buildings take more ticks to clean.
		_buildingToClear.DirtLevel -= Values.ToolsValue.AIR_COMPRESSOR_BUILDING_MAXHP_FOR_CLEANING_STEP / _buildingToClear.m_MaxHealth * Values.ToolsValue.AIR_COMPRESSOR_CLEANING_STEP;
		UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.fillImage(_buildingToClear.DirtLevel);
		if (_buildingToClear.DirtLevel <= 0f)
		{
			if ((bool)_buildingToClear.GetComponent<UltimateSurvival.Building.BuildingPiece>())
			{
				string mPieceName = _buildingToClear.GetComponent<UltimateSurvival.Building.BuildingPiece>().m_PieceName;
				// Only these two piece names raise the solar panel cleaned event.
				if (mPieceName == "SolarPanelMedium" || mPieceName == "SolarPanelSmall")
				{
					UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnSolarPanelCleaned(mPieceName);
				}
			}
			UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.hide();
			_buildingToClear.DirtLevel = 0f;
			_buildingToClear = null;
			UltimateSurvivalMod.GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_DE_DUST);
		}
	}

	/// <summary>
	/// Runs once per cleaningFrequency while blowing: it subtracts a fixed usage from the selected
	/// bottle, clamping at zero, and writes it back. It then refreshes the list and applies a
	/// cleaning step only if air remains. An emptied bottle is stacked with matching items and the
	/// selection moves to the next one.
	/// </summary>
	private void ConsumeMagazine()
	{
		if (Time.time > _nextActionTime + cleaningFrequency)
		{
			_nextActionTime = Time.time;
			_currentBottleValue.Current -= Values.ToolsValue.AIR_COMPRESSOR_BOTTLE_USAGE_FOR_CLEANING_STEP;
			if (_currentBottleValue.Current < 0f)
			{
				_currentBottleValue.Current = 0f;
			}
			_savableItemsList[_currentIndex].GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, _currentBottleValue);
			GetMagazineInfos();
			if (_currentObjectDetected != ObjectDetected.None)
			{
				if (_currentBottleValue.Current > 0f)
				{
					ChangeDetectedObject();
					MeleeAttack.Send(true);
				}
				else
				{
					StopUsingAirCompresor();
				}
			}
			if (_currentBottleValue.Current == 0f)
			{
				InventoryController.Instance.mainInventory.StackSameItems(_savableItemsList[_currentIndex]);
				SelectMagazine(isUpKey: true);
				UpdateBottleValue();
			}
		}
	}

	/// <summary>
	/// Splits a multi-bottle stack. Example: a stack of 4 becomes 3, a new item of 3 is placed in
	/// the first empty main-inventory or hotbar slot (or dropped in the world), and the original is
	/// set to 1 and kept as the bottle in use.
	/// </summary>
	private void TakeOneBottle()
	{
		_savableItemsList[_currentIndex].CurrentInStack--;
		_isBottleInMainInventory = !UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.HasItem(_savableItemsList[_currentIndex]);
		TryAddItem(_savableItemsList[_currentIndex]);
		_savableItemsList[_currentIndex].CurrentInStack = 1;
		UpdateBottleValue();
		GetMagazineInfos(_isBottleInMainInventory);
	}

	/// <summary>
	/// GetFirstEmptySlot returns -1 when full; main inventory is checked first, then the hotbar.
	/// </summary>
	private bool IsPlaceInInventory()
	{
		InventoryController.Instance.mainInventory.GetFirstEmptySlot(out var result);
		if (result == -1)
		{
			UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetFirstEmptySlot(out result);
			if (result == -1)
			{
				return false;
			}
		}
		return true;
	}

	private void TryAddItem(SavableItem item)
	{
		SavableItem savableItem = new SavableItem(item.ItemData, item.CurrentInStack);
		InventoryController.Instance.mainInventory.GetFirstEmptySlot(out var emptySlot);
		if (emptySlot == -1)
		{
			UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetFirstEmptySlot(out emptySlot);
			if (emptySlot == -1)
			{
				InventoryController.Instance.dropItemInWorld(base.transform.position, item.ItemData, item.CurrentInStack);
			}
			else
			{
				UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItemTargetSlot(savableItem, emptySlot);
			}
		}
		else
		{
			InventoryController.Instance.mainInventory.TryAddItemTargetSlot(savableItem, emptySlot);
		}
	}

	public override bool TryAttackOnce(Camera camera)
	{
		return true;
	}

	/// <summary>
	/// Each effect starts only if not already running, so this can be called every frame. Starting
	/// sound cancels a pending end sound first.
	/// </summary>
	private void PlayWorkingAnimation()
	{
		if (!PlayerAnimatorController.Instance.animator.GetBool(Keys.PlayerAnimatorKeys.WORKING))
		{
			PlayerAnimatorController.Instance.animator.SetBool(Keys.PlayerAnimatorKeys.WORKING, value: true);
		}
		if (!_as.isPlaying)
		{
			if (toolSoundEnd != null)
			{
				StopCoroutine(toolSoundEnd);
				toolSoundEnd = null;
			}
			if (toolSoundStart == null)
			{
				toolSoundStart = StartCoroutine(PlayAirSounds());
			}
		}
		if (!airParticle.isPlaying)
		{
			airParticle.Play();
			InvokeParticlePlayStateChangedEvent(value: true);
		}
	}

	private void StopWorkingAnimation()
	{
		PlayerAnimatorController.Instance.animator.SetBool(Keys.PlayerAnimatorKeys.WORKING, value: false);
		if (_as.isPlaying)
		{
			if (toolSoundStart != null)
			{
				StopCoroutine(toolSoundStart);
				toolSoundStart = null;
			}
			if (toolSoundEnd == null)
			{
				toolSoundEnd = StartCoroutine(StopPlayAirSounds());
			}
		}
		if (airParticle.isPlaying)
		{
			airParticle.Stop();
			InvokeParticlePlayStateChangedEvent(value: false);
		}
	}

	/// <summary>
	/// Plays the start clip, then switches to the looping clip 0.1 seconds before the start clip
	/// ends.
	/// </summary>
	private IEnumerator PlayAirSounds()
	{
		InvokeSoundPlayStateChangedEvent(isPlay: true, airCompressorSoundStart.name);
		_as.clip = airCompressorSoundStart;
		_as.Play();
		yield return new WaitForSeconds(_as.clip.length - 0.1f);
		_as.clip = airCompressorSoundLoop;
		_as.Play();
		_as.loop = true;
		InvokeSoundPlayStateChangedEvent(isPlay: true, airCompressorSoundLoop.name, isLooping: true);
	}

	/// <summary>
	/// Plays the end clip once without looping, then stops the source and reports that sound
	/// stopped.
	/// </summary>
	private IEnumerator StopPlayAirSounds()
	{
		InvokeSoundPlayStateChangedEvent(isPlay: true, airCompressorSoundEnd.name);
		_as.loop = false;
		_as.clip = airCompressorSoundEnd;
		_as.Play();
		yield return new WaitForSeconds(_as.clip.length);
		_as.Stop();
		InvokeSoundPlayStateChangedEvent(isPlay: false);
	}

	private void ResetTarget()
	{
		_currentObjectDetected = ObjectDetected.None;
		UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.hide();
		_buildingToClear = null;
		_buildingMaterialChanger = null;
		blowingObject.gameObject.SetActive(value: false);
	}
}
