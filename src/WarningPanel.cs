/*
 * Drives the suit's vital-sign icons. Each indicator pulses through a pair of methods that chain
 * one-second DOTween color tweens by OnComplete: the Warrning method tweens to alertColor, and the
 * Helper method tweens to flashingColor and loops back for as long as the matching is-flag stays
 * true. StartWarning sets the flag, shows a localized notification and queues an alert voice clip
 * for every type except sleep, then starts the loop. StopWarning only clears the flag, so the loop
 * ends by itself and fades to defaultColor. setEnergyIn works apart from the loops and sets the
 * battery icon's fill and tint from an energy value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;


/// <summary>
/// Colored indicators for the player's vital parameters(e.g. energy, oxygen, radiation, etc.) show
/// the state of what is going on in the suit and the player's life support system
/// </summary>
public class WarningPanel : MonoBehaviour
{
    /// <summary>
    /// flashingColor is the second color of each pulse, and defaultColor is where an indicator
    /// settles once its flag is false.
    /// </summary>
    [SerializeField] private Color flashingColor = new Color(0.333f, 0.647f, 0.867f, 1f);
    [SerializeField] private Color defaultColor = new Color32(255, 255, 255, 40);

    /// <summary>
    /// setEnergyIn lerps the outline from alertOutlineBatteryColor at value 0 to
    /// defaultOutlineBatteryColor at value 1.
    /// </summary>
    [SerializeField] Color defaultOutlineBatteryColor = new Color32(255, 255, 255, 40);
    [SerializeField] Color alertOutlineBatteryColor = new Color(0.333f, 0.647f, 0.867f, 1f);
    /// <summary>
    /// The 50 percent color is shared by both fill lerps in setEnergyIn, so the tint is continuous
    /// at value 0.5.
    /// </summary>
    [SerializeField] Color fillBattery100Percent = new Color(0.333f, 0.647f, 0.867f, 1f);
    [SerializeField] Color fillBattery50Percent = Color.yellow;
    [SerializeField] Color fillBattery0Percent = new Color(0.333f, 0.647f, 0.867f, 1f);

    /// <summary>
    /// Has no initializer, so it is set in the Inspector; it is the first color of every pulse.
    /// </summary>
    [SerializeField] Color alertColor;

    /// <summary>
    /// Face has no loop of its own and pulses together with Energy in EnergyWarrning and
    /// EnergyHelper.
    /// </summary>
    public Image Energy;
    public Image Radiation;
    public Image Sleep;
    public Image Hunger;
    public Image Oxygen;

    /// <summary>
    /// Only setEnergyIn writes these: EnergyIn gets fill amount and color, and EnergyOut gets the
    /// outline color.
    /// </summary>
    public Image EnergyIn;
    public Image EnergyOut;

    public Image Thirst;
    public Image Face;

    /// <summary>
    /// True if new warnings should be ignored. Used at the beginning of the game
    /// to avoid notification spam
    /// </summary>
    public bool IgnoreWarnings { get; set; }

    /// <summary>
    /// Assigned in Awake, so if several panels exist, the one that woke last is the one held here.
    /// </summary>
    public static WarningPanel Instance;

    /// <summary>
    /// While a flag is true its pulse loop keeps running. StartWarning also reads the flag to skip
    /// a repeated notification and sound.
    /// </summary>
    bool isEnergy;
    bool isRadiation;
    bool isSleep;
    bool isHunger;
    bool isOxygen;
    bool isThirst;

    /// <summary>
    /// Instance is set before SetAtStart, so the static reference is usable once Awake has run.
    /// </summary>
    public void Awake()
    {
        Instance = this;
        SetAtStart();
    }

    /// <summary>
    /// All flags are still false here, so each indicator tweens to alertColor for one second, then
    /// its Helper sees the false flag and fades it to defaultColor: one two-second flash.
    /// </summary>
    private void SetAtStart()
    {
        EnergyWarrning();
        RadiationWarrning();
        SleepWarrning();
        HungerWarrning();
        OxygenWarrning();
        ThirstWarrning();
    }
    /// <summary>
    /// Tutorial path: sets the flag and starts the loop with true passed to SetUpdate. That makes
    /// the tweens ignore Time.timeScale, so they still run while the game is paused. It shows no
    /// notification, plays no sound and does not check IgnoreWarnings.
    /// </summary>
    public void StartTutorialWarning(WarningType type)
    {
        switch (type)
        {
            case WarningType.energy:
                isEnergy = true;
                EnergyWarrning(true);
                break;
            case WarningType.radiation:
                isRadiation = true;
                RadiationWarrning(true);
                break;
            case WarningType.sleep:
                isSleep = true;
                SleepWarrning(true);
                break;
            case WarningType.hunger:
                isHunger = true;
                HungerWarrning(true);
                break;
            case WarningType.oxygen:
                isOxygen = true;
                OxygenWarrning(true);
                break;
            case WarningType.thirst:
                isThirst = true;
                ThirstWarrning(true);
                break;
        }
    }
    /// <summary>
    /// Runs for gameplay warnings; while IgnoreWarnings is true, calls are dropped.
    /// </summary>
    public void StartWarning(WarningType type)
    {
        if(IgnoreWarnings)
            return;

        switch (type)
        {
            case WarningType.energy:
                // Because the flag is checked first, repeated calls while the warning is already
                // active show nothing new and start no second tween chain.
                if (isEnergy != true)
                {
                    NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.LowSuitEnergyWarning), Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);
                    // The number indexes the shared alertsClips array of SoundManager, and the
                    // clip is played or queued behind other AI speech.
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[43]);
                    isEnergy = true;
                    EnergyWarrning();
                }
                break;
            case WarningType.radiation:
                if (isRadiation != true)
                {
                    NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.HighRadiationWarning), Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);

                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[82]);

                    isRadiation = true;
                    RadiationWarrning();
                }
                break;
            case WarningType.sleep:
                // Sleep only starts the visual pulse, with no notification or sound.
                if (isSleep != true)
                {
                    isSleep = true;
                    SleepWarrning();
                }
                break;
            case WarningType.hunger:
                if (isHunger != true)
                {
                    NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.HighHungerWarning), Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);

                    // For ints, Random.Range excludes its upper bound, so it returns 1, 2 or 3.
                    // Only 2 is even, so clip 49 plays about one time in three and clip 42 two
                    // times in three.
                    int clipId = Random.Range(1, 4) % 2 == 0 ? 49 : 42;
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[clipId]);

                    isHunger = true;
                    HungerWarrning();
                }
                break;
            case WarningType.oxygen:
                if (isOxygen != true)
                {
                    NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.LowOxygenWarning), Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[12]);
                    isOxygen = true;
                    OxygenWarrning();
                }
                break;
            case WarningType.thirst:
                if (isThirst != true)
                {
                    NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.HighThirstWarning), Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);

                    // Same one-in-three pick as hunger: clip 11 for a roll of 2, clip 22 for 1 or
                    // 3.
                    int clipId = Random.Range(1, 4) % 2 == 0 ? 11 : 22;
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[clipId]);

                    isThirst = true;
                    ThirstWarrning();
                }
                break;
        }
    }
    /// <summary>
    /// No tween is touched here. The running loop stops on its next Helper call and then fades to
    /// defaultColor, which can take up to about three seconds if the flashing tween has just
    /// started.
    /// </summary>
    public void StopWarning(WarningType type)
    {
        switch (type)
        {
            case WarningType.energy:
                isEnergy = false;
                break;
            case WarningType.radiation:
                isRadiation = false;
                break;

            case WarningType.sleep:
                isSleep = false;
                break;

            case WarningType.hunger:
                isHunger = false;
                break;

            case WarningType.oxygen:
                isOxygen = false;
                break;

            case WarningType.thirst:
                isThirst = false;
                break;
        }
    }
    /// <summary>
    /// Only the Energy tween carries the OnComplete that continues the chain; the Face tween runs
    /// alongside it with the same timing.
    /// </summary>
    public void EnergyWarrning(bool useRealtime = false)
    {
        Face.DOColor(alertColor, 1f).SetUpdate(useRealtime);
        Energy.DOColor(alertColor, 1f).SetUpdate(useRealtime).OnComplete(() => { EnergyHelper(useRealtime); });
    }
    /// <summary>
    /// Checks isEnergy after every alert tween. True continues the loop through flashingColor, and
    /// false ends it at defaultColor. The useRealtime value is passed on, so a tutorial loop stays
    /// on unscaled time.
    /// </summary>
    public void EnergyHelper(bool useRealtime = false)
    {
        if (isEnergy)
        {
            Face.DOColor(flashingColor, 1f).SetUpdate(useRealtime);
            Energy.DOColor(flashingColor, 1f).SetUpdate(useRealtime).OnComplete(() => { EnergyWarrning(useRealtime); });
        }
        else
        {
            Face.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
            Energy.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
        }
    }

    /// <summary>
    /// Radiation, oxygen, sleep, hunger and thirst each follow the same Warrning and Helper pattern
    /// as energy, on their single Image.
    /// </summary>
    private void RadiationWarrning(bool useRealtime = false)
    {
        Radiation.DOColor(alertColor, 1f).SetUpdate(useRealtime).OnComplete(() => { RadiationHelper(useRealtime); });
    }
    public void RadiationHelper(bool useRealtime = false)
    {
        if (isRadiation)
        {
            Radiation.DOColor(flashingColor, 1f).SetUpdate(useRealtime).OnComplete(() => { RadiationWarrning(useRealtime); });
        }
        else
            Radiation.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
    }
    private void OxygenWarrning(bool useRealtime = false)
    {
        Oxygen.DOColor(alertColor, 1f).SetUpdate(useRealtime).OnComplete(() => { OxygenHelper(useRealtime); });
    }
    private void OxygenHelper(bool useRealtime = false)
    {
        if (isOxygen)
        {
            Oxygen.DOColor(flashingColor, 1f).SetUpdate(useRealtime).OnComplete(() => { OxygenWarrning(useRealtime); });
        }
        else
            Oxygen.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
    }

    private void SleepWarrning(bool useRealtime = false)
    {
        Sleep.DOColor(alertColor, 1f).SetUpdate(useRealtime).OnComplete(() => { SleepHelper(useRealtime); });
    }
    private void SleepHelper(bool useRealtime = false)
    {
        if (isSleep)
        {
            Sleep.DOColor(flashingColor, 1f).SetUpdate(useRealtime).OnComplete(() => { SleepWarrning(useRealtime); });
        }
        else
            Sleep.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
    }

    private void HungerWarrning(bool useRealtime = false)
    {
        Hunger.DOColor(alertColor, 1f).SetUpdate(useRealtime).OnComplete(() => { HungerHelper(useRealtime); });
    }
    private void HungerHelper(bool useRealtime = false)
    {
        if (isHunger)
        {
            Hunger.DOColor(flashingColor, 1f).SetUpdate(useRealtime).OnComplete(() => { HungerWarrning(useRealtime); });
        }
        else
            Hunger.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
    }

    private void ThirstWarrning(bool useRealtime = false)
    {
        Thirst.DOColor(alertColor, 1f).SetUpdate(useRealtime).OnComplete(() => { ThirstHelper(useRealtime); });
    }
    private void ThirstHelper(bool useRealtime = false)
    {
        if (isThirst)
        {
            Thirst.DOColor(flashingColor, 1f).SetUpdate(useRealtime).OnComplete(() => { ThirstWarrning(useRealtime); });
        }
        else
            Thirst.DOColor(defaultColor, 1f).SetUpdate(useRealtime);
    }

    /// <summary>
    /// Changes battery icon based on value of currently used energy
    /// </summary>
    /// <param name="value"> Value of energy in range from 0 to 1 where 1 is full energy </param>
    public void setEnergyIn(float value)
    {
        // The fill snaps to quarter steps that round up: 0.6 gives 0.75, 0.1 gives 0.25, and only
        // values at or below 0 give an empty icon.
        if (value > 0.75f)
        {
            EnergyIn.fillAmount = 1;
        }
        else if (value > 0.5f)
        {
            EnergyIn.fillAmount = 0.75f;
        }
        else if (value > 0.25f)
        {
            EnergyIn.fillAmount = 0.5f;
        }
        else if (value > 0)
        {
            EnergyIn.fillAmount = 0.25f;
        }
        else
        {
            EnergyIn.fillAmount = 0;
        }

        // Color.Lerp clamps its factor to 0..1, so values outside the range give the end colors.
        Color tempOutColor = Color.Lerp(alertOutlineBatteryColor, defaultOutlineBatteryColor, value);
        EnergyOut.color = tempOutColor;

        Color tempInColor;
        // The range is split in two halves. For 0.75 the factor is (0.75-0.5)*2 = 0.5, halfway
        // between the 50 and 100 percent colors. For 0.2 it is 0.4, between the 0 and 50 percent
        // colors.
        if (value > 0.5f)
            tempInColor = Color.Lerp(fillBattery50Percent, fillBattery100Percent, (value - 0.5f) * 2);
        else
            tempInColor = Color.Lerp(fillBattery0Percent, fillBattery50Percent, (value) * 2);

        // The fill takes the outline's alpha so both parts of the icon fade together.
        tempInColor.a = tempOutColor.a;

        EnergyIn.color = tempInColor;
    }

    void TestOxygenAlert()
    {
        StartWarning(WarningType.oxygen);
    }

    void StopTest()
    {
        StopWarning(WarningType.oxygen);
    }

    void TestEnergyAlert()
    {
        StartWarning(WarningType.energy);
    }
    void StopEnergyTest()
    {
        StopWarning(WarningType.energy);
    }

    /// <summary>
    /// Turn off all warnings
    /// </summary>
    public void StopAllWarnings()
    {
        // Only clears all six flags. Each indicator fades to defaultColor when its loop next
        // reaches its Helper.
        StopWarning(WarningType.energy);
        StopWarning(WarningType.hunger);
        StopWarning(WarningType.sleep);
        StopWarning(WarningType.oxygen);
        StopWarning(WarningType.thirst);
        StopWarning(WarningType.radiation);
    }

}
