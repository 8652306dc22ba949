/*
 * Extends the base vehicle screen with truck controls: a tipper button whose look follows whether
 * the tipper opened, an oxygen gauge, and a storage panel that appears with the quad screen unless
 * the no-board sprite is active.
 */
using Evlemex.OccupyMars.Rover;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

public class MarsTruckScreenController : BaseVehicleScreenController
{
    [SerializeField] private Image tipperButton;
    [SerializeField] private MarsTruckData marsTruckData;

    [SerializeField] private TextMeshProUGUI oxygenLevelValueText;
    [SerializeField] private Image oxygenSlider;
    [SerializeField] private GameObject truckStoragePanel;
    private MarsTruckEnabler marsTruckEnabler => vehicleEnabler as MarsTruckEnabler;

    void Awake()
    {
    }

    public void ToggleTipper()
    {
        marsTruckEnabler.ToggleTipper(out var openingStarted);
        OnButtonChange(openingStarted, tipperButton);
    }

    public void OnOxygenChange()
    {
        // The fill is the current store over the maximum; a store of 30 out of 120 gives 0.25 and
        // a 25% label. The text is clamped to the range 0 to 100, but the slider receives the raw
        // ratio.
        float procentage = marsTruckData.OxygenDevice.getActualStore() / marsTruckData.OxygenDevice.getMaxStore();
        oxygenSlider.fillAmount = procentage;
        int value = Mathf.Clamp((int)(procentage * 100f), 0, 100);
        oxygenLevelValueText.text = value.ToString() + "%";
    }

    public override void OnQuadActivation()
    {
        base.OnQuadActivation();
        if (!noBoardSprite.activeSelf)
        {
            truckStoragePanel.SetActive(true);
        }
    }
    public override void OnQuadDeactivation()
    {
        base.OnQuadDeactivation();
        if (!noBoardSprite.activeSelf)
        {
            truckStoragePanel.SetActive(false);
        }
    }
}
