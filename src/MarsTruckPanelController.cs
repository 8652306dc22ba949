/*
 * Updates the truck's tablet panel: trailer fill bars and percentages, the attached-vehicle icon
 * and label, and the unload question, emergency question and progress panels. It finds its
 * MarsTruckEnabler through the references holder in Start, so the state-dependent methods and
 * button handlers rely on Start having run. The unload buttons reset the progress display to 0%
 * and then hand the drop to the current truck state.
 */
using Evlemex.OccupyMars.Rover;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class MarsTruckPanelController : MonoBehaviour, IVehiclePanelController, ILightVehicleReference
{
    [SerializeField] private LightVehicleReferencesHolder _lightVehicleReferenceHolder;
    private MarsTruckEnabler marsTruckEnabler;

    [SerializeField] private Image[] trailerProgressBars;
    [SerializeField] private TMP_Text[] trailerFillAmountTexts;
    [SerializeField] private TMP_Text loadTypeText;
    [SerializeField] private Image vehicleImage;
    [SerializeField] private Image trailerUnloadProgressBar;
    [SerializeField] private TMP_Text trailerUnloadProgressText;
    [SerializeField] private GameObject unloadQuestionPanel;
    [SerializeField] private GameObject unloadProgressPanel;
    [SerializeField] private GameObject emergencyUnloadQuestionPanel;
    [SerializeField] private int minPercentageValue;

    public LightVehicleReferencesHolder LightVehicleReferenceHolder
    {
        get => _lightVehicleReferenceHolder;
        set => _lightVehicleReferenceHolder = value;
    }

    public VehicleReset VehicleReset => marsTruckEnabler.VehicleReset;

    private void Start()
    {
        marsTruckEnabler = _lightVehicleReferenceHolder.GetReference<MarsTruckEnabler>();
    }

    public void fillStorage(Trailer.SemiTruckType type, float procentage)
    {
        foreach (var trailerBar in trailerProgressBars)
        {
            trailerBar.fillAmount = procentage;
        }
        foreach (var trailerBarText in trailerFillAmountTexts)
        {
            // An empty storage shows 0%. Any other amount is rounded and clamped to at least
            // minPercentageValue, so with a minimum of 1, a fill of 0.003 (0.3%) shows 1% rather
            // than 0%.
            if (procentage == 0)
            {
                trailerBarText.text = $"{0}%";
            }
            else
            {
                trailerBarText.text = $"{ Mathf.Clamp(Mathf.Round(procentage * 100f), minPercentageValue, 100)}%";
            }
        }
        // The label chooses between the none key and the semi-trailer key based only on whether
        // the amount is zero.
        loadTypeText.text = Language.Get(procentage == 0 ? KeyTranslation.RVRSemiTruckNone : KeyTranslation.RVRTrailerSemiType);
        

    }
    public void RefreshUnloadProgressPanel(float percentUnload,
                                    RoverPanelController.ProgressRoverNotification.ProgressType progressType)
    {
        // A value of 0.456 fills the bar to 0.456 and shows as 46%.
        trailerUnloadProgressBar.fillAmount = percentUnload;
        trailerUnloadProgressText.text = $"{Mathf.Round(percentUnload * 100)}%";
    }

    /// <summary>
    /// Final unload goes from MarsTruckState_Drivable_ResourcesAttached to MarsTruckState_Unloading so panel should be invisible.
    /// </summary>
    public void SetUnloadQuestionPanelActive(bool active)
    {
        // The question panel is toggled only in Drivable_ResourcesAttached, and toggling it also
        // hides the progress panel.
        var currentStateIndex = marsTruckEnabler.CurrentState.GetType();
        if (currentStateIndex != LightVehicleStateAbstract
                                 .LightVehicleState.Drivable_ResourcesAttached)
        {
            return;
        }
        unloadQuestionPanel.SetActive(active);
        unloadProgressPanel.SetActive(false);
    }

    public void SetEmergencyUnloadQuestionPanelActive(bool active)
    {
        // Ignored while unloading, so the emergency question cannot appear during an unload.
        var currentStateIndex = marsTruckEnabler.CurrentState.GetType();
        if (currentStateIndex == LightVehicleStateAbstract
                                 .LightVehicleState.Unloading)
        {
            return;
        }
        emergencyUnloadQuestionPanel.SetActive(active);
    }

    public void SetUnloadProgressPanelActive(bool active)
    {
        // Shows or hides the progress panel and always hides both question panels.
        unloadProgressPanel.SetActive(active);
        unloadQuestionPanel.SetActive(false);
        emergencyUnloadQuestionPanel.SetActive(false);
    }

    public void OnUnloadButtonClicked()
    {
        RefreshUnloadProgressPanel(0.0f, RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);
        marsTruckEnabler.CurrentState.Drop();
    }

    public void OnEmergencyUnloadButtonClicked()
    {
        RefreshUnloadProgressPanel(0.0f, RoverPanelController.ProgressRoverNotification.ProgressType.UNLOAD);
        marsTruckEnabler.CurrentState.EmergencyDrop();
    }

    public void OnAttachedVehicleChanged(bool isAttached, VehicleUnitVitals vehicleUnitVitals)
    {
        // With nothing attached the vitals may be null, so only the icon is hidden and the none
        // label is set before returning.
        vehicleImage.enabled = isAttached;
        if (!isAttached)
        {
            loadTypeText.text = Language.Get(KeyTranslation.RVRSemiTruckNone);
            return;
        }
        vehicleImage.sprite = vehicleUnitVitals.tabletIcon;
        loadTypeText.text = Language.Get(vehicleUnitVitals.translateKey); 
    }
}
