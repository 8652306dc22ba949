/*
 * Tracks the player's breathable oxygen. On each ten-minute game tick it draws a demand from the
 * helmet backpack, a vehicle or closed-area oxygen device, or the current room's oxygen section.
 * Any demand left unmet starts a reserve countdown, and after that countdown suffocation damage
 * follows. The backpack's "Oxygen Amount" property holds the state, and it is kept in step with
 * the "Durability" percentage of the bottle in the oxygen tank slot. Threshold alerts, low-oxygen
 * music, automatic bottle swaps and the helmet HUD gauges are all driven from the same tick. The
 * UI refresh path is also run when the tank slot changes.
 */
using MapMagic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.PartOfTime;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;
using UltimateSurvivalMod;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UltimateSurvival.GUISystem;
using static UltimateSurvivalMod.GameControllerSecond;
using FloatProperty = UltimateSurvival.ItemProperty.Float;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// A singleton component. Awake must run before Start and before any tick, because every backpack
/// read goes through the backpack item created in Awake.
/// </summary>
public class PlayerOxygenUsage : MonoSingleton<PlayerOxygenUsage>
{
    [SerializeField]
    private PlayerStatsMusicPlayer musicPlayer;

    [SerializeField]
    private PlayerStatsMusicPlayer nightMusicPlayer;

    public float damageWithoutOxygen = 5;

    /// <summary>
    /// Holds a value from SetOxygenValue that arrived before the backpack existed. SetBackpack
    /// applies it later.
    /// </summary>
    private float valueToSet;

    [SerializeField]
    private float currentOxygenUsage;

    /// <summary>
    /// Backpack fill as a percentage from 0 to 100, mirrored into the equipped bottle's Durability.
    /// </summary>
    private float itemOxygenLevel;

    /// <summary>
    /// Each warning flag is armed while the fill is above its threshold, and it is disarmed when
    /// the warning fires. See CheckWarningConditions.
    /// </summary>
    private bool playOxygenWarningAt5;

    private bool playOxygenWarningAt10;

    private bool playOxygenWarningAt15;

    private bool displayNoBottlesWarningAt15;

    private bool playOxygenWarningAt25;

    private bool playOxygenWarningAt30;

    private bool playOxygenWarningAt50;

    private bool playOxygenWarningAt75;

    private bool playOxygenWarningAt30WithHelmetCheck;

    [SerializeField]
    private ItemContainer oxygenTankItemContainer;
    private List<Slot> itemWaiting = new List<Slot>();

    private SavableItem backpack;

    /// <summary>
    /// Current backpack maximum. IncreaseMaxOxygen and LoadOxygen update it so that it can be read
    /// back through MaxOxygenValueSaved.
    /// </summary>
    private float maxOxygenValueSaved;

    private bool autoChangeUnlocked = false;

    /// <summary>
    /// While true, OxygenUpdate does not raise the oxygen warning panel, because
    /// WaitForWarningUpdates shows it once the touchscreen closes.
    /// </summary>
    private bool showWarrningAfterPipboyClose;

    private Coroutine waitForPipboyClose;

    private string playerOxygenSavingPath = "GameData?tag=PlayerOxygenUsageSave";

    /// <summary>
    /// Becomes true only after WaitForReservedOxygen has waited out the reserve time. Suffocation
    /// damage is applied only while it is set.
    /// </summary>
    private bool reserveTimeOver;

    private Coroutine reservedOxygenCoroutine;
    /// <summary>
    /// Set by GetOxygenBottle to record where the chosen bottle lives. AutoReplaceBottle reads it
    /// to know which container to take the bottle from.
    /// </summary>
    private bool bottleInMainInventory = true;

    /// <summary>
    /// Seconds of grace between the first unmet demand and the first suffocation damage.
    /// </summary>
    private float oxygenReserveTime = 60;

    private PlayerVitals playerVitals;

    public float MaxOxygenValueSaved { get { return maxOxygenValueSaved; } }

    public bool AutoChangeUnlocked { get { return autoChangeUnlocked; } }

    private void Awake()
    {
        // Both ten-minute events drive the same OxygenUpdate. OnDestroy removes all three
        // subscriptions made here.
        DataManager.OnNewGame += OnNewGameParameters;
        if (DataManager.Instance.GetMode() == GameMode.Campaign)
        {
            currentOxygenUsage = Values.ElecSubsValue.PLAYER_OXYGEN_USAGE_FOR_10MIN;
        }
        else
        {
            // In freeplay, usage scales with the start-condition consumption parameter. For
            // example, a parameter of 1 gives (1 + 1) × 1.0415 = 2.083 per tick.
            currentOxygenUsage = (Freeplay.Data.FreeplayStartConditions.CONSUMPTION_PARAMETERS + 1) * 1.0415f;
        }

        ItemDatabase items = InventoryController.Instance.Database;
        // The backpack item is built from the item database entry. Its "Oxygen Amount" Default
        // becomes the initial saved maximum.
        if (items && items.FindItemByName("Oxygen Backpack", out var itemID))
        {
            backpack = new SavableItem(itemID);
        }

        maxOxygenValueSaved = backpack.GetPropertyValue("Oxygen Amount").Float.Default;
        MainTimeControler.after10MinuteUpdateEvent += OxygenUpdate;
        MainTimeControler.forceAfter10MinuteEvent += OxygenUpdate;
    }

