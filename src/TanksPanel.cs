/*
 * A change panel that shows and controls a group of SingleWaterDevice tanks. Awake registers
 * listeners on each device and sums their capacities. Volume changes refresh the per-device labels
 * and, once a rover is connected, send it the fill fraction and per-device values. Transport state
 * changes toggle the "transporting" text. The player picks a target volume for actualWaterDevice
 * by typing it or by holding left/right, then starts a fill or empty toward it.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TanksPanel : ChangePanel {
    public List<SingleWaterDevice> waterDevices = new List<SingleWaterDevice>();

    [SerializeField]
    private List<TextMeshProUGUI>
        currentWaterDevivesVolume = new List<TextMeshProUGUI>();

    public InputField targetVolumeIF;
    [HideInInspector]
    public SingleWaterDevice actualWaterDevice;
    public GameObject transportingText;

    /// <summary>
    /// Total capacity, built in Awake by adding each device's maximum onto the serialized value. It
    /// equals the plain sum only if the serialized value starts at 0.
    /// </summary>
    public float storageMax;

    private Coroutine corTargetNumber;

    public RoverPanelController connectedRover;

    public Trailer.SemiTruckType tankType;

    /// <summary>
    /// Snapshot of one device's current and maximum store and substance type, sent to the rover.
    /// </summary>
    public struct SubstanceDataToSend {
        public float ActualValue;
        public float MaxValue;
        public SubstanceType substanceType;
    }

    /// <summary>
    /// Sends the rover the combined fill fraction. Example: stores of 30 and 50 with storageMax 200
    /// give 0.4. A storageMax of 0 makes the float division give NaN or infinity.
    /// </summary>
    public void connectRover(RoverPanelController rover) {
        connectedRover = rover;
        float actualStore = 0;
        foreach (SingleWaterDevice waterDevice in waterDevices) {
            actualStore += waterDevice.getActualStore();
        }

        connectedRover.fillStorage(tankType, actualStore / storageMax);
        ShowSubstancesData();
    }

    /// <summary>
    /// Same report as connectRover but to the rover already connected, so connectedRover must be
    /// set.
    /// </summary>
    public void sendStorageInfoToRover() {
        float actualStore = 0;
        foreach (SingleWaterDevice waterDevice in waterDevices) {
            actualStore += waterDevice.getActualStore();
        }

        connectedRover.fillStorage(tankType, actualStore / storageMax);
        ShowSubstancesData();
    }

    private void ShowSubstancesData() {
        // With one device or none, the combined fraction says it all, so the per-device breakdown
        // is hidden.
        if (waterDevices.Count <= 1) {
            connectedRover.HideStoredValues();
        }
        else {
            SubstanceDataToSend[] substancesData = new SubstanceDataToSend[waterDevices.Count];
            for (int i = 0; i < waterDevices.Count; i++) {
                substancesData[i].ActualValue = waterDevices[i].getActualStore();
                substancesData[i].MaxValue = waterDevices[i].maxStoreValue;
                substancesData[i].substanceType = waterDevices[i].substanceType;
            }

            connectedRover.ShowStoredValues(tankType, substancesData);
        }
    }

    /// <summary>
    /// The first device is the default transport target. Panels with no devices leave it null, and
    /// the transport methods then need it set through changeActualWaterDevice.
    /// </summary>
    public override void Awake() {
        base.Awake();
        if (waterDevices.Count > 0) {
            actualWaterDevice = waterDevices[0];
        }
        foreach (SingleWaterDevice singleWaterDevice in waterDevices) {
            singleWaterDevice.storeValue.AddChangeListener(onChangeVolume);
            singleWaterDevice.doFillEmptyCor.AddChangeListener(onChangeCoroutine);
        }
        foreach (SingleWaterDevice singleWaterDevice in waterDevices) {
            storageMax += singleWaterDevice.maxStoreValue;
        }
    }

    /// <summary>
    /// Shows the text while any device holds a running fill/empty coroutine.
    /// </summary>
    private void onChangeCoroutine() {
        bool isTransporting = false;
        foreach (SingleWaterDevice singleWaterDevice in waterDevices) {
            if (singleWaterDevice.doFillEmptyCor.Get() != null) {
                isTransporting = true;
            }
        }

        transportingText.SetActive(isTransporting);
    }

    private void Start() {
        onChangeVolume();
    }

    /// <summary>
    /// Label i shows device i as whole numbers, so currentWaterDevivesVolume needs at least as many
    /// entries as waterDevices. The casts truncate: 12.7 of 100 shows "12/100".
    /// </summary>
    public void onChangeVolume() {
        int i = 0;
        foreach (SingleWaterDevice singleWaterDevice in waterDevices) {
            currentWaterDevivesVolume[i].text =
                ((int)singleWaterDevice.getActualStore()).ToString() + "/" +
                ((int)singleWaterDevice.maxStoreValue).ToString();
            i++;
        }

        // Unity's object check also treats a destroyed rover as absent.
        if (connectedRover) {
            sendStorageInfoToRover();
        }
    }

    /// <summary>
    /// Keeps the typed target within 0 and the device maximum. A lone "-" is cleared. Example:
    /// maximum 250.5 and input 300 become "250". Text that int.Parse cannot read throws.
    /// </summary>
    public void checkTargetVolume() {
        if (targetVolumeIF.text == "-") {
            targetVolumeIF.text = ("");
        }
        else if (targetVolumeIF.text != "") {
            if (int.Parse(targetVolumeIF.text) > actualWaterDevice.maxStoreValue) {
                targetVolumeIF.text = ((int)actualWaterDevice.maxStoreValue).ToString();
            }
            else if (int.Parse(targetVolumeIF.text) < 0) {
                targetVolumeIF.text = (0).ToString();
            }
        }
    }

    /// <summary>
    /// Empty text means a target of 0, which empties the device. Below the current store it
    /// empties, above it fills, and an equal target does nothing.
    /// </summary>
    public void startTransport() {
        int targetOfDoFillEmptyStore = 0;
        if (targetVolumeIF.text != "") {
            targetOfDoFillEmptyStore = int.Parse(targetVolumeIF.text);
        }

        if (targetOfDoFillEmptyStore < actualWaterDevice.getActualStore()) {
            actualWaterDevice.doEmptyStore(targetOfDoFillEmptyStore);
        }
        else if (targetOfDoFillEmptyStore > actualWaterDevice.getActualStore()) {
            actualWaterDevice.doFillStore(targetOfDoFillEmptyStore);
        }
    }

    public void stopTransport() {
        actualWaterDevice.stopDoFillEmptyStore();
    }

    public void changeActualWaterDevice(SingleWaterDevice newDevice) {
        actualWaterDevice = newDevice;
    }

    public void startDesireChange() {
        corTargetNumber = StartCoroutine(desireAmountChanging());
    }

    /// <summary>
    /// Must follow startDesireChange, since corTargetNumber is only assigned there.
    /// </summary>
    public void stopDesireChange() {
        StopCoroutine(corTargetNumber);
    }

    public void setMaxTarget() {
        targetVolumeIF.text = ((int)actualWaterDevice.maxStoreValue).ToString();
    }

    public void setMinTarget() {
        targetVolumeIF.text = (0).ToString();
    }

    /// <summary>
    /// While horizontal input is held, the target moves by 10 at once. Then numberFrames counts
    /// nine held frames, after which it moves by 10 every frame until the input is released, which
    /// resets both counters. Results are not clamped here.
    /// </summary>
    protected System.Collections.IEnumerator desireAmountChanging() {
        // The frame the coroutine starts in is skipped before input is read.
        yield return null;
        bool firstFrame = true;
        int numberFrames = 0;
        while (true) {
            if (Input.GetAxis("Horizontal") > 0) {
                if (firstFrame || numberFrames > 8) {
                    firstFrame = false;
                    if (targetVolumeIF.text == "") {
                        targetVolumeIF.text = (0).ToString();
                    }

                    targetVolumeIF.text = (int.Parse(targetVolumeIF.text) + 10).ToString();
                }
                else {
                    numberFrames++;
                }
            }
            else if (Input.GetAxis("Horizontal") < 0) {
                if (firstFrame || numberFrames > 8) {
                    firstFrame = false;
                    if (targetVolumeIF.text == "") {
                        targetVolumeIF.text = (0).ToString();
                    }

                    targetVolumeIF.text = (int.Parse(targetVolumeIF.text) - 10).ToString();
                }
                else {
                    numberFrames++;
                }
            }
            else {
                firstFrame = true;
                numberFrames = 0;
            }

            yield return null;
        }
    }
}
