using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.FuseManagement;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.FuseManagement
{
    /// <summary>
    /// Handles all UI related interactions relating to electricity UI panel of the associated powerdevice.
    /// This includes updating pointer enter/exit of the fuse indicators, switch change events and overall UI needs.
    /// Example of the hierarchy: 
    /// powerDevice
    ///     FUSEBOX UI
    ///         DevicePowerUsageFuseBoxUI
    ///             generalPowerObject
    ///                 FusePanel
    ///                     Fuse 0,1,2
    ///     ...other scripts
    /// </summary>
    public class DevicePowerUsageFuseBoxUI : MonoBehaviour
    {
        /// <summary>
        /// Leds are indexed like FuseBox.fuses and need at least as many entries.
        /// </summary>
        [System.Serializable]
        private struct AssignedFuseBox
        {
            public DevicePowerUsageFuseBox PowerUsageFuseBox;
            public FuseBox FuseBox;
            public Image[] Leds;
        }

        [System.Serializable]
        private struct FusesStateLeds
        {
            public Sprite LedIcon;
            public Sprite InvalidFuseIcon;
            public Color InvalidFuseColor;

            public Color OnColor;
            public Color OffColor;
        }

        /// <summary>
        /// Object that displays generic power system info. Needs assigning in the inspector
        /// </summary>
        [System.Serializable]
        private struct GeneralPowerInfo
        {
            public GameObject GameObject;

            public TextMeshProUGUI PowerUsedDayTxt;
            public TextMeshProUGUI PowerProducedDayTxt;
            public TextMeshProUGUI PowerUsedNightTxt;
            public TextMeshProUGUI PowerProducedNightTxt;
            public Sprite EmptyDeviceIcon;

            public Transform DevicesListContainer;
            public GameObject DevicesListTemplate;
            [System.NonSerialized]
            public GameObject[] DevicesListEntries; /* this is not supposed to be assigned in inspector */
        }

        [System.Serializable]
        private struct DeviceInfo //Used when hovering over device leds, displays relevant device info
        {
            public GameObject GameObject;

            public Image DeviceIcon;
            public Sprite DefaultDeviceIcon;
            public GameObject ConstructionInProgressIcon;
            public TextMeshProUGUI DeviceNameTxt;

            public TextMeshProUGUI PowerUsedDayTxt;
            public TextMeshProUGUI PowerUsedNightTxt;

            public GameObject PowerOnlineObject;
            public GameObject PowerOfflineObject;
        }

        [SerializeField]
        private List<AssignedFuseBox> fuseBoxes;

        [SerializeField]
        private FusesStateLeds ledsSettings;

        [Space]
        [SerializeField]
        private GeneralPowerInfo generalPowerInfo;
        [SerializeField]
        private DeviceInfo deviceInfo;
        [SerializeField]
        private GameObject noDeviceFoundInfo;

        [SerializeField]
        private BuildingsSectionData buildingsSectionData;

        private DevicePowerUsageFuseBox[] devicePowerUsageFuseBoxes;
        private SinglePowerDevice singlePowerDevice;
        private PieceParameters parentPiece;

        private DevicePowerUsageController displayedDevice = null;

        private bool initialized = false;
        private int allFusesAmount = 0;

        /// <summary>
        /// Runs once. The guard also keeps allFusesAmount from being added to twice. One list entry
        /// is made per fuse across all boxes. Boxes with 3 and 2 fuses give 5 entries: the template
        /// plus four clones.
        /// </summary>
        public void Initialize()
        {
            if (initialized)
            {
                return;
            }

            parentPiece = GetComponentInParent<PieceParameters>();
            singlePowerDevice = parentPiece.powerDevice;
            foreach (AssignedFuseBox fuseBox in fuseBoxes)
            {
                fuseBox.FuseBox.eventAfterChange += onFuseChange;
                int fuses = fuseBox.FuseBox.fuses.Length;
                allFusesAmount += fuses;
            }

            generalPowerInfo.DevicesListEntries = new GameObject[allFusesAmount];

            for (int i = 0; i < allFusesAmount; i++)
            {
                GameObject instance;
                if (i == 0)
                {
                    // The template itself becomes entry 0 rather than staying a hidden source.
                    instance = generalPowerInfo.DevicesListTemplate;
                }
                else
                {
                    instance = Instantiate(generalPowerInfo.DevicesListTemplate, generalPowerInfo.DevicesListContainer);
                }

                generalPowerInfo.DevicesListEntries[i] = instance;
            }

            initialized = true;
        }
        public void onPanelEnable()
        {
            if (!initialized)
            {
                Initialize();
            }
            DisplayGeneralPowerInfo();
            UpdateIcons();
        }

        /// <summary>
        /// Look through all powerUsageFuseBoxes assigned & no matter if their Panel is closed or not find out what devices are assigned to what fuses (and remove references if device is destroyed)
        /// </summary>
        private void UpdateDevicesList()
        {
            List<DevicePowerUsageController> assignedControllers = new List<DevicePowerUsageController>();
            foreach (AssignedFuseBox fuseBox in fuseBoxes)
            {
                assignedControllers.AddRange(fuseBox.PowerUsageFuseBox.GetAllControllers());
            }

            for (int i = 0; i < assignedControllers.Count; i++)
            {
                Sprite connectedDeviceIcon;
                if (assignedControllers[i] == null || assignedControllers[i].Piece == null)
                {
                    connectedDeviceIcon = generalPowerInfo.EmptyDeviceIcon;
                }
                else
                {
                    SingleBuilding building = buildingsSectionData.GetBuilding(assignedControllers[i].Piece.Name);
                    if (building != null)
                    {
                        connectedDeviceIcon = building.image;
                    }
                    else
                    {
                        connectedDeviceIcon = generalPowerInfo.EmptyDeviceIcon;
                    }
                }

                // Each entry needs a TextMeshProUGUI somewhere below it for the label and an Image
                // on its second child for the icon.
                generalPowerInfo.DevicesListEntries[i].GetComponentInChildren<TextMeshProUGUI>().text = $"#{i + 1}";
                generalPowerInfo.DevicesListEntries[i].transform.GetChild(1).GetComponent<Image>().sprite = connectedDeviceIcon;
            }
        }

        /// <summary>
        /// This should be called whenever state of fuse changes. However when save is being loaded this method is also called so 
        /// to prevent unnecessary calls we check if any action when fuseswitch is switched off or its fuse is broken and return
        /// </summary>
        public void onFuseChange(FuseBox box, Fuse fuse, bool anyAction)
        {
            if (anyAction)
                return;

            if (!initialized)
            {
                Initialize();
            }
            UpdateIcons();
            UpdateDeviceInfoPowerObject(); //this is done to display indication whether or not device is affected when hovering over the led
        }

        /// <summary>
        /// Update both leds in device's hierarchy (powerDevice/FUSEBOX UI/generalPowerObject/) regarding status of all the fuses 
        /// generalPowerObject leds reflect power that device got from the main powersystem,
        /// while all powerusagefuseboxleds reflect whether that device is getting power
        /// if any error is caught anywhere in the process leds will be set invalid.
        /// </summary>
        private void UpdateIcons()
        {
            // The box light follows whether the power device has enough power. A led is invalid
            // when its fuse is damaged, out of its slot or has no device. Otherwise it shows the
            // off colour when the switch is off or power is short. The invalid case sets the
            // invalid sprite; the other cases restore the normal led sprite.
            bool hasEnoughValue = singlePowerDevice.isEnoughValue();

            foreach (AssignedFuseBox fuseBox in fuseBoxes)
            {
                fuseBox.FuseBox.SetLightColor(hasEnoughValue);

                Image[] leds = fuseBox.Leds;

                for (int i = 0; i < fuseBox.FuseBox.fuses.Length; i++)
                {
                    if (fuseBox.FuseBox.fuses[i].damaged ||
                        !fuseBox.FuseBox.fuses[i].IsInSlot() ||
                        fuseBox.PowerUsageFuseBox.GetControllerAssignedToFuse(i) == null)
                    {
                        fuseBox.Leds[i].sprite = ledsSettings.InvalidFuseIcon;
                        fuseBox.Leds[i].color = ledsSettings.InvalidFuseColor;
                    }
                    else
                    {
                        leds[i].sprite = ledsSettings.LedIcon;
                        if (!fuseBox.FuseBox.fuses[i].fuseSwitch.IsOn || !hasEnoughValue)
                        {
                            leds[i].color = ledsSettings.OffColor;
                            continue;
                        }
                        leds[i].color = ledsSettings.OnColor;
                    }
                }
            }
        }

        /// <summary>
        /// A fuse with no device shows the no-device panel instead of device details.
        /// </summary>
        public void onPointerEnterFuse(int fuseIndex, FusePointerEvents.EnterType enterType, DevicePowerUsageFuseBox fuseBox)
        {
            if (!initialized)
            {
                Initialize();
            }
            DevicePowerUsageController powerUsageController = fuseBox.GetControllerAssignedToFuse(fuseIndex);
            if (powerUsageController == null)
            {
                DisplayNoDeviceFoundInfo();
                return;
            }

            DisplayDeviceInfo(powerUsageController);
        }

        public void onPointerExitFuse(int fuseIndex, FusePointerEvents.EnterType enterType, DevicePowerUsageFuseBox fuseBox)
        {
            if (!initialized)
            {
                Initialize();
            }
            DisplayGeneralPowerInfo();
        }

        /// <summary>
        /// Called when user points towards fuse indicator that does not have any device assigned 
        /// </summary>
        private void DisplayNoDeviceFoundInfo()
        {
            generalPowerInfo.GameObject.SetActive(false);
            deviceInfo.GameObject.SetActive(false);

            noDeviceFoundInfo.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the section's day and night production and use with two decimals, so 3.5 produced
        /// reads "+ 3.50". The device list is refreshed each time this view is shown, on panel
        /// enable and on pointer exit.
        /// </summary>
        private void DisplayGeneralPowerInfo()
        {
            generalPowerInfo.GameObject.SetActive(true);
            deviceInfo.GameObject.SetActive(false);

            noDeviceFoundInfo.gameObject.SetActive(false);

            float produce = singlePowerDevice.getSection().GeHowManyCanGetPerHourDay(out _, out _);
            float produceNight = singlePowerDevice.getSection().GeHowManyCanGetPerHourNight(out _, out _);

            float spend = singlePowerDevice.getSection().GetValuePerHourDay();
            float spendNight = singlePowerDevice.getSection().GetValuePerHourNight();
            generalPowerInfo.PowerProducedDayTxt.text = $"+ {produce:F2}";
            generalPowerInfo.PowerUsedDayTxt.text = $"- {spend:F2}";
            generalPowerInfo.PowerProducedNightTxt.text = $"+ {produceNight:F2}";
            generalPowerInfo.PowerUsedNightTxt.text = $"- {spendNight:F2}";


            UpdateDevicesList();
        }


        /// <summary>
        /// Stores the device so later fuse changes can refresh its online indicator. The lookup
        /// uses the piece name. When no building matches, the raw name and the default icon are
        /// used. A null translation shows as empty text.
        /// </summary>
        private void DisplayDeviceInfo(DevicePowerUsageController powerUsageController)
        {
            generalPowerInfo.GameObject.SetActive(false);
            noDeviceFoundInfo.SetActive(false);

            deviceInfo.GameObject.SetActive(true);
            displayedDevice = powerUsageController;

            BuildingPiece piece = powerUsageController.GetComponent<BuildingPiece>();

            SingleBuilding building = buildingsSectionData.GetBuilding(piece.Name);
            if (building != null)
            {
                deviceInfo.DeviceIcon.sprite = building.image;
                deviceInfo.DeviceNameTxt.text = Language.Get(building.nameTranslationKey) ?? "";
            }
            else
            {
                deviceInfo.DeviceNameTxt.text = piece.Name ?? "";
                deviceInfo.DeviceIcon.sprite = deviceInfo.DefaultDeviceIcon; //if no image found assign default 
            }
            deviceInfo.PowerUsedDayTxt.text = "- " + powerUsageController.ElectricityUsedPerHourDay.ToString("F2");
            deviceInfo.PowerUsedNightTxt.text = "- " + powerUsageController.ElectricityUsedPerHourNight.ToString("F2");

            UpdateDeviceInfoPowerObject();
        }

        /// <summary>
        /// Exactly one indicator is turned on. It shows construction until the controller is
        /// initialized, then online or offline by IsActivated. displayedDevice is not cleared on
        /// pointer exit, so the indicator keeps updating while hidden.
        /// </summary>
        private void UpdateDeviceInfoPowerObject()
        {
            if (displayedDevice == null)
                return;

            deviceInfo.ConstructionInProgressIcon.SetActive(false);
            deviceInfo.PowerOfflineObject.SetActive(false);
            deviceInfo.PowerOnlineObject.SetActive(false);

            if (!displayedDevice.Initialized)
            {
                deviceInfo.ConstructionInProgressIcon.SetActive(true);
                return;
            }
            if (displayedDevice.IsActivated)
            {
                deviceInfo.PowerOnlineObject.SetActive(true);
            }
            else
            {
                deviceInfo.PowerOfflineObject.SetActive(true);
            }
        }
    }
}
