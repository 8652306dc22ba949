/*
 * Shows a localized control tip and icon for a requested input type and keeps them in step with
 * the last used input device. Start publishes the static Instance and shows the movement tip.
 * SetProperTip chooses the tip, refreshes the controls panel and records the device. RefreshTip
 * redraws the stored tip only when PadDetector reports a different device.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class InfoData
{
    public InfoTyme RequestType;
    public KeyTranslation Info;
    public Sprite icon;
}

public class MovmentInfo : MonoBehaviour
{
    public static MovmentInfo Instance;

    public InfoData[] Tips;
    public TextMeshProUGUI controlsText;
    [SerializeField]
    private Image icon;
    public ControlsInformation ControlsInformation => controlsInformation;
    [SerializeField]
    private ControlsInformation controlsInformation;

    InfoData currentData;
    Rewired.Controller shownDevices;
    void Start()
    {
        Instance = this;
        SetProperTip(InfoTyme.MOVEMENT);
    }

    public void SetProperTip(InfoTyme value)
    {
        for (int i = 0; i < Tips.Length; i++)
        {
            // There is no break, so if several entries share a type, the last one wins. With no
            // match, the text and icon keep their old values.
            if (Tips[i].RequestType == value)
            {
                controlsText.text = Language.Get(Tips[i].Info);
                icon.sprite = Tips[i].icon;
                currentData = Tips[i];
            }
        }
        controlsInformation.RefreshControls(value);
        shownDevices = PadDetector.Instance.GetLastUsedDevice();
    }
    public void RefreshTip()
    {
        if (currentData == null)
        {
            return;
        }
        // Compares references, so the tip is redrawn only when a different device object is
        // returned.
        if ((object)shownDevices != (object)PadDetector.Instance.GetLastUsedDevice())
        {
            shownDevices = PadDetector.Instance.GetLastUsedDevice();
            controlsText.text = Language.Get(currentData.Info);
            icon.sprite = currentData.icon;
        }
    }
}
