/*
 * A hand-held seed tool that plants seeds from "seed magazine" items into free planting spots.
 * StartTool, run when the tool is shown with an item, gathers every magazine slot from the main
 * inventory and the hotbar into _slotsItemsList, and _currentIndex picks the active one. Each
 * frame Update tracks the PlaceForPlant under the player's aim and lets the vertical plants-crate
 * input cycle magazines. While interact is held, it first splits a stacked magazine so that only
 * one is spent. It then plants once the hold time passes and takes one unit from the magazine's
 * "Durability" property. An emptied magazine is removed, and StartTool rebuilds the list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class SeedTool : FPTool
	{
		/// <summary>
		/// Raised with whether a usable magazine is selected, plus that magazine's max plant stage
		/// and species name.
		/// </summary>
		public delegate void useSeedToolDelegate(bool value, int plantMaxStage, string specieName);
		[Header("Seed Tool")]
		public string currentSeedName;
		public string currentSpeciesName;
		public float currentSpeedBonus;
		public float currentSeedBonus;
		/// <summary>
		/// Read from the magazine's "PlantMaxStage" property. Values below 4 skip the
		/// CanHaveIVStage check on the spot.
		/// </summary>
		protected int currentPlantMaxStage;
		/// <summary>
		/// Seconds interact must be held on a free spot before a seed is planted, compared with a
		/// strict greater-than.
		/// </summary>
		public float speedSeeding;
		public string _activeSpeciesName;
		private string currentSpeciesTranslatedName;
		[Space(10f)]
		public GameObject magazinePrefab;
		public Animator _animator;
		[Space(10f)]
		public TextMeshProUGUI plantName;
		public Image _icon;
		public TextMeshProUGUI seedValuePercent;
		public Image _fillBar;
		private PlaceForPlant currentPlantPlace;
		/// <summary>
		/// Builds up with deltaTime only while aiming at a free spot, and is reset to zero only
		/// after a planting that leaves seeds in the magazine.
		/// </summary>
		private float currentSeedingTime;
		/// <summary>
		/// The selected magazine's "Durability" property, used as its seed count on a 0–100 scale
		/// (the fill bar shows Current / 100).
		/// </summary>
		private ItemProperty.Float currentSeedValue;
		private AudioSource _as;
		[SerializeField]
		private ParticleSystem dustParticle;
		[SerializeField]
		private ParticleSystem shootParticle;
		private RaycastData _toolRay;
		/// <summary>
		/// Together with lastAlertTime, this throttles alerts: the same alert type repeats only
		/// after 2 seconds, while a different type shows at once.
		/// </summary>
		private AlertType lastAlertType;
		private float lastAlertTime;
		public static SeedTool.useSeedToolDelegate OnUseSeedTool;
		private const int SeedToolId = 39;
		private const int SeedMagazineTomatoId = 40;
		private const int SeedMagazineAppleId = 41;
		private const int SeedMagazineBeetrootId = 42;
		private const int SeedMagazinePotatoId = 43;
		private const int SeedMagazineCornId = 44;
		private const int SeedMagazineCabbageId = 50;
		private const int SeedMagazineLettuceId = 51;
		private const int SeedMagazineOxytreeId = 52;
		private const int SeedMagazinePepperId = 53;
		private const int SeedMagazinePoplarId = 54;
		private const int SeedMagazinePumpkinId = 55;
		private const int SeedMagazineSpruceId = 56;
		/// <summary>
		/// The order of this array sets the order of magazines in the list, and so the order in
		/// which they are cycled.
		/// </summary>
		private readonly int[] _magazineIdsArray = new int[]{SeedMagazineTomatoId, SeedMagazineAppleId, SeedMagazineBeetrootId,
			SeedMagazineCornId, SeedMagazinePotatoId, SeedMagazineCabbageId, SeedMagazineLettuceId, SeedMagazineOxytreeId,
			SeedMagazinePepperId, SeedMagazinePoplarId, SeedMagazinePumpkinId, SeedMagazineSpruceId};
		/// <summary>
		/// Holds whether the axis was held on the previous frame, so holding it moves the selection
		/// only once.
		/// </summary>
		private bool _moveClicked;
		private readonly List<MagazineInfo> _magazineInfosList = new List<MagazineInfo>();
		private readonly List<Slot> _slotsItemsList = new List<Slot>();
		/// <summary>
		/// Index into both _slotsItemsList and _magazineInfosList, which are kept the same length.
		/// </summary>
		private int _currentIndex;
		protected override void Awake()
		{
			base.Awake();
			this.DisableMagazine();
		}
		protected override void Start()
		{
			base.Start();
			_as = GetComponent<AudioSource>();
			if (_as != null)
			{
				_as.enabled = false;
			}
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			// Changing the equipped item or pressing cancel hides the tool. OnDisable removes both
			// listeners.
			GameController.LocalPlayer.EquippedItem.AddChangeListener(HideTool);
			PlayerInputHandler.OnCancel += HideTool;
		}
		/// <summary>
		/// Overridden empty so that the base tool's per-physics-step behaviour does not run.
		/// </summary>
		public override void FixedUpdate()
		{
		}
		private void Update()
		{
			_toolRay = Player.RaycastData.Get();
			// An unusable tool returns before magazine switching and planting, so the animator and
			// sound keep whatever state they had.
			if(toolDurability
				&& toolDurability.ToolUnusable)
			{
				return;
			}
			this.ChangeMagazine();
			if (_toolRay != null)
			{
				// Only a PlaceForPlant on the hit object itself counts. Any other hit, or no hit,
				// clears the target.
				PlaceForPlant componentInParent = _toolRay.GameObject.GetComponent<PlaceForPlant>();
				if (componentInParent)
				{
					if (currentPlantPlace != componentInParent)
					{
						currentPlantPlace = componentInParent;
					}
				} else
                {
					currentPlantPlace = null;
				}
			} else
            {
				currentPlantPlace = null;
			}
			if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interact)
			{
				// With no magazines or an empty selected slot, interact does nothing, not even the
				// animation or sound.
				if (_slotsItemsList.Count == 0
					|| !_slotsItemsList[_currentIndex].CurrentItem)
				{
					return;
				}
				// A stacked magazine is split first, leaving one in the selected slot. Planting
				// can start from the next frame on.
				if(_slotsItemsList[_currentIndex].CurrentItem.CurrentInStack > 1)
				{
					TakeOneSeedMagazine();
					return;
				}
				else if (currentPlantPlace != null
					&& !currentPlantPlace.IsOccupyPlace())
				{
					currentSeedingTime += UnityEngine.Time.deltaTime;
					if (currentSeedingTime > speedSeeding)
					{
						// The checks run in this order: seeds left, container soil, species match,
						// then stage-IV support. Each failed check except the last posts a
						// throttled alert; a failed stage check is silent.
						if (currentSeedValue.Current > 0f)
						{
							if (currentPlantPlace.parentPlantsContainer.CanSustainPlant())
							{
								// An empty species on the container accepts any seed. Otherwise
								// the magazine's "GHSpecies" must match the container's species
								// exactly.
								if (currentPlantPlace.parentPlantsContainer.mySpecieName == ""
									|| currentPlantPlace.parentPlantsContainer.mySpecieName == _slotsItemsList[_currentIndex].CurrentItem.GetPropertyValue("GHSpecies").String)
								{
									if (currentPlantMaxStage < 4
										|| currentPlantPlace.CanHaveIVStage())
									{
										if (toolDurability)
										{
											toolDurability.ManageToolDurability(Values.ToolDurabilityValues.SEED_TOOL_DURABILITY_MULTIPLIER);
										}
										// Uses the seed values cached by UpdateSeedToolUI for the
										// selected magazine.
										currentPlantPlace.Seat(currentSeedName, currentSpeciesName, currentSpeedBonus, currentSeedBonus, currentPlantMaxStage);
										this.PlaySeatEffects(currentPlantPlace.transform.position);
										this.UpdateAchievement();
										// Each plant costs one unit, so a magazine at 100 plants
										// 100 times.
										currentSeedValue.Current -= 1f;
										if (currentSeedValue.Current > 0f)
										{
											// Writes the reduced count back onto the item,
											// refreshes the display and the magazine panel, and
											// restarts the hold timer.
											_slotsItemsList[_currentIndex].CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, currentSeedValue);
											CalculateSeeds();
											this.GetMagazineInfos();
											currentSeedingTime = 0f;
										} else
                                        {
											// An emptied magazine is taken off its stack, and
											// StartTool reselects among what remains.
											TryRemoveItem(_currentIndex);
										}
									}
								}
								else if(this.lastAlertType != AlertType.NotsameType || (this.lastAlertTime + 2.0f) < Time.time)
								{
									this.lastAlertType = AlertType.NotsameType;
									this.lastAlertTime = Time.time;
									MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotsameTypeToPlant), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
								}
							}
							else if (this.lastAlertType != AlertType.NotEnoughSoil || (this.lastAlertTime + 2.0f) < Time.time)
							{
								this.lastAlertType = AlertType.NotEnoughSoil;
								this.lastAlertTime = Time.time;
								MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotEnoughSoilToPlant), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
							}
						}
                        else if (this.lastAlertType != AlertType.NotEnoughSeeds || (this.lastAlertTime + 2.0f) < Time.time)
                        {
                            this.lastAlertType = AlertType.NotEnoughSeeds;
                            this.lastAlertTime = Time.time;
                            MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotEnoughSeeds), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
                        }
                    }
				}
				// The animation and tool sound run whenever interact is held and a magazine is
				// selected, even with no spot targeted.
				if (!_animator.enabled)
				{
					_animator.enabled = true;
				}
				if (!_as.isPlaying)
				{
					MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, 14);
					InvokeSoundPlayStateChangedEvent(true, MonoSingleton<SoundManager>.Instance.toolsClips[14].name, false);
					return;
				}
			}
            else
            {
				// Releasing interact stops the animation and any playing tool sound.
				if (_animator.enabled)
				{
					_animator.enabled = false;
				}
				if (_as.isPlaying)
				{
					_as.Stop();
					InvokeSoundPlayStateChangedEvent(false, "");
				}
			}
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			// Tells listeners the tool is no longer in use before it unsubscribes from input and
			// equipment changes.
			this.NotifyOnUseSeedTool(false);
			PlayerInputHandler.OnCancel -= HideTool;
			GameController.LocalPlayer.EquippedItem.RemoveChangeListener(HideTool);
		}
		public override void SetVisibleToolModel(bool isVisible, SavableItem item = null)
		{
			base.SetVisibleToolModel(isVisible);
			// The tool is set up only when it is shown together with an item.
			if(isVisible
				&& item)
            {
				this.StartTool();
			}
		}
		private void HideTool()
		{
			this.NotifyOnUseSeedTool(false);
			this.DisableMagazine();
		}
		private void NotifyOnUseSeedTool(bool b)
		{
			// Skipped when nothing is subscribed.
			if (SeedTool.OnUseSeedTool != null)
			{
				SeedTool.OnUseSeedTool(b, currentPlantMaxStage, currentSpeciesName);
			}
		}
		/// <summary>
		/// With targetItemId set, the smallest stack of that item id is selected. With the default
		/// -1, selection starts at index 0.
		/// </summary>
		public void StartTool(int targetItemId = -1)
		{
			var controller = MonoSingleton<InventoryController>.Instance;
			var hotBar = UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer;
            // Without a seed tool in the inventory or the hotbar, the tool turns itself off,
            // clears the current tool and resets the animator's tool id to 0.
            if(!controller.mainInventory.HasItem(SeedToolId)
				&& !hotBar.HasItem(SeedToolId))
            {
				this.gameObject.SetActive(false);
				FPManager.Instance.ClearCurrentTool();
				PlayerAnimatorController.Instance.animator.SetInteger(Evlemex.OccupyMars.Utils.Keys.Keys.PlayerAnimatorKeys.TOOL_ID, 0);
				return;
            }
			// Reset before the rebuild. GetMagazineInfos may then move it to a target item.
			this._currentIndex = 0;
			this.GetMagazineInfos(targetItemId);
			if (this._slotsItemsList.Count > 0)
			{
				this.CalculateSeeds();
				UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.LightUpRequested(2, Color.yellow, 1.0f);
				this.UpdateSeedToolUI();
				this.magazinePrefab.SetActive(true);
			}
			else
			{
				// With no magazines the magazine model is hidden, and listeners are not notified.
				this.magazinePrefab.SetActive(false);
			}
		}
		private void UpdateSeedToolUI()
		{
			// Needs a valid index, an item in the slot and a "GHSeedName" property. If any is
			// missing, listeners hear that the tool is not usable.
			if(this._slotsItemsList.Count > this._currentIndex
				&& this._slotsItemsList[this._currentIndex].CurrentItem
				&& this._slotsItemsList[this._currentIndex].CurrentItem.HasProperty("GHSeedName"))
			{
				currentSeedName = this._slotsItemsList[this._currentIndex].CurrentItem.GetPropertyValue("GHSeedName").String;
				currentSpeciesName = this._slotsItemsList[this._currentIndex].CurrentItem.GetPropertyValue("GHSpecies").String;
				currentSeedBonus = this._slotsItemsList[this._currentIndex].CurrentItem.GetPropertyValue("GHSeedsBonus").Float.Current;
				currentSpeedBonus = this._slotsItemsList[this._currentIndex].CurrentItem.GetPropertyValue("GHSpeedBonus").Float.Current;
				currentPlantMaxStage = this._slotsItemsList[this._currentIndex].CurrentItem.GetPropertyValue("PlantMaxStage").Int.Current;
				ItemData itemData;
				// The species name must name an item in the database, for its icon, and also a
				// KeyTranslation member, since Enum.Parse throws on an unknown name.
				MonoSingleton<InventoryController>.Instance.Database.FindItemByName(currentSpeciesName, out itemData);
				this._icon.sprite = itemData.Icon;
				this.currentSpeciesTranslatedName = Language.Get((KeyTranslation)Enum.Parse(typeof(KeyTranslation), currentSpeciesName));
				this.plantName.SetText(this.currentSpeciesTranslatedName, true);
				this.NotifyOnUseSeedTool(true);
				return;
			}
            this.NotifyOnUseSeedTool(false);
		}
		/// <summary>
		/// Shows the selected magazine's count as text and as a fill: a count of 37 gives "37" and
		/// a fill of 0.37.
		/// </summary>
		private void CalculateSeeds()
		{
			// An index past the list shows 0 and an empty bar.
			if (this._slotsItemsList.Count > this._currentIndex)
			{
				this.currentSeedValue = this._slotsItemsList[this._currentIndex].CurrentItem.GetPropertyValue("Durability").Float;
				this.seedValuePercent.text = this.currentSeedValue.Current.ToString();
				this._fillBar.fillAmount = this.currentSeedValue.Current / 100f;
				return;
			}
			this.seedValuePercent.text = "0";
			this._fillBar.fillAmount = 0f;
		}
		private void DisableMagazine()
		{
			this.currentSeedValue.Current = 0f;
		}
		private void PlaySeatEffects(Vector3 placePos)
		{
			MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, 14);
			InvokeSoundPlayStateChangedEvent(true, MonoSingleton<SoundManager>.Instance.toolsClips[14].name, false);
			this.shootParticle.Play();
			this.dustParticle.transform.position = placePos;
			this.dustParticle.Play();
			this.InvokeParticlePlayStateChangedEvent(true);
		}
		private void UpdateAchievement()
		{
			UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_BOTANY_POWERS);
			UltimateSurvivalMod.GameControllerSecond.Achievements.AddProgress(Achievement.NEW_ACHIEVEMENT_GARDENER);
		}
		/// <summary>
		/// Rebuilds the slot list from scratch. For each magazine id, main inventory slots are
		/// added first, then hotbar slots. The list then feeds the panel infos and the selection.
		/// </summary>
		private void GetMagazineInfos(int targetItemId = -1, Slot lastSlot = null)
		{
			this._slotsItemsList.Clear();
			foreach (int id in this._magazineIdsArray)
			{
				if (MonoSingleton<InventoryController>.Instance.mainInventory.HasItem(id)
					|| UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.HasItem(id))
				{
					List<Slot> inventorySlots = MonoSingleton<InventoryController>.Instance.mainInventory.GetSlotsWithItem(id);
					if (inventorySlots.Count > 0)
					{
						this._slotsItemsList.AddRange(inventorySlots);
					}
					List<Slot> hotbarSlots = UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetSlotsWithItem(id);
					if (hotbarSlots.Count > 0)
					{
						this._slotsItemsList.AddRange(hotbarSlots);
					}
				}
			}
			this.ConvertItemsListToMagazineInfos();
			if(targetItemId != -1)
            {
				// Picks the smallest stack of the target id. Ties keep the earliest slot because
				// the test is strict.
				int minInStack = int.MaxValue;
                for (int i = 0; i < this._slotsItemsList.Count; i++)
                {
					if(this._slotsItemsList[i].CurrentItem.Id == targetItemId
						&& this._slotsItemsList[i].CurrentItem.CurrentInStack < minInStack)
                    {
						this._currentIndex = i;
						minInStack = this._slotsItemsList[i].CurrentItem.CurrentInStack;
					}
                }
            }
			// Runs after the target-id search, so a matching lastSlot takes precedence. If no slot
			// matches, the index stays as it was.
			if (lastSlot)
            {
                for (int i = 0; i < this._slotsItemsList.Count; i++)
                {
					if(this._slotsItemsList[i] == lastSlot)
                    {
						this._currentIndex = i;
					}
                }
            }
			UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(this._magazineInfosList, this._currentIndex);
		}
		/// <summary>
		/// Builds one panel entry per slot, at the same index.
		/// </summary>
		private void ConvertItemsListToMagazineInfos()
		{
			this._magazineInfosList.Clear();
			for (int i = 0; i < this._slotsItemsList.Count; i++)
			{
				if (this._magazineInfosList.Count < this._slotsItemsList.Count)
				{
					this._magazineInfosList.Add(new MagazineInfo());
				}
				// The label is the stack count followed by the translated species, e.g. a stack of
				// 3 gives "3 " and then the species name.
				this._magazineInfosList[i].Name = $"{this._slotsItemsList[i].CurrentItem.CurrentInStack.ToString()} {Language.Get((KeyTranslation)Enum.Parse(typeof(KeyTranslation), this._slotsItemsList[i].CurrentItem.GetPropertyValue("GHSpecies").String))}";
				this._magazineInfosList[i].Icon = this._slotsItemsList[i].CurrentItem.ItemData.Icon;
				// The cast truncates, so 37.9 shows as 37. RequiredAmount 100 matches the 0–100
				// scale.
				this._magazineInfosList[i].CurrAmount = (int)this._slotsItemsList[i].CurrentItem.GetPropertyValue("Durability").Float.Current;
				this._magazineInfosList[i].RequiredAmount = 100;
				if (this._magazineInfosList.Count > this._slotsItemsList.Count)
				{
					this._magazineInfosList.RemoveAt(this._magazineInfosList.Count - 1);
				}
			}
		}
		/// <summary>
		/// The selection changes only on the first frame the axis is non-zero. A positive value
		/// selects the previous magazine and a negative one the next. While the axis is held, the
		/// display is refreshed every frame.
		/// </summary>
		private void ChangeMagazine()
		{
			bool isClicked = false;
			if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical != 0f)
			{
				isClicked = true;
				if (!this._moveClicked)
				{
					if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical > 0f)
					{
						this.SelectMagazine(false);
					}
					else
					{
						this.SelectMagazine(true);
					}
				}
				this.CalculateSeeds();
                this.UpdateSeedToolUI();
				UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(this._magazineInfosList, this._currentIndex);
			}
			this._moveClicked = isClicked;
		}
		/// <summary>
		/// The selection wraps around. With 3 magazines, moving up from index 2 gives 0 and moving
		/// down from 0 gives 2. An empty list stays at 0.
		/// </summary>
		private void SelectMagazine(bool isUpKey)
		{
			if (isUpKey)
			{
				if (this._currentIndex < this._slotsItemsList.Count - 1)
				{
					this._currentIndex++;
				}
				else
				{
					this._currentIndex = 0;
				}
			}
			else if (this._currentIndex > 0)
			{
				this._currentIndex--;
			}
			else
			{
				this._currentIndex = ((this._slotsItemsList.Count > 0) ? (this._slotsItemsList.Count - 1) : 0);
			}
		}
		/// <summary>
		/// Puts the item in the first empty main inventory slot, otherwise in the first empty
		/// hotbar slot, otherwise drops the whole stack in the world at the tool's position.
		/// </summary>
		private void TryAddItem(SavableItem item)
		{
			int slotIndex;
			if (MonoSingleton<InventoryController>.Instance.mainInventory.GetFirstEmptySlot(out slotIndex) == null)
			{
				if (UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.GetFirstEmptySlot(out slotIndex) == null)
				{
					MonoSingleton<InventoryController>.Instance.dropItemInWorld(base.transform.position, item.ItemData, item.CurrentInStack, false, null);
					return;
				}
				UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItemTargetSlot(item, slotIndex);
				return;
			}
			else
			{
				MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItemTargetSlot(item, slotIndex);
			}
		}
		/// <summary>
		/// Reads the id before removing, because the slot may be empty afterwards. Restarting with
		/// that id moves the selection to the smallest remaining stack of the same magazine.
		/// </summary>
		private void TryRemoveItem(int index)
		{
			int tmpItemId = this._slotsItemsList[index].CurrentItem.Id;
			int removedCount;
			this._slotsItemsList[index].ItemHolder.RemoveFromStack(1, out removedCount);
			this.StartTool(tmpItemId);
		}
		/// <summary>
		/// Splits the selected stack: a stack of 5 becomes a new item of 4 with the same property
		/// values, which goes elsewhere or is dropped, and 1 left in the selected slot.
		/// </summary>
		private void TakeOneSeedMagazine()
		{
			this.TryAddItem(new SavableItem(
				this._slotsItemsList[_currentIndex].CurrentItem.ItemData, this._slotsItemsList[_currentIndex].CurrentItem.CurrentInStack - 1,
				this._slotsItemsList[_currentIndex].CurrentItem.CurrentPropertyValues));
			this._slotsItemsList[_currentIndex].CurrentItem.CurrentInStack = 1;
			this.CalculateSeeds();
			// Passing the slot keeps the selection on the same magazine after the rebuild.
			this.GetMagazineInfos(-1, this._slotsItemsList[_currentIndex]);
		}
	}
}
