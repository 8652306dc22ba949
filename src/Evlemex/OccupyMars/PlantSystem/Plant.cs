/*
 * A plant sitting in a greenhouse slot (`parentPlace`). It builds its `SavableItem` from the item
 * database in `InitAwake`, and `SetPlantProperties` then copies that item's properties into
 * fields, so `SetPlantProperties` must run after `InitAwake`. `UpdatePlant` turns growing
 * conditions into a growth increment and passes it to `grow`. `grow` either stores the new growth
 * value or, at the range maximum, swaps this object for the next-stage plant created through the
 * slot. Picking the plant up writes its live state back into `ItemToAdd`, drops that item as a
 * dragable object, and frees the slot through `ResetPlantPlace`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Notification;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvival.CameraSystem;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class Plant : InteractableObject, IObjectInterior
    {
        [Header("Plant")]
        [SerializeField]
        protected string m_DefaultItem;
        public Animator anim;
        public PlaceForPlant parentPlace;
        protected Vector3 playerPositionOnStartInteract;
        InteriorsToChange interiorsToChange;


        /// <summary>
        /// Renderers whose `_WitheredProgress` shader value `ChangeWitheringState` drives from the
        /// durability fraction.
        /// </summary>
        public List<MeshRenderer> witheredMaterial = new List<MeshRenderer>();
        public List<SkinnedMeshRenderer> witheredMaterialMesh = new List<SkinnedMeshRenderer>();

        //dane roslinki
        public float defaultDurability;
        /// <summary>
        /// Write this through `setDurability` so the withered look is refreshed along with it.
        /// </summary>
        protected float durability;

        public string nextStageName;
        public string speciesName;
        public float timeToGrow;
        public ItemProperty.FloatRange growStatusFloatRange;
        /// <summary>
        /// Growth added per update at conditions factor 1, before modifiers. It is derived in
        /// `SetPlantProperties`.
        /// </summary>
        protected float normalGrowValue;

        public float grainBonus;
        public float seedsBonus;
        public float speedBonus;

        public float water;
        public float nitrogen;
        public float power;

        public int defaultFruitCount;
        public int fruitCount;
        public float oxygenProduction;

        /// <summary>
        /// `plantMaxStage` is read from the item. `plantCurrentStage` is counted back from it by
        /// `GetCurrentPlantStage`.
        /// </summary>
        protected int plantMaxStage;
        protected int plantCurrentStage;

        FasterGrowFeature fasterGrowFeature;
        Action OnInteractionEnd;
        /// <summary>
        /// Set by the first `InitAwake` call, so later calls do nothing.
        /// </summary>
        protected bool awakeInitialized;

        public SavableItem ItemToAdd { get; set; }

        public int PlantMaxStage => plantMaxStage;
        public int PlantCurrentStage => plantCurrentStage;

        /// <summary>
        /// Needs `ItemToAdd` to be set by `InitAwake` first. Optional properties fall back to
        /// defaults: the fruit count becomes -1 and oxygen production becomes 0. The growth step
        /// divides the status range by `timeToGrow` times 6. For example, `timeToGrow` 10 and a
        /// range of 0 to 100 give (1/60)·100 ≈ 1.667 per update.
        /// </summary>
        public virtual void SetPlantProperties()
        {
            defaultDurability = ItemToAdd.GetPropertyValue("Durability").Float.Default;
            setDurability(defaultDurability);

            if (ItemToAdd.HasProperty("GHFruitCount"))
                defaultFruitCount = ItemToAdd.GetPropertyValue("GHFruitCount").Int.Current;
            else defaultFruitCount = -1;
            fruitCount = defaultFruitCount;

            if (ItemToAdd.HasProperty("GHO2Production"))
                oxygenProduction = ItemToAdd.GetPropertyValue("GHO2Production").Float.Current;
            else
                oxygenProduction = 0f;

            nextStageName = ItemToAdd.GetPropertyValue("GHNextStage").String;
            speciesName = ItemToAdd.GetPropertyValue("GHSpecies").String;

            plantMaxStage = ItemToAdd.GetPropertyValue("PlantMaxStage").Int.Current;

            timeToGrow = ItemToAdd.GetPropertyValue("GHTimeToGrow").Float.Current;
            growStatusFloatRange = ItemToAdd.GetPropertyValue("GHGrowStatus").FloatRange;
            water = ItemToAdd.GetPropertyValue("GHWater").Float.Current;
            nitrogen = ItemToAdd.GetPropertyValue("GHNitrogen").Float.Current;
            power = ItemToAdd.GetPropertyValue("GHLight").Float.Current;

            normalGrowValue =
                (1f / (timeToGrow * 6f)) *
                (growStatusFloatRange.Max - growStatusFloatRange.Min);
            // Runs last because it reads `plantMaxStage` and `nextStageName`, which are assigned
            // above.
            plantCurrentStage = GetCurrentPlantStage();
        }

        /// <summary>
        /// The three bonuses are not read from the item here. They are taken from the caller after
        /// the base setup runs.
        /// </summary>
        public void SetPlantProperties(float _seedsBonus, float _speedBonus, float _grainBonus)
        {
            SetPlantProperties();

            seedsBonus = _seedsBonus;
            speedBonus = _speedBonus;
            grainBonus = _grainBonus;
        }

        /// <summary>
        /// Copies the live growth range, bonuses and durability back into the item so the dropped
        /// or stored item carries this plant's state. Each float is read from the item, has
        /// `Current` changed, and is written back with `SetValue`. The stack is forced to 1.
        /// </summary>
        public virtual void SetPlantPropertiesToSavableItem()
        {
            ItemToAdd.GetPropertyValue("GHGrowStatus").SetValue(ItemProperty.Type.FloatRange, growStatusFloatRange);

            ItemProperty.Float GHSeedsBonus = ItemToAdd.GetPropertyValue("GHSeedsBonus").Float;
            GHSeedsBonus.Current = seedsBonus;
            ItemToAdd.GetPropertyValue("GHSeedsBonus").SetValue(ItemProperty.Type.Float, GHSeedsBonus);

            ItemProperty.Float GHSpeedBonus = ItemToAdd.GetPropertyValue("GHSpeedBonus").Float;
            GHSpeedBonus.Current = speedBonus;
            ItemToAdd.GetPropertyValue("GHSpeedBonus").SetValue(ItemProperty.Type.Float, GHSpeedBonus);

            ItemProperty.Float GHGrainBonus = ItemToAdd.GetPropertyValue("GHGrainBonus").Float;
            GHGrainBonus.Current = grainBonus;
            ItemToAdd.GetPropertyValue("GHGrainBonus").SetValue(ItemProperty.Type.Float, GHGrainBonus);

            ItemProperty.Float dura = ItemToAdd.GetPropertyValue("Durability").Float;
            dura.Current = getDurability();
            ItemToAdd.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, dura);

            // The string produced by `GHManager.howManyUpdates` is saved as the item's
            // `UpdateDate`.
            GHManager.howManyUpdates("", out string val);
            ItemToAdd.GetPropertyValue("UpdateDate").SetValue(ItemProperty.Type.String, val);

            ItemToAdd.CurrentInStack = 1;
        }

        public void setDurability(float value)
        {
            durability = value;
            ChangeWitheringState();
        }

        /// <summary>
        /// Visuals change only when there is no slot or the first room's interior is active. The
        /// shader value is 1 minus the durability fraction: durability 30 of 120 gives 0.75. A
        /// renderer with a single material has it set directly. With several materials, only those
        /// that expose the property are set.
        /// </summary>
        public void ChangeWitheringState()
        {
            if (!parentPlace || parentPlace.parentPlantsContainer.plantController.PieceParameters.RoomHandler.Rooms[0].InsidesActive)
            {
                foreach (MeshRenderer item in witheredMaterial)
                {
                    if (item.materials.Length == 1)
                    {
                        item.material.SetFloat("_WitheredProgress", 1 - (durability / defaultDurability));
                        continue;
                    }

                    for (int i = 0; i < item.materials.Length; i++)
                    {
                        if (item.materials[i].HasProperty("_WitheredProgress"))
                            item.materials[i].SetFloat("_WitheredProgress", 1 - (durability / defaultDurability));
                    }
                }
                foreach (SkinnedMeshRenderer item in witheredMaterialMesh)
                {
                    if (item.materials.Length == 1)
                    {
                        item.material.SetFloat("_WitheredProgress", 1 - (durability / defaultDurability));
                        continue;
                    }

                    for (int i = 0; i < item.materials.Length; i++)
                    {
                        if (item.materials[i].HasProperty("_WitheredProgress"))
                            item.materials[i].SetFloat("_WitheredProgress", 1 - (durability / defaultDurability));
                    }
                }
            }
        }

        public float getDurability()
        {
            return durability;
        }

        public void Awake()
        {
            InitAwake();
        }
        /// <summary>
        /// Callable before `Awake`; the flag keeps it from running twice. `ItemToAdd` stays null if
        /// there is no database or the name is not found.
        /// </summary>
        public void InitAwake()
        {
            if (awakeInitialized) return;
            awakeInitialized = true;

            ItemDatabase database = InventoryController.Instance.Database;

            ItemData item;
            if (database && database.FindItemByName(m_DefaultItem, out item))
            {
                ItemToAdd = new SavableItem(item, 1);
            }
        }

        protected void Start()
        {
            // May find no feature. `UpdatePlant` checks for that before applying the multiplier.
            fasterGrowFeature = UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<FasterGrowFeature>();

            changeAnimState();
        }

        /// <summary>
        /// Ignored while the player is dragging something. The base call always receives `true`.
        /// The name and durability panel appears only with empty hands or a Welder equipped, and
        /// only if the plant sits in a slot.
        /// </summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (UltimateSurvival.GameController.LocalPlayer.DragObject.Active ||
                UltimateSurvival.GameController.LocalPlayer.DragObjectAnimation.Active) return;

            base.OnRaycastStart(player, true);
            if (parentPlace)
            {
                if (player.EquippedItem.Get() == null || player.EquippedItem.Get().Name == "Welder")
                    ShowCrosshair(allowInteraction);
            }
        }
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (UltimateSurvival.GameController.LocalPlayer.DragObject.Active ||
                UltimateSurvival.GameController.LocalPlayer.DragObjectAnimation.Active) return;

            base.OnRaycastUpdate(player, true);
            if (parentPlace)
            {
                if (player.EquippedItem.Get() == null || player.EquippedItem.Get().Name == "Welder")
                    ShowCrosshair(allowInteraction);
            }
            // Overwrites, every frame, the name text that `ShowCrosshair` sets, so the pick-up
            // prompt is what stays visible.
            UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.PickUp));
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            MonoSingleton<ProgressPanel>.Instance.hide();

            UltimateSurvival.GameController.Crossair.listOfMessages[0].Toggle(false, false);
            UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText(string.Empty);
        }

        /// <summary>
        /// Pick-up needs empty hands, no selected dragable, and a slot. The plant's state is saved
        /// into the item, and the item is spawned as a dragable 0.025 above the plant, flat. It is
        /// then handed to the drag system as the current interactable and pickable, and its own
        /// `OnInteract` starts the drag.
        /// </summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (UltimateSurvival.GameController.LocalPlayer.DragObject.Active ||
                UltimateSurvival.GameController.LocalPlayer.DragObjectAnimation.Active) return;

            if (player.EquippedItem.Get() != null || UltimateSurvival.GameController.LocalPlayer.SelectedDragableObject.Get() != null || !parentPlace) return;

            UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceClips, 5);

            Debug.Log("Interakcja Z PLANTEM");
            playerPositionOnStartInteract = UltimateSurvival.GameController.LocalPlayer.transform.position;
            SetPlantPropertiesToSavableItem();

            GameObject drop = InventoryController.Instance.Try_DropItemGameObj(
                ItemToAdd,
                null,
                1f,
                false);

            if (drop)
            {
                DragableObject dragable = drop.GetComponent<DragableObject>();
                if (dragable)
                {
                    Vector3 pos = gameObject.transform.position;
                    pos.y += 0.025f;
                    dragable.transform.position = pos;
                    dragable.transform.eulerAngles = new Vector3(0, 0, 0); //start rotation should be flat
                    dragable.SetObjectSize();
                    PlayerAnimatorController.Instance.SetDragType(dragable.GetDragId());
                    UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.RaycastManager.ForceSetLastInteractableObject(dragable);
                    if (dragable is IPickable) UltimateSurvival.GameController.LocalPlayer.SelectedPickable.Set(dragable as IPickable);

                    dragable.OnInteract(player);
                }
                UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                // Fires only if the drop succeeded. If it fails, the plant stays in its slot.
                ResetPlantPlace();
                //HAS TO BE THE LAST CALL BECAUSE PLANTSCONTAINER.LIST.REMOVE(THIS)
            }
        }

        bool CheckCanBeAdded => InventoryController.Instance.mainInventory.CheckCanBeAdded(ItemToAdd) ||
                                InventoryController.Instance.hotbar.m_HotbarContainer.CheckCanBeAdded(ItemToAdd);

        /// <summary>
        /// Spawns a temporary drop only to run its `doOnTimeEnd`. If that reports success, the
        /// plant is removed from the slot. The temporary object is destroyed whether or not it
        /// succeeded.
        /// </summary>
        public override void OnInteractEnd(PlayerEventHandler player)
        {
            SetPlantPropertiesToSavableItem();
            GameObject drop = InventoryController.Instance.Try_DropItemGameObj(
                ItemToAdd,
                null,
                1f,
                false);
            if (drop)
            {
                DragableObject dragable = drop.GetComponent<DragableObject>();
                if (dragable)
                {
                    drop.SetActive(false);
                    if (dragable.doOnTimeEnd(player))
                    {
                        UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                        ResetPlantPlace();
                    }
                    Destroy(drop);
                }
            }
        }

        /// <summary>
        /// Adds the item straight into the main inventory. On success it notifies, hides the
        /// progress panel and frees the slot.
        /// </summary>
        protected virtual void doOnTimeEnd()
        {
            UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceClips, 5);

            ItemContainer inventory = InventoryController.Instance.mainInventory;
            SetPlantPropertiesToSavableItem();
            if (inventory.TryAddItem(ItemToAdd))
            {
                UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(ItemToAdd.ItemData, ItemToAdd.CurrentInStack), Values.NotificationValue.LOW_PRIORITY);
                UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.hide();
                UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnPlantRemoved(speciesName, parentPlace.parentPlantsContainer.getTypeName());
                ResetPlantPlace();
                //HAS TO BE THE LAST CALL BECAUSE PLANTSCONTAINER.LIST.REMOVE(THIS)
            }
            else
            {
                // Throttles the full-inventory alert to once per 2 seconds. With the last alert at
                // 10.0, nothing is shown at 11.5, and a new alert appears at 12.1.
                if (NotificationController.Instance.LastFullInventoryMessageTime + 2 < Time.time)
                {
                    NotificationController.Instance.LastFullInventoryMessageTime = Time.time;
                    UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[38]);
                    NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red);
                }
            }
        }

        /// <summary>
        /// Runs under the same visibility check as `ChangeWitheringState`. The coroutine is started
        /// on `DataManager`, not on this component. Any exception, such as one from the room lookup
        /// chain, is logged instead of thrown.
        /// </summary>
        [ContextMenu("testAnimation")]
        public void changeAnimState()
        {
            try
            {
                if (!parentPlace || parentPlace.parentPlantsContainer.plantController.PieceParameters.RoomHandler.Rooms[0].InsidesActive)
                {
                    DataManager.Instance.StartCoroutine(AnimationPlayEnumerator());
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Waits one frame, then seeks the Grow animation to the growth fraction. For example,
        /// current 25 in a 0–100 range gives a normalized time of 0.25.
        /// </summary>
        protected IEnumerator AnimationPlayEnumerator()
        {
            yield return null;
            anim.Play("Grow", 0, (growStatusFloatRange.Current - growStatusFloatRange.Min) / (growStatusFloatRange.Max - growStatusFloatRange.Min));
        }

        [ContextMenu("growToMax")]
        public void growToMax()
        {
            // Uses a fixed value of 100, which advances a stage only if the range maximum is at
            // most 100.
            grow(100);
        }
        [ContextMenu("cheatgrow")]
        public void CheatGrow()
        {
            grow(growStatusFloatRange.Current + 10);
        }
        /// <summary>
        /// Returns true whenever `toValue` reaches the maximum, even if no next-stage item is
        /// found. In that case the current value is left unchanged. On success, this plant is
        /// removed from the container and the slot creates the next stage with the same bonuses and
        /// durability fraction. The new plant is grown to the same `toValue`, so overflow can chain
        /// through several stages, and then this object is destroyed.
        /// </summary>
        public virtual bool grow(float toValue)
        {
            if (growStatusFloatRange.Max <= toValue)
            {
                ItemData itemDataOfNextStage;
                InventoryController.Instance.Database.FindItemByName(nextStageName, out itemDataOfNextStage);
                if (itemDataOfNextStage != null)
                {
                    parentPlace.parentPlantsContainer.plantRemoved(this);

                    SavableItem grownItem = new SavableItem(itemDataOfNextStage, 1);

                    parentPlace.CreatePlant(
                        grownItem.GetPropertyValue("GHPlantName").String,
                        speedBonus,
                        seedsBonus,
                        grainBonus,
                        getDurability() / defaultDurability,
                        speciesName
                        );
                    parentPlace.plant.changeAnimState();
                    parentPlace.plant.grow(toValue);

                    Destroy(gameObject);
                }
                return true;
            }
            else growStatusFloatRange.Current = toValue;
            changeAnimState();
            return false;
        }

        /// <summary>
        /// Only living plants below the cap grow. The increment is the base step times conditions,
        /// times the global modifier, times the optional feature multiplier, plus `speedBonus` as a
        /// fraction. A `speedBonus` of 0.2 adds 20%. A container whose maximum differs from this
        /// plant's range applies a penalty. Otherwise, good conditions raise `grainBonus` up to its
        /// cap. The sum is clamped to `maxGrowStatus`.
        /// </summary>
        public virtual bool UpdatePlant(float maxGrowStatus, float plantConditions)
        {
            if (getDurability() > 0f)
            {
                float clampCurrentGrow = growStatusFloatRange.Current;

                if (clampCurrentGrow < maxGrowStatus)
                {
                    float plantGrow = normalGrowValue * plantConditions;
                    plantGrow *= Values.GreenHouseValue.PLANT_SPEED_MODIFIER;
                    if (fasterGrowFeature)
                        plantGrow *= fasterGrowFeature.CalculateMultiplayer();

                    plantGrow += plantGrow * speedBonus;
                    if (!Mathf.Approximately(parentPlace.parentPlantsContainer.maxGrowStatus, growStatusFloatRange.Max))
                        plantGrow -= plantGrow * Values.GreenHouseValue.BAD_DEVICE_MINUS_PLANT_GROW;
                    else if (plantConditions >= Values.GreenHouseValue.PLANT_CONDITION_TO_GRAIN_BONUS)
                        grainBonus = Mathf.Clamp(grainBonus + plantGrow / Values.GreenHouseValue.GRAIN_BONUS_PARAMETER, 0, Values.GreenHouseValue.GRAIN_BONUS_MAX);

                    return grow(UpperClamp(plantGrow + clampCurrentGrow, maxGrowStatus));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the smaller of the two values: (7, 5) gives 5 and (3, 5) gives 3.
        /// </summary>
        protected float UpperClamp(float value, float max)
        {
            if (value < max) return value;
            return max;
        }

        /// <summary>
        /// Unregisters the plant from the container, marks the slot free, and clears the slot's
        /// reference. Unity's `Destroy` takes effect at the end of the frame, so the lines after it
        /// still run.
        /// </summary>
        public virtual void ResetPlantPlace()
        {
            parentPlace.parentPlantsContainer.plantRemoved(this);
            parentPlace.ChangeColor(parentPlace.parentPlantsContainer.IndicatorFreeColor);
            Destroy(gameObject);
            parentPlace.plant = null;
        }

        /// <summary>
        /// Besides empty hands and the Welder, a PlantsCrate also shows the panel. The bar is
        /// filled with the durability fraction.
        /// </summary>
        public void ShowCrosshair(bool allowInteraction)
        {
            SavableItem itemEquiped = UltimateSurvival.GameController.LocalPlayer.EquippedItem.Get();
            if (itemEquiped == null || itemEquiped.Name == "PlantsCrate" || itemEquiped.Name == "Welder")
            {
                UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText(ItemToAdd.TranslationName);
                UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.fillImage(getDurability() / defaultDurability);
                UltimateSurvival.GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
                UltimateSurvival.MonoSingleton<ProgressPanel>.Instance.show(null);
            }
        }
        public virtual void activateFruits(bool value = true) { }

        /// <summary>
        /// Seeks the animation again after reactivation so the pose matches the stored growth.
        /// </summary>
        public void ChangeObjectState(bool activeState)
        {
            if (!gameObject) return;
            gameObject.SetActive(activeState);
            if (activeState) changeAnimState();
        }
        /// <summary>
        /// Walks the `GHNextStage` chain until it reaches the string "Null", subtracting one per
        /// step. A maximum of 3 with two later stages gives stage 1.
        /// </summary>
        private int GetCurrentPlantStage()
        {
            int currentPlantStage = PlantMaxStage;

            string nextPlantStage = nextStageName;
            ItemDatabase database = InventoryController.Instance.Database;
            while (nextPlantStage != "Null")
            {
                database.FindItemByName(nextPlantStage, out ItemData itemDataOfNextStage);
                SavableItem grownItem = new SavableItem(itemDataOfNextStage, 1);
                currentPlantStage--;
                nextPlantStage = grownItem.GetPropertyValue("GHNextStage").String;
            }
            return currentPlantStage;
        }

        /// <summary>
        /// Releases this plant from the interior set it was assigned to, if any.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (interiorsToChange)
            {
                interiorsToChange.InteriorsTaken.Remove(this);
            }
        }

        public void AssignInteriorsToChange(InteriorsToChange interiorsToChange)
        {
            this.interiorsToChange = interiorsToChange;
        }

        public void ManageOnTabletShow(Monitor2 monitor2)
        {
        }

        public void ManageOnTabletHide()
        {
        }
    }
}
