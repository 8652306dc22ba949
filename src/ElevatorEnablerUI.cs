/*
 * Shows the elevator's up and down buttons and its floor number. UpdateUI hides the whole panel
 * when IsElevatorActive fails; otherwise it reapplies the remembered block state and the floor
 * text. It runs on Start, on each change of the power device's valueGainedPer10Min, and from
 * ElevatorEnabler after floor changes. BlockButtons and UnBlockButtons swap each arrow with a
 * blank object.
 */
using TMPro;
using UnityEngine;

public class ElevatorEnablerUI : MonoBehaviour
{
    [SerializeField]
    private GameObject elevatorUI_Parent;
    [SerializeField]
    private GameObject buttonUp;
    [SerializeField]
    private GameObject buttonDown;
    [SerializeField]
    private GameObject buttonUp_blank;
    [SerializeField]
    private GameObject buttonDown_blank;
    [SerializeField]
    private TMP_Text floorNumber;

    private ElevatorEnabler elevatorEnabler;
    /// <summary>
    /// Remembered so a refresh from UpdateUI keeps whichever block state the enabler last set.
    /// </summary>
    private bool buttonsBlocked;


    void Start()
    {
        elevatorEnabler = GetComponent<ElevatorEnabler>();
        if (elevatorEnabler.SinglePowerDevice != null)
        {
            // Keeps the panel in step with power changes; OnDestroy removes the listener.
            elevatorEnabler.SinglePowerDevice.valueGainedPer10Min.AddChangeListener(UpdateUI);
        }
        UpdateUI();
    }

    void OnDestroy()
    {
        if (elevatorEnabler != null && elevatorEnabler.SinglePowerDevice != null)
        {
            elevatorEnabler.SinglePowerDevice.valueGainedPer10Min.RemoveChangeListener(UpdateUI);
        }
    }

    public void UpdateUI()
    {
        bool elevatorActive = elevatorEnabler.IsElevatorActive();
        elevatorUI_Parent.SetActive(elevatorActive);
        if (!elevatorActive)
        {
            return;
        }
        elevatorEnabler.TryGoToFloor(elevatorEnabler.FloorIndex + 1);
        elevatorEnabler.TryGoToFloor(elevatorEnabler.FloorIndex - 1);
        if (buttonsBlocked)
        {
            BlockButtons();
        }
        else
        {
            UnBlockButtons();
        }

        if (floorNumber != null)
        { 
            floorNumber.text = elevatorEnabler.FloorIndex.ToString();
        }
    }

    public void BlockButtons()
    {
        buttonsBlocked = true;
        buttonUp.SetActive(false);
        buttonDown.SetActive(false);
        buttonUp_blank.SetActive(true);
        buttonDown_blank.SetActive(true);
    }

    public void UnBlockButtons()
    {
        buttonsBlocked = false;
        // An arrow shows only where TryGoToFloor accepts the neighbouring floor. With
        // numberOfFloors 3 at floor 2, floor 3 is rejected, so the blank up button shows instead.
        bool canGoUp = elevatorEnabler.TryGoToFloor(elevatorEnabler.FloorIndex + 1);
        bool canGoDown = elevatorEnabler.TryGoToFloor(elevatorEnabler.FloorIndex - 1);
        buttonUp.SetActive(canGoUp);
        buttonDown.SetActive(canGoDown);
        buttonUp_blank.SetActive(!canGoUp);
        buttonDown_blank.SetActive(!canGoDown);
    }

}