    private void Start()
    {
        // Any change to the tank slot resyncs the backpack from the bottle's durability through
        // OnOxygenSlotUpdated.
        oxygenTankItemContainer.ItemHolders[0].Updated.AddListener(OnOxygenSlotUpdated);

        playerVitals = GetComponent<PlayerVitals>();
    }

    public void OnNewGameParameters()
    {
        SetOxygenValueOnNewGame();
    }

    /// <summary>
    /// Fills the backpack to its maximum for a new game. If the backpack is not yet created, it
    /// reschedules itself every second until it is.
    /// </summary>
    private void SetOxygenValueOnNewGame()
    {
        if (!IsInitBackpack())
        {
            Invoke("SetOxygenValueOnNewGame", 1);
            return;
        }

        FloatProperty oxygenAmount = backpack.GetPropertyValue("Oxygen Amount").Float;
        oxygenAmount.Current = oxygenAmount.Default;

        if (oxygenTankItemContainer.HasItem("Oxygen Bottle"))
        {
            FloatProperty durability = oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").Float;
            // With a full backpack the ratio is 1, so an equipped bottle's durability becomes 100.
            durability.Current = (oxygenAmount.Current / oxygenAmount.Default) * 100;
            oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
        }
        backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygenAmount);
        GameControllerSecond.helmetGUI.SetBackpackOxygenValue(oxygenAmount.Current / oxygenAmount.Default);
    }

    private void OnDestroy()
    {
        oxygenTankItemContainer.ItemHolders[0].Updated.RemoveListener(OnOxygenSlotUpdated);
        MainTimeControler.after10MinuteUpdateEvent -= OxygenUpdate;
        MainTimeControler.forceAfter10MinuteEvent -= OxygenUpdate;

        DataManager.OnNewGame -= OnNewGameParameters;
    }



    /// <summary>
    /// Returns how much oxygen could be removed while keeping borderValue percent of the backpack
    /// maximum. It counts the backpack plus the room section or closed-area device store. For
    /// example, current 80, maximum 100, room store 20 and border 30 give 80 + 20 − 30 = 70.
    /// Outside, the amount that would leak through a cracked helmet is added. Any exception is
    /// logged and yields 0.
    /// </summary>
    public float maxChangeOxygen(float borderValue)
    {
        float howMuchOxygenAllowedToChange;
        try
        {
            FloatProperty oxygenAmount = MonoSingleton<PlayerOxygenUsage>.Instance.backpack.GetPropertyValue("Oxygen Amount").Float;
            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                PieceParameters pieceParameters = MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().Pieces[0];
                howMuchOxygenAllowedToChange = oxygenAmount.Current + pieceParameters.OxygenSection.getActualStore() - (borderValue / 100) * oxygenAmount.Default;
            }
            else if (MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() && !MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.DoorOpened())
            {
                SingleWaterDevice singleWaterDevice = MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.OxygenDevice;
                howMuchOxygenAllowedToChange = oxygenAmount.Current + singleWaterDevice.getActualStore() - (borderValue / 100) * oxygenAmount.Default;
            }
            else
            {
                howMuchOxygenAllowedToChange = oxygenAmount.Current - (borderValue / 100) * oxygenAmount.Default;
                if (GameControllerSecond.damageGUI.helmetCracksActive && GameControllerSecond.damageGUI.canvasFadePlayerEffect.getActualAirEscape() > 0)
                {
                    howMuchOxygenAllowedToChange += GameControllerSecond.damageGUI.canvasFadePlayerEffect.getActualAirEscape() * Values.ElecSubsValue.PLAYER_OXYGEN_ESCAPE_HELMET_FOR_10MIN;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
            Debug.LogError("Line: " + ex);
            howMuchOxygenAllowedToChange = 0;
        }
        return howMuchOxygenAllowedToChange;
    }

    /// <summary>
    /// True when maxChangeOxygen(borderValue) is at least howManyTimes. For example, an allowance
    /// of 70 with howManyTimes 80 gives false.
    /// </summary>
    public bool CanBeChanged(float borderValue, int howManyTimes)
    {
        if (maxChangeOxygen(borderValue) < howManyTimes)
            return false;
        return true;
    }

    /// <summary>
    /// During the intro or while the player is immortal, this shows both gauges as full, stops the
    /// low-oxygen music and tells callers to skip consumption.
    /// </summary>
    private bool PlayerImmortal()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.checkIsIntro() || MonoSingleton<GameControllerSecond>.Instance.IsPlayerImmortal())
        {
            helmetGUI.SetBackpackOxygenValue(1);
            helmetGUI.SetOutsideOxygen(1, true, true, 0);
            musicPlayer.MusicFinished();
            return true;
        }
        return false;
    }

    /// <summary>
    /// When the helmet is cracked and leaking, it moves the leak amount out of the backpack into
    /// the room section or oxygen device. When neither is present, the oxygen is simply lost. The
    /// leak is capped at the backpack contents. For example, current 3 against a leak of 5 moves
    /// only 3 and leaves 0.
    /// </summary>
    private void OxygenEscapeFromHelmet(WaterSectionManager oxygenSection, SingleWaterDevice oxygenDevice)
    {
        if (GameControllerSecond.damageGUI.helmetCracksActive && GameControllerSecond.damageGUI.canvasFadePlayerEffect.getActualAirEscape() > 0)
        {
            FloatProperty oxygenAmount = MonoSingleton<PlayerOxygenUsage>.Instance.backpack.GetPropertyValue("Oxygen Amount").Float;
            float oxygen = GameControllerSecond.damageGUI.canvasFadePlayerEffect.getActualAirEscape() * Values.ElecSubsValue.PLAYER_OXYGEN_ESCAPE_HELMET_FOR_10MIN;
            if (oxygenAmount.Current < oxygen)
            {
                oxygen = oxygenAmount.Current;
            }

            if (oxygenSection)
            {
                oxygenSection.AddGeneratedToStore(oxygen);
            }
            else if (oxygenDevice)
            {
                oxygenDevice.setActualStore(oxygenDevice.getActualStore() + oxygen);
            }

            oxygenAmount.Current = Mathf.Clamp(oxygenAmount.Current - oxygen, 0, oxygenAmount.Default);
            backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygenAmount);
        }
    }

    /// <summary>
    /// Picks the oxygen device the player breathes from. In a vehicle this is the light vehicle's
    /// or rover's device. In a closed inside area it is the area's device. Otherwise it returns
    /// null.
    /// </summary>
    private SingleWaterDevice GetCurrentOxygenDevice(bool isInVehicle, bool isInClosedInsideArea)
    {
        if (isInVehicle)
        {
            BaseVehicleEnabler enabler = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().CurrentVehicleEnabler;
            if (enabler == null)
            {
                // A vehicle state without an enabler is treated as inconsistent. The player is put
                // back outside, movement input is restored, the rover is moved to the player, and
                // no device is returned.
                Debug.LogError("PlayerOxygenUsage.GetCurrentOxygenDevice: enabler is null");
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
                GameControllerSecond.RewiredInput.setPlayerMovementInput();
                MonoSingleton<CrainManipulation>.Instance._roverEnabler.vehicleController.transform.position = GameController.LocalPlayer.transform.position;
                return null;
            }

            if (enabler is LightVehicleEnabler light)
            {
                return light.LightVehicleReferenceHolder.GetReference<LightVehicleData>().OxygenDevice;
            }
            else
            {
                return (enabler as RoverEnabler).RoverInsideArea.OxygenDevice;
            }
        }
        else if (isInClosedInsideArea)
        {
            return MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.OxygenDevice;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Runs one consumption tick. It builds the demand, lets one source pay it, and then punishes
    /// or clears any shortfall. After that it updates the music and gauges. An exception anywhere
    /// aborts the rest of the tick after logging.
    /// </summary>
    private void OxygenUpdate()
    {
        try
        {
            if (PlayerImmortal())
                return;
            Boolean insideVehicle = MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == PlayerState.Vehicle;
            Boolean inClosedInsideArea = MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() && !MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.DoorOpened();
            Boolean inVehicleInsideArea = MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == PlayerState.Inside;
            // Demand scales with the pulse. For example, usage 1 and a proportional pulse of 1.2
            // give 1.2, which becomes 0.6 while sleeping. The unhalved 1.2 is kept to scale
            // damage.
            float howManyWant = currentOxygenUsage * GameControllerSecond.helmetGUI.pulse.proportionalvalue;
            float oryginalHowManyWant = howManyWant;
            if (MonoSingleton<PlayerDayCycle>.Instance.underSleep)
            {
                howManyWant /= 2;
            }

            WaterSectionManager oxygenSection;
            SingleWaterDevice oxygenDevice;
            // When PlayerState1 is Inside, the source is the first piece's oxygen section of the
            // current room. Otherwise, a device may apply.
            if (inVehicleInsideArea)
            {
                oxygenSection = MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().Pieces[0].OxygenSection;
                oxygenDevice = null;
            }
            else
            {
                oxygenSection = null;
                oxygenDevice = GetCurrentOxygenDevice(insideVehicle, inClosedInsideArea);
            }
            // Only one source is used per tick, in this order: the helmet backpack, then a vehicle
            // or closed-area device, then the room. With no helmet and none of these, the whole
            // demand stays unmet.
            if (MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet)
            {
                OxygenEscapeFromHelmet(oxygenSection, oxygenDevice);
                UseOxygenFromBackpack(ref howManyWant);
            }
            else if (insideVehicle || inClosedInsideArea)
            {
                UseOxygenFromOxygenDevice(oxygenDevice, ref howManyWant);
            }
            else if (inVehicleInsideArea)
            {
                UseOxygenFromRoom(oxygenSection, MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().Pieces[0], ref howManyWant);
            }

            // Any leftover demand first starts the reserve countdown, which runs only once at a
            // time. Damage waits until that countdown ends.
            if (howManyWant > 0)
            {
                if (reservedOxygenCoroutine == null)
                {
                    reservedOxygenCoroutine = StartCoroutine(WaitForReservedOxygen());
                }
                if (reserveTimeOver)
                {
                    GetComponent<PlayerVitals>().PauseHealthRegen(Values.PlayerValue.HEALTH_PAUSE_TIME);
                    // Damage is proportional to the unmet share. For example, with 0.6 wanted out
                    // of an original 1.2 and 0.45 supplied, the shortfall is 0.15, so the damage
                    // is 5 × 0.15 / 1.2 = 0.625.
                    GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damageWithoutOxygen * (howManyWant / oryginalHowManyWant)), EntityEventHandler.DamageType.Suffocation);
                    if (!showWarrningAfterPipboyClose)
                    {
                        WarningPanel.Instance.StartWarning(WarningType.oxygen);
                    }
                }
            }
            else
            {
                // A fully met demand clears the warning and resets the reserve, so the next
                // shortage gets the full grace period again.
                WarningPanel.Instance.StopWarning(WarningType.oxygen);
                ResetReservedOxygen();
            }

            // Low-oxygen music plays while the backpack contents are below the player's threshold.
            // The night player is used at night.
            if (musicPlayer.TrashHold > GetCurrentOxygenValue())
            {
                SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, GameControllerSecond.unistorm.CurrentTimeOfDay != UniStorm.UniStormSystem.CurrentTimeOfDayEnum.Night ? musicPlayer : nightMusicPlayer);
            }
            else
            {
                musicPlayer.MusicFinished();
                nightMusicPlayer.MusicFinished();
            }
            UpdateOxygenUIValue();
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    public void SendToHelmetBackpackOxygenState()
    {
        FloatProperty oxygenAmount = MonoSingleton<PlayerOxygenUsage>.Instance.backpack.GetPropertyValue("Oxygen Amount").Float;
        helmetGUI.SetBackpackOxygenValue(oxygenAmount.Current / oxygenAmount.Default);
    }

    /// <summary>
    /// Takes the demand from the backpack and reduces howManyWant by what was supplied. If demand
    /// remains and a replacement bottle is available, it empties the equipped bottle, swaps the
    /// fuller bottle in and recurses. It then mirrors the fill percentage into the bottle and
    /// checks the warning thresholds.
    /// </summary>
    protected void UseOxygenFromBackpack(ref float howManyWant)
    {
        if (IsInitBackpack())
        {
            FloatProperty oxygen = MonoSingleton<PlayerOxygenUsage>.Instance.backpack.GetPropertyValue("Oxygen Amount").Float;
            SavableItem oxygenBottle = null;

            // Under the sleep limit the backpack is never drained below 15% of its maximum, and
            // the demand counts as met. For example, maximum 100, current 16 and want 2 would
            // leave 14, so want becomes 0 and current is set to 15.
            if (MonoSingleton<GameController>.Instance.sleepLimit && oxygen.Current - howManyWant < oxygen.Default * 0.15f)
            {
                howManyWant = 0;
                if (oxygen.Current > oxygen.Default * 0.15f)
                {
                    oxygen.Current = oxygen.Default * 0.15f;
                    backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
                }
            }
            else if (!Mathf.Approximately(oxygen.Current, 0))
            {
                // Takes whichever is smaller: the whole backpack or the whole demand. For example,
                // current 0.4 against want 1 leaves want 0.6 and an empty backpack.
                if (oxygen.Current <= howManyWant)
                {
                    float removalOxygenAmount = oxygen.Current;
                    oxygen.Current = 0;
                    backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
                    howManyWant = howManyWant - removalOxygenAmount;
                }
                else
                {
                    float removalOxygenAmount = howManyWant;
                    howManyWant = 0;
                    oxygen.Current -= removalOxygenAmount;
                    backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
                }
            }

            // GetOxygenBottle only returns bottles whose Durability is above zero. The swapped-out
            // bottle has just been set to 0, so it cannot be picked again. The recursion stops
            // when demand is met or no such bottle is left.
            if (!Mathf.Approximately(howManyWant, 0) && GetOxygenBottle(out oxygenBottle))
            {
                ResetReservedOxygen();
                if (oxygenTankItemContainer.HasItem("Oxygen Bottle"))
                {
                    FloatProperty oxygenScopeDurability = oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").Float;
                    oxygenScopeDurability.Current = 0;
                    oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, oxygenScopeDurability);
                }
                AutoReplaceBottle(oxygenBottle);
                UseOxygenFromBackpack(ref howManyWant);
                return;
            }

            itemOxygenLevel = (oxygen.Current / oxygen.Default) * 100;

            if (oxygenTankItemContainer.HasItem("Oxygen Bottle"))
            {
                FloatProperty oxygenScopeDurability = oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").Float;
                oxygenScopeDurability.Current = itemOxygenLevel;
                oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, oxygenScopeDurability);
            }
            UpdateOxygenWarnings(itemOxygenLevel);


        }
    }
    /// <summary>
    /// Disarms every threshold, so none can fire until the fill rises above it again. This is used
    /// after a bottle change has moved the fill level at once.
    /// </summary>
    private void ResetWarrningFlags()
    {
        playOxygenWarningAt5 = false;
        playOxygenWarningAt10 = false;
        playOxygenWarningAt15 = false;
        displayNoBottlesWarningAt15 = false;
        playOxygenWarningAt25 = false;
        playOxygenWarningAt30 = false;
        playOxygenWarningAt50 = false;
        playOxygenWarningAt75 = false;
        playOxygenWarningAt30WithHelmetCheck = false;
    }

    /// <summary>
    /// Each threshold keeps its own flag. At 15% there is both an audio alert and a text notice
    /// about having no bottle to switch to.
    /// </summary>
    private void UpdateOxygenWarnings(float prop)
    {
        CheckWarningConditions(ref playOxygenWarningAt5, 5, prop, 66);
        CheckWarningConditions(ref playOxygenWarningAt10, 10, prop, 67);
        CheckWarningConditions(ref playOxygenWarningAt15, 15, prop, 68);
        CheckWarningConditions(ref displayNoBottlesWarningAt15, 15, prop, KeyTranslation.NoOxygenBottleToSwitch);
        CheckWarningConditions(ref playOxygenWarningAt25, 25, prop, 62);
        CheckWarningConditions(ref playOxygenWarningAt30, 30, prop, 63);
        CheckWarningConditions(ref playOxygenWarningAt50, 50, prop, 64);
        CheckWarningConditions(ref playOxygenWarningAt75, 75, prop, 65);
        CheckWarningConditionsAndHelmet(ref playOxygenWarningAt30WithHelmetCheck, 30, prop);
    }

    /// <summary>
    /// One-shot threshold with hysteresis. The warning arms (armed) when the level is above the threshold and
    /// fires once when it falls below. It stays silent until the level rises above again. A level
    /// exactly equal neither arms nor fires.
    /// </summary>
    private void CheckWarningConditions(ref bool armed, float warningLevel, float currnetOxygenLevel, int indexOfAlertClip)
    {
        if (!armed && currnetOxygenLevel > warningLevel)
        {
            armed = true;
        }
        if (armed && currnetOxygenLevel < warningLevel)
        {
            armed = false; SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[indexOfAlertClip], 0);
        }
    }

    /// <summary>
    /// The text variant applies only once auto change is unlocked. When it fires, it posts the red
    /// notice only if GetOxygenBottle finds no replacement. That call also updates
    /// bottleInMainInventory.
    /// </summary>
    private void CheckWarningConditions(ref bool armed, float warningLevel, float currnetOxygenLevel, KeyTranslation textToDisplay)
    {
        if (!autoChangeUnlocked)
        {
            return;
        }
        if (!armed && currnetOxygenLevel > warningLevel)
        {
            armed = true;
        }
        if (armed && currnetOxygenLevel < warningLevel)
        {
            armed = false;
            SavableItem bottle = null;

            if (!GetOxygenBottle(out bottle))
                NotificationController.Instance.PushConsoleMessage(Language.Get(textToDisplay), Values.NotificationValue.LOW_PRIORITY, false, Color.red);
        }
    }

    /// <summary>
    /// It re-arms like the other checks but fires only while helmet cracks are active. If the level
    /// drops below while the helmet is intact, the flag stays armed and fires on a later tick once
    /// cracks appear.
    /// </summary>
    private void CheckWarningConditionsAndHelmet(ref bool armed, float warningLevel, float currnetOxygenLevel)
    {
        if (!armed && currnetOxygenLevel > warningLevel)
        {
            armed = true;
        }
        if (armed && currnetOxygenLevel < warningLevel && GameControllerSecond.damageGUI.helmetCracksActive)
        {
            armed = false;
            // Random.Range(1, 4) returns 1, 2 or 3. Only 2 is even, so clip 83 is chosen one time
            // in three and clip 70 otherwise.
            int randomClipIndex = UnityEngine.Random.Range(1, 4) % 2 == 0 ? 83 : 70;
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[randomClipIndex], 0);
        }
    }

    /// <summary>
    /// Refreshes the outside gauge from the room section or the vehicle or area device, and the
    /// backpack gauge when a helmet is worn. It does not consume anything.
    /// </summary>
    public void UpdateOxygenUIValue()
    {
        if (PlayerImmortal())
            return;
        Boolean insideVehicle = MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == PlayerState.Vehicle;
        Boolean inClosedInsideArea = MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() && !MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.DoorOpened();
        Boolean inVehicleInsideArea = MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == PlayerState.Inside;
        WaterSectionManager oxygenSection;
        SingleWaterDevice oxygenDevice;
        if (inVehicleInsideArea)
        {
            if (MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom())
            {
                oxygenSection = MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().Pieces[0].OxygenSection;
            }
            else
            {
                oxygenSection = null;
            }
            oxygenDevice = null;
        }
        else
        {
            oxygenSection = null;
            oxygenDevice = GetCurrentOxygenDevice(insideVehicle, inClosedInsideArea);
        }
        if (inVehicleInsideArea)
        {
            if (MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom() && oxygenSection)
            {
                float maxStore = oxygenSection.getMaxStore();
                float actualStore = oxygenSection.getActualStore();
                if (maxStore != 0)
                {
                    // The trend arrow appears only when the store differs from its last stored
                    // value. It points up when the store grew, and its size comes from
                    // GetOxygenArrowLevel.
                    if (!Mathf.Approximately(oxygenSection.lastStoredValue, oxygenSection.getActualStore()))
                    {
                        GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), true, oxygenSection.lastStoredValue < oxygenSection.getActualStore(), GetOxygenArrowLevel(oxygenSection.lastStoredValue, oxygenSection.getActualStore()));
                    }
                    else
                    {
                        GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), false, false, 0);
                    }
                }
                else
                {
                    GameControllerSecond.helmetGUI.SetOutsideOxygen(0, false, false, 0);
                }
            }
            else
            {
                // If no current room is resolved yet, it retries one frame later through the
                // coroutine. It skips this when the component has been destroyed.
                if (this != null)
                    StartCoroutine(UpdateOxygenUIValueEnumerator());
            }
        }
        else if ((inClosedInsideArea || insideVehicle) && oxygenDevice)
        {
            if (oxygenDevice.InfiniteOxygen)
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(1, true, true, 0);
            }
            else if (!Mathf.Approximately(oxygenDevice.lastStoredValue, oxygenDevice.getActualStore()))
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(oxygenDevice.getActualStore() / oxygenDevice.getMaxStore(), 0, 1), true, oxygenDevice.lastStoredValue < oxygenDevice.getActualStore(), GetOxygenArrowLevel(oxygenDevice.lastStoredValue, oxygenDevice.getActualStore()));
            }
            else
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(oxygenDevice.getActualStore() / oxygenDevice.getMaxStore(), 0, 1), false, false, 0);
            }
        }
        else
        {
            GameControllerSecond.helmetGUI.SetOutsideOxygen(0, false, false, 0);
        }
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet)
        {
            FloatProperty oxygenAmount = MonoSingleton<PlayerOxygenUsage>.Instance.backpack.GetPropertyValue("Oxygen Amount").Float;
            GameControllerSecond.helmetGUI.SetBackpackOxygenValue(oxygenAmount.Current / oxygenAmount.Default);
        }
    }
    /// <summary>
    /// Runs one frame after the retry was requested. If a room is now resolved, it plays one of two
    /// alerts depending on whether the room is below 30% full, then sets the gauge. If still no
    /// room is found, it does nothing.
    /// </summary>
    private IEnumerator UpdateOxygenUIValueEnumerator()
    {
        yield return null;
        if (MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom())
        {
            float actualStore = 0;
            float maxStore = 0;
            WaterSectionManager oxygenSection = MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().Pieces[0].OxygenSection;
            maxStore = oxygenSection.getMaxStore();
            actualStore = oxygenSection.getActualStore();
            if (maxStore != 0)
            {
                if (Mathf.Clamp(actualStore / maxStore, 0, 1) < 0.3f)
                {
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[46], 0);
                }
                else
                {
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[27], 0);
                }
                if (!Mathf.Approximately(oxygenSection.lastStoredValue, oxygenSection.getActualStore()))
                {
                    GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), true, oxygenSection.lastStoredValue < oxygenSection.getActualStore(), GetOxygenArrowLevel(oxygenSection.lastStoredValue, oxygenSection.getActualStore()));
                }
                else
                {
                    GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), false, false, 0);
                }
            }
            else
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(0, false, false, 0);
            }
        }
    }

    /// <summary>
    /// Backpack fill as a fraction. For example, 40 out of 100 gives 0.4.
    /// </summary>
    public float GetProcentageOxygen()
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        return oxygen.Current / oxygen.Default;
    }

    public float GetActualOxygen()
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        return oxygen.Current;
    }

    /// <summary>
    /// Amount needed to top the backpack up to its maximum.
    /// </summary>
    public float GetOxygenNeeded()
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        return oxygen.Default - oxygen.Current;
    }

    public bool IsMax()
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        return Mathf.Approximately(oxygen.Current, oxygen.Default);
    }

    /// <summary>
    /// Adds oxygen to the backpack, capped at the maximum. For example, current 90, maximum 100 and
    /// value 15 end at 100.
    /// </summary>
    public void AddOxygetToItem(float value)
    {
        SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[74], 0);
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;

        if (value + oxygen.Current < oxygen.Default)
        {
            oxygen.Current += value;
        }
        else
        {
            oxygen.Current = oxygen.Default;
        }
        backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
        // The backpack gauge is refreshed here only when the player is neither in a room nor in a
        // closed inside area.
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Inside && (!MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() || MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.DoorOpened()))
        {
            GameControllerSecond.helmetGUI.SetBackpackOxygenValue(oxygen.Current / oxygen.Default);
        }
    }

    public bool IsInitBackpack()
    {
        return backpack != null;
    }

    public float GetCurrentOxygenValue()
    {
        return backpack.GetPropertyValue("Oxygen Amount").Float.Current;
    }

    /// <summary>
    /// If the backpack does not exist yet, the value is held in valueToSet rather than applied.
    /// </summary>
    public void SetOxygenValue(float value)
    {
        if (!IsInitBackpack()) { valueToSet = value; return; }

        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;

        oxygen.Current = value;

        backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
        GameControllerSecond.helmetGUI.SetBackpackOxygenValue(value / GetMaxOxygenValue());
    }

    /// <summary>
    /// Restores a saved state. It sets the current amount, the maximum and the auto-change unlock,
    /// and it overwrites the backpack's Default with the saved maximum.
    /// </summary>
    public void LoadOxygen(float currentValue, float maxValue, bool autoChange)
    {
        maxOxygenValueSaved = maxValue;
        autoChangeUnlocked = autoChange;
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        oxygen.Current = currentValue;
        oxygen.Default = maxOxygenValueSaved;
        backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
        GameControllerSecond.helmetGUI.SetBackpackOxygenValue(currentValue / GetMaxOxygenValue());
    }

    public float GetMaxOxygenValue()
    {
        return backpack.GetPropertyValue("Oxygen Amount").Float.Default;
    }

    /// <summary>
    /// Applies the value held in valueToSet to the backpack and the gauge.
    /// </summary>
    private void SetBackpack()
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;

        oxygen.Current = valueToSet;

        backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
        GameControllerSecond.helmetGUI.SetBackpackOxygenValue(valueToSet / GetMaxOxygenValue());
    }

    /// <summary>
    /// Room oxygen is consumed only if the section has at least one device and the room pressure
    /// reaches the breathing minimum. Otherwise the demand is left unmet. The gauge is updated in
    /// either case.
    /// </summary>
    private void UseOxygenFromRoom(WaterSectionManager oxygenSection, PieceParameters newPieceParameters, ref float howManyWant)
    {
        if (oxygenSection.deviceInSection.Count > 0 && newPieceParameters.RoomHandler.Rooms[0].getPressure() >= Values.BuildSystemValue.MINIMUM_PROCENTAGE_OF_PRESSURE_TO_BREATHING)
        {
            oxygenSection.consumeSomeWater(ref howManyWant);
        }

        float maxStore = oxygenSection.getMaxStore();
        float actualStore = oxygenSection.getActualStore();
        if (maxStore != 0)
        {
            if (!Mathf.Approximately(oxygenSection.lastStoredValue, oxygenSection.getActualStore()))
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), true, oxygenSection.lastStoredValue < oxygenSection.getActualStore(), GetOxygenArrowLevel(oxygenSection.lastStoredValue, oxygenSection.getActualStore()));
            }
            else
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), false, false, 0);
            }
        }
        else
        {
            GameControllerSecond.helmetGUI.SetOutsideOxygen(0, false, false, 0);
        }
    }
    /// <summary>
    /// A null device leaves the demand untouched. An infinite device meets it completely. Otherwise
    /// it takes the smaller of the store and the demand, as the backpack path does.
    /// </summary>
    private void UseOxygenFromOxygenDevice(SingleWaterDevice oxygenDevice, ref float howManyWant)
    {
        if (!oxygenDevice)
        {
            return;
        }
        if (oxygenDevice.InfiniteOxygen)
        {
            howManyWant = 0;
            return;
        }
        else
        {
            if (oxygenDevice.getActualStore() <= howManyWant)
            {
                float removalOxygenAmount = oxygenDevice.getActualStore();
                oxygenDevice.setActualStore(0);
                howManyWant = howManyWant - removalOxygenAmount;
            }
            else
            {
                float removalOxygenAmount = howManyWant;
                howManyWant = 0;
                oxygenDevice.setActualStore(oxygenDevice.getActualStore() - removalOxygenAmount);
            }
        }
        float actualStore = oxygenDevice.getActualStore();
        float maxStore = oxygenDevice.maxStoreValue;
        if (maxStore != 0)
        {
            if (!Mathf.Approximately(oxygenDevice.lastStoredValue, oxygenDevice.getActualStore()))
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), true, oxygenDevice.lastStoredValue < oxygenDevice.getActualStore(), GetOxygenArrowLevel(oxygenDevice.lastStoredValue, oxygenDevice.getActualStore()));
            }
            else
            {
                GameControllerSecond.helmetGUI.SetOutsideOxygen(Mathf.Clamp(actualStore / maxStore, 0, 1), false, false, 0);
            }
        }
        else
        {
            GameControllerSecond.helmetGUI.SetOutsideOxygen(0, false, false, 0);
        }
    }

    /// <summary>
    /// Maps the size of the change to an arrow level. For example, 100 to 40 is a change of 60 and
    /// gives 2, a change of 10 gives 1, and exactly 5 gives 0 because both tests are strict.
    /// </summary>
    private int GetOxygenArrowLevel(float lastValue, float actualValue)
    {
        if (Mathf.Abs(lastValue - actualValue) > 50)
        {
            return 2;
        }
        if (Mathf.Abs(lastValue - actualValue) > 5)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// In a room, this returns true only when a room is resolved and its pressure is under 30.
    /// Otherwise, because &amp;&amp; binds tighter than ||, it returns false if the player is in a
    /// closed inside area or the game has not started, and true in all remaining cases.
    /// </summary>
    public bool CheckRemoveHelmetDyingConditions()
    {
        bool inInsideArea = MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea();
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
        {
            BuildingRoom actualRoom = MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom();
            if (actualRoom && actualRoom.getPressure() < 30)
            {
                return true;
            }
            return false;
        }
        else if (inInsideArea && !MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.DoorOpened() || !DataManager.Instance.GameStarted)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Raises the maximum. With a bottle equipped, the current amount is recalculated from the
    /// bottle's percentage. For example, durability 50 and a maximum going from 100 to 120 give 60.
    /// Without a bottle, the current amount stays the same, so the fill fraction drops.
    /// </summary>
    public void IncreaseMaxOxygen(float howMuch)
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        oxygen.Default += howMuch;
        if (oxygenTankItemContainer.HasItem("Oxygen Bottle"))
            oxygen.Current = oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").Float.Current / 100 * oxygen.Default;
        maxOxygenValueSaved = oxygen.Default;
        backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
    }

    /// <summary>
    /// Keeps the backpack equal to the equipped bottle. The amount is durability / 100 × maximum,
    /// so 80 on a maximum of 200 gives 160. Removing the bottle empties the backpack.
    /// </summary>
    private void OnOxygenSlotUpdated(ItemHolder itemHolder)
    {
        FloatProperty oxygen = backpack.GetPropertyValue("Oxygen Amount").Float;
        if (oxygenTankItemContainer.HasItem("Oxygen Bottle"))
        {

            FloatProperty oxygenScopeDurability = oxygenTankItemContainer.GetItem("Oxygen Bottle").GetPropertyValue("Durability").Float;
            float currentOxygeAmount = (oxygenScopeDurability.Current / 100) * oxygen.Default;

            // A real change resets the warning flags. It also starts, at most once at a time, the
            // watcher that holds the warning back until the touchscreen closes.
            if (currentOxygeAmount != oxygen.Current)
            {
                if (waitForPipboyClose == null)
                {
                    showWarrningAfterPipboyClose = true;

                    waitForPipboyClose = StartCoroutine(WaitForWarningUpdates());
                }

                ResetWarrningFlags();
                oxygen.Current = (oxygenScopeDurability.Current / 100) * oxygen.Default;
                backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
            }
            UpdateOxygenUIValue();
        }
        else
        {
            if (oxygen.Current != 0)
            {
                if (waitForPipboyClose == null)
                {
                    showWarrningAfterPipboyClose = true;
                    waitForPipboyClose = StartCoroutine(WaitForWarningUpdates());
                }
                ResetWarrningFlags();
                oxygen.Current = 0;
                backpack.GetPropertyValue("Oxygen Amount").SetValue(ItemProperty.Type.Float, oxygen);
                UpdateOxygenUIValue();
            }
        }
    }

    /// <summary>
    /// Waits until the touchscreen is closed. If the backpack is then empty, it shows the warning
    /// and starts the reserve countdown. It then clears the suppression flag and its own handle.
    /// </summary>
    private IEnumerator WaitForWarningUpdates()
    {
        yield return new WaitUntil(() => !PlayerTouchscreen.Instance.opened);

        if (backpack.GetPropertyValue("Oxygen Amount").Float.Current == 0)
        {
            WarningPanel.Instance.StartWarning(WarningType.oxygen);
            if (reservedOxygenCoroutine == null)
            {
                reservedOxygenCoroutine = StartCoroutine(WaitForReservedOxygen());
            }
        }

        showWarrningAfterPipboyClose = false;
        waitForPipboyClose = null;
    }

    /// <summary>
    /// Moves the chosen bottle into the tank slot. It must follow GetOxygenBottle directly, because
    /// the source container comes from bottleInMainInventory. The source slot is cleared first, so
    /// any item already in the tank can be placed back into that same slot.
    /// </summary>
    private void AutoReplaceBottle(SavableItem oxygenBottle)
    {
        Slot dragSlot = oxygenTankItemContainer.DragElements[0];
        Slot bottleSlot;
        if (bottleInMainInventory)
        {
            bottleSlot = InventoryController.Instance.mainInventory.GetSlotWithItem(oxygenBottle);
        }
        else
        {
            bottleSlot = InventoryController.Instance.hotbar.m_HotbarContainer.GetSlotWithItem(oxygenBottle);
        }
        SavableItem dragItem = bottleSlot.CurrentItem;
        bottleSlot.ItemHolder.SetItem(null);
        if (!dragSlot.ItemHolder.HasItem)
        {
            dragSlot.ItemHolder.SetItem(dragItem);
        }
        else
        {
            SavableItem itemInTank = dragSlot.CurrentItem;
            dragSlot.ItemHolder.SetItem(dragItem);
            bottleSlot.ItemHolder.SetItem(itemInTank);
        }
    }

    /// <summary>
    /// Finds the bottle with the highest Durability above zero. It checks the main inventory first,
    /// and a hotbar bottle wins only if it is strictly fuller, so ties go to the main inventory. It
    /// returns false and null while auto change is locked.
    /// </summary>
    private bool GetOxygenBottle(out SavableItem oxygenBottle)
    {
        if (!autoChangeUnlocked)
        {
            oxygenBottle = null;
            return false;
        }
        bottleInMainInventory = false;
        List<SavableItem> tmpItemWithOxygen = InventoryController.Instance.mainInventory.GetItems("Oxygen Bottle");
        float maxOxygen = 0;
        oxygenBottle = null;
        if (tmpItemWithOxygen.Count != 0)
        {
            foreach (SavableItem tmpItem in tmpItemWithOxygen)
            {
                if (tmpItem.GetPropertyValue("Durability").Float.Current > maxOxygen)
                {
                    bottleInMainInventory = true;
                    oxygenBottle = tmpItem;
                    maxOxygen = tmpItem.GetPropertyValue("Durability").Float.Current;
                }
            }
        }
        tmpItemWithOxygen = InventoryController.Instance.hotbar.m_HotbarContainer.GetItems("Oxygen Bottle");
        if (tmpItemWithOxygen.Count != 0)
        {
            foreach (SavableItem tmpItem in tmpItemWithOxygen)
            {
                if (tmpItem.GetPropertyValue("Durability").Float.Current > maxOxygen)
                {
                    bottleInMainInventory = false;
                    oxygenBottle = tmpItem;
                    maxOxygen = tmpItem.GetPropertyValue("Durability").Float.Current;
                }
            }
        }
        return oxygenBottle != null;
    }

    public void UnlockAutoChange()
    {
        autoChangeUnlocked = true;
    }

    /// <summary>
    /// Shows the warning and then waits the reserve time in scaled game seconds, unless the reserve
    /// has already run out. It then marks the reserve as over and clears its handle so a new
    /// countdown can start.
    /// </summary>
    private IEnumerator WaitForReservedOxygen()
    {
        WarningPanel.Instance.StartWarning(WarningType.oxygen);
        if (!reserveTimeOver)
        {
            yield return new WaitForSeconds(oxygenReserveTime);
        }
        reserveTimeOver = true;
        reservedOxygenCoroutine = null;
    }

    /// <summary>
    /// Stops a running countdown and clears the over flag. Both are needed so that the next
    /// shortage waits the full reserve again.
    /// </summary>
    private void ResetReservedOxygen()
    {
        if (reservedOxygenCoroutine != null)
        {
            StopCoroutine(reservedOxygenCoroutine);
            reservedOxygenCoroutine = null;
        }
        reserveTimeOver = false;
    }

    /// <summary>
    /// Holds a priority, an item holder and an oxygen maximum, all set by its constructor.
    /// </summary>
    public class ItemWithOxygenClass
    {
        public int priority;
        public ItemHolder itemHolder;
        public float maxOxygen;

        public ItemWithOxygenClass(int priority, ItemHolder itemHolder, float maxOxygen)
        {
            this.priority = priority;
            this.itemHolder = itemHolder;
            this.maxOxygen = maxOxygen;
        }
    }
}
