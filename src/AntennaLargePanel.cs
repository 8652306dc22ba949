/*
 * Drives an antenna control panel. Keypad presses build a typed frequency string that is parsed
 * into the primary frequency, and potentiometers feed the frequency, range and dish rotation
 * setters. Each frame, Update collects the air objects inside a cone in front of the dish camera.
 * Up and Down move a selection cursor through those objects, and Set copies the selection to the
 * set target. Fuse callbacks block power or disable the camera image, the dish scan or the dish
 * rotation, while changePowerOn and changeMode decide which controls, canvas, camera image and
 * sine-wave line renderers are live. typingText is shared between the keypad and both
 * setPrimaryFrequency overloads, so the order of steps inside those overloads matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening.Plugins.Core.PathCore;
using Evlemex.OccupyMars.FuseManagement;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Environment = UnityEngine.Device.Environment;
using Vector3 = UnityEngine.Vector3;

public class AntennaLargePanel : MonoBehaviour
{
    /// <summary>
    /// Camera shows the dish camera image; Freq shows the frequency label and the two sine-wave
    /// line renderers.
    /// </summary>
    public enum Mode
    {
        Camera = 0,
        Freq = 1
    }

    public Mode mode;
    public Text primaryFrequencyText;
    public float primaryFrequency = 0;
    public float secondaryFrequency = 0;
    /// <summary>
    /// Half-angle in degrees of the scan cone around the dish camera's centre ray, compared in
    /// Update.
    /// </summary>
    public float angleRange = 35;
    /// <summary>
    /// Scales distanceRange to give the scan radius in Update, and decides how many range sticks
    /// setRangePower lights; the stick thresholds all fall between 0 and 1.
    /// </summary>
    public float rangePower = 0;
    public float distanceRange = 200;

    public float horizontalRotation = 0;
    public GameObject horizontalObject;
    public float verticalRotation = 0;
    public GameObject verticalObject;

    public Camera dishCamera;

    /// <summary>
    /// Rebuilt from scratch every Update; Up/Down navigation wraps around its current order.
    /// </summary>
    private List<GameObject> airObjectsInRange = new List<GameObject>();

    /// <summary>
    /// Target confirmed with the Set key; Update clears it as soon as it is no longer in
    /// airObjectsInRange.
    /// </summary>
    private GameObject settedAirObject;
    /// <summary>
    /// Cursor moved by Up and Down through airObjectsInRange; Update picks the first entry whenever
    /// it is null and the list is not empty.
    /// </summary>
    private GameObject selectedAirObject;

    public GameObject rangeSticksParent;
    private Image[] rangeSticks;

    /// <summary>
    /// Keypad buffer that holds the frequency exactly as typed, e.g. "3.0", which the float value
    /// alone cannot keep.
    /// </summary>
    private String typingText = "";

    public GameObject secondaryLineRenderer;

    public Transform primarySinStart;
    public Transform primarySinEnd;

    public Transform secondarySinStart;
    public Transform secondarySinEnd;

    public Canvas canvas;
    public Text settedText;
    public Text selectText;

    public InteractableButton[] numberButtons;
    public InteractableButton starButton;
    public InteractableButton hashButton;
    public InteractableButton powerButton;
    public InteractableButton PiButton;
    public InteractableButton UpButton;
    public InteractableButton DownButton;
    public InteractableButton SetButton;
    public InteractableButton EnterButton;
    public InteractableButton modeButton;

    public Potentiometer primaryPotentiometer;
    public Potentiometer secondaryPotentiometer;
    public Potentiometer rangePotentiometer;
    public Potentiometer horizontalPotentiometer;
    public Potentiometer verticalPotentiometer;

    public RawImage cameraRawImage;
    private bool cameraDisabled = false;
    private bool dishDisabled = false;
    private bool dishRotationDisabled = false;
    
    /// <summary>
    /// Set while fuse 1 is out; the power key is ignored until fuseEnabled clears it.
    /// </summary>
    private bool cantBePowerOn = false;

    public bool powerOn = true;

    /// <summary>
    /// The fuse index picks the subsystem: 1 forces power off and blocks the power key, 2 hides the
    /// camera image, 4 stops the dish scan and clears both targets, and 5 locks both rotation
    /// potentiometers. Other indices do nothing, and the fuse argument is not read.
    /// </summary>
    public void fuseDisabled(Fuse fuse, int index)
    {
        if (index == 1)
        {
            if (powerOn)
            {
                changePowerOn();
            }
            cantBePowerOn = true;
        }
        else if (index == 2)
        {
            cameraDisabled = true;
            cameraRawImage.enabled = false;
        }
        else if (index == 4)
        {
            dishDisabled = true;
            // The clear is done here because Update returns early while dishDisabled is set, so it
            // would not rebuild the list.
            airObjectsInRange.Clear();
            selectedAirObject = null;
            settedAirObject = null;
            changeSelectText();
            changeSetText();
        }
        else if (index == 5)
        {
            dishRotationDisabled = true;
            horizontalPotentiometer.isActive = false;
            verticalPotentiometer.isActive = false;
        }
    }

    /// <summary>
    /// Undoes fuseDisabled index by index without powering the panel back on. For index 4 it only
    /// lifts the flag, and Update refills the scan list on its next frame.
    /// </summary>
    public void fuseEnabled(Fuse fuse, int index)
    {
        if (index == 1)
        {
            cantBePowerOn = false;
        }
        else if (index == 2)
        {
            cameraDisabled = false;
            // The image is shown again only in Camera mode, because changeMode keeps it hidden in
            // Freq mode.
            if (mode == Mode.Camera)
            {
                cameraRawImage.enabled = true;
            }
        }
        else if (index == 4)
        {
            dishDisabled = false;
        }
        else if (index == 5)
        {
            dishRotationDisabled = false;
            // The rotation knobs stay inactive while the panel is off; changePowerOn turns them on
            // when power returns.
            if(powerOn){
                horizontalPotentiometer.isActive = true;
                verticalPotentiometer.isActive = true;
            }
        }
    }
    
    
    void Start()
    {
        // Applies the serialized rotation values to the dish transforms.
        setHorizontalRotation(horizontalRotation);
        setVerticalRotation(verticalRotation);
        // rangeSticks must be filled before setRangePower runs, because that method divides by its
        // length.
        rangeSticks = rangeSticksParent.GetComponentsInChildren<Image>();
        setRangePower(rangePower);
        setPrimaryFrequency(primaryFrequency);
        setSecondaryFrequency(secondaryFrequency);
        // This runs after setPrimaryFrequency and only rewrites the label, keeping the typed buffer
        // that call may have set.
        primaryFrequencyText.text = "Freq: " +
                                                 string.Format("{0:0.00}",
                                                     Math.Round(primaryFrequency, 2).ToString("F2"));
        primaryPotentiometer.volume = primaryFrequency;
        // Puts the starting values onto the knobs so they match the panel state.
        secondaryPotentiometer.volume = secondaryFrequency;
        rangePotentiometer.volume = rangePower;
        // powerOn is inverted so that changePowerOn flips it back to the Inspector value while
        // applying that state to every control.
        powerOn = !powerOn;
        changePowerOn();
        // The same trick is used for mode: it is flipped here so changeMode flips it back and
        // applies that mode's visibility.
        if (mode == Mode.Freq)
        {
            mode = Mode.Camera;
        }
        else
        {
            mode = Mode.Freq;
        }

        changeMode();
    }


    /// <summary>
    /// Writes only the local Z Euler angle and keeps X and Y from the transform.
    /// </summary>
    public void setHorizontalRotation(float howMany)
    {
        horizontalRotation = howMany;
        horizontalObject.transform.localEulerAngles = new Vector3(horizontalObject.transform.localEulerAngles.x,
            horizontalObject.transform.localEulerAngles.y, horizontalRotation);
    }

    /// <summary>
    /// Writes only the local Y Euler angle of the vertical part and keeps X and Z.
    /// </summary>
    public void setVerticalRotation(float howMany)
    {
        verticalRotation = howMany;
        verticalObject.transform.localEulerAngles = new Vector3(verticalObject.transform.localEulerAngles.x,
            verticalRotation, verticalObject.transform.localEulerAngles.z);
    }

    /// <summary>
    /// Toggles between the two modes. The line renderers are switched only while powered, so a
    /// powered-off panel keeps them hidden. The camera image stays off while fuse 2 is out.
    /// </summary>
    public void changeMode()
    {
        if (mode == Mode.Camera)
        {
            mode = Mode.Freq;
            primaryFrequencyText.enabled = true;
            cameraRawImage.enabled = false;
            if (powerOn)
            {
                this.GetComponent<LineRenderer>().enabled = true;
                secondaryLineRenderer.GetComponent<LineRenderer>().enabled = true;
            }
        }
        else
        {
            mode = Mode.Camera;
            if (!cameraDisabled)
            {
                cameraRawImage.enabled = true;
            }

            primaryFrequencyText.enabled = false;
            if (powerOn)
            {
                this.GetComponent<LineRenderer>().enabled = false;
                secondaryLineRenderer.GetComponent<LineRenderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the Set label from scratch; with no target only the prefix remains.
    /// </summary>
    public void changeSetText()
    {
        settedText.text = "Set: ";
        if (settedAirObject != null)
        {
            settedText.text += settedAirObject.name;
        }
    }

    public void changeSelectText()
    {
        selectText.text = "Select: ";
        if (selectedAirObject != null)
        {
            selectText.text += selectedAirObject.name;
        }
    }

    /// <summary>
    /// Lights stick i when rangePower is above (i + 0.5) / count. For example, with 5 sticks the
    /// thresholds are 0.1, 0.3, 0.5 and so on, so 0.35 lights two sticks and turns the other three
    /// off. A value of 1 lights every stick, because the last threshold is below 1.
    /// </summary>
    public void setRangePower(float howMany)
    {
        rangePower = howMany;
        float stickValue = 1f / rangeSticks.Length;
        float stickValueHalf = stickValue / 2;
        int i = 0;
        // Lights sticks in order and stops at the first threshold that is not passed.
        for (; i < rangeSticks.Length; i++)
        {
            if (rangePower > stickValueHalf + i * stickValue)
            {
                rangeSticks[i].gameObject.SetActive(true);
            }
            else
            {
                break;
            }
        }

        // Continues from the index where the first loop stopped and turns every remaining stick
        // off.
        for (; i < rangeSticks.Length; i++)
        {
            rangeSticks[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles one keypad press. The first chain covers mode and target navigation. The second
    /// chain is a separate if, so those keys also reach its final branch, where they match no
    /// number button and change nothing. numberButtons must hold at least ten entries, and entry i
    /// types digit i.
    /// </summary>
    public void setInformationByKey(InteractableButton wchichKey)
    {
        if (wchichKey == modeButton)
        {
            changeMode();
        }
        else if (wchichKey == UpButton)
        {
            // Steps to the next object and wraps from the last to index 0; with three objects and
            // the cursor at index 2, it moves to index 0. A null cursor, or one not found in the
            // list (index -1), is left unchanged.
            if (selectedAirObject != null)
            {
                int index = airObjectsInRange.IndexOf(selectedAirObject);
                if (index >= 0)
                {
                    if (airObjectsInRange.Count > index + 1)
                    {
                        selectedAirObject = airObjectsInRange[index + 1];
                    }
                    else
                    {
                        selectedAirObject = airObjectsInRange[0];
                    }
                }
            }

            changeSelectText();
        }
        else if (wchichKey == DownButton)
        {
            // Mirrors Up: steps back one object and wraps from index 0 to the last entry.
            if (selectedAirObject != null)
            {
                int index = airObjectsInRange.IndexOf(selectedAirObject);
                if (index >= 0)
                {
                    if (0 < index)
                    {
                        selectedAirObject = airObjectsInRange[index - 1];
                    }
                    else
                    {
                        selectedAirObject = airObjectsInRange[airObjectsInRange.Count - 1];
                    }
                }
            }

            changeSelectText();
        }
        else if (wchichKey == SetButton)
        {
            // Can copy null, which clears the set target.
            settedAirObject = selectedAirObject;

            changeSetText();
        }

        // Appends a decimal point without reparsing; the value changes on the next digit. A buffer
        // that already ends in '.' is left as it is.
        if (wchichKey == starButton)
        {
            if (typingText.Length != 0 && typingText.ToCharArray()[typingText.Length - 1] == '.')
                return;
            typingText += ".";
        }
        else if (wchichKey == hashButton)
        {
            // Clear key: the string overload turns the empty buffer into 0 and keeps the buffer
            // empty.
            typingText = "";
            setPrimaryFrequency(typingText);
        }
        else if (wchichKey == powerButton)
        {
            // While fuse 1 is out, the power key does nothing.
            if(!cantBePowerOn){
                changePowerOn();
            }
        }
        else
        {
            for (int i = 0; i < 10; i++)
            {
                if (wchichKey == numberButtons[i])
                {
                    // Allows at most two digits after the dot. For "3.14", Length 4 minus dot
                    // index 1 gives 3, which is above 2, so the digit is refused; "3.1" gives 2,
                    // so one more digit is accepted.
                    if (typingText.IndexOf('.') > -1 && typingText.Length - typingText.IndexOf('.') > 2)
                        return;
                    // Appending the int adds its decimal digit, and then the whole buffer is
                    // parsed again.
                    typingText += i;
                    setPrimaryFrequency(typingText);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Rescans every frame unless fuse 4 is out.
    /// </summary>
    void Update()
    {
        if (dishDisabled)
        {
            return;
        }
        // Ray through the centre of the dish camera's viewport; only its direction is used below.
        Ray ray = dishCamera.ViewportPointToRay(Vector3.one * 0.5f);
        airObjectsInRange.Clear();
        foreach (var item in GameController.Instance.airObjects)
        {
            // Distance is compared squared: rangePower 0.5 with distanceRange 200 gives a 100-unit
            // radius, so sqrMagnitude must be below 10000. The angle is measured from the vertical
            // dish part to the object and compared against the camera ray.
            if ((item.transform.position - verticalObject.transform.position).sqrMagnitude <
                Mathf.Pow(rangePower * distanceRange, 2) 
                && Vector3.Angle(ray.direction, item.transform.position - verticalObject.transform.position) <
                angleRange)
            {
                airObjectsInRange.Add(item);
            }
        }

        // A set target that is not in the rebuilt list is dropped, and its label is refreshed.
        if (!airObjectsInRange.Contains(settedAirObject))
        {
            settedAirObject = null;
            changeSetText();
        }

        // When targets exist and there is no cursor, the first one is selected. Otherwise a cursor
        // whose object has left is cleared, and the next frame selects the first entry again.
        if (airObjectsInRange.Count != 0 && selectedAirObject == null)
        {
            selectedAirObject = airObjectsInRange[0];
            changeSelectText();
        }
        else if (!airObjectsInRange.Contains(selectedAirObject))
        {
            selectedAirObject = null;
            changeSelectText();
        }
    }


    /// <summary>
    /// Flips powerOn and makes the canvas, keys and knobs follow it. powerButton is not touched
    /// here, so the panel can always be switched back on. The rotation knobs are left alone while
    /// fuse 5 is out. The line renderers follow power only in Freq mode, because Camera mode keeps
    /// them hidden.
    /// </summary>
    public void changePowerOn()
    {
        powerOn = !powerOn;
        canvas.gameObject.SetActive(powerOn);
        starButton.isActive = powerOn;
        hashButton.isActive = powerOn;
        primaryPotentiometer.isActive = powerOn;
        secondaryPotentiometer.isActive = powerOn;
        UpButton.isActive = powerOn;
        DownButton.isActive = powerOn;
        SetButton.isActive = powerOn;
        EnterButton.isActive = powerOn;
        if (!dishRotationDisabled)
        {
            horizontalPotentiometer.isActive = powerOn;
            verticalPotentiometer.isActive = powerOn;
        }

        if (mode == Mode.Freq)
        {
            GetComponent<LineRenderer>().enabled = powerOn;
            secondaryLineRenderer.GetComponent<LineRenderer>().enabled = powerOn;
        }

        for (int i = 0; i < numberButtons.Length; i++)
        {
            numberButtons[i].isActive = powerOn;
        }
    }

    /// <summary>
    /// Stores the value, moves the knob, rewrites the label with two decimals (7.5 shows "Freq:
    /// 7.50") and redraws the primary wave.
    /// </summary>
    public void setPrimaryFrequency(float howMany)
    {
        primaryFrequency = howMany;
        primaryPotentiometer.volume = howMany;
        primaryFrequencyText.text = "Freq: " +
                                    string.Format("{0:0.00}",
                                        Math.Round(primaryFrequency, 2).ToString("F2"));
        // A nonzero value replaces the buffer with its rounded form; the string overload then puts
        // the typed text back. Zero keeps the buffer, so the clear key leaves it empty.
        if (primaryFrequency != 0)
        {
            typingText = Math.Round(primaryFrequency, 2).ToString(CultureInfo.InvariantCulture);
        }

        drawPrimarySineWave();
    }

    /// <summary>
    /// Parses the keypad buffer with the invariant culture, so '.' is the decimal point in every
    /// locale; an empty buffer counts as 0. The float overload overwrites typingText, so the raw
    /// text is restored afterwards. For example, "3.0" parses to 3, but the buffer stays "3.0", and
    /// the next digit makes it "3.05".
    /// </summary>
    public void setPrimaryFrequency(string howMany)
    {
        string typed = howMany;
        if (howMany.Length == 0)
        {
            howMany = "0";
        }

        setPrimaryFrequency(float.Parse(howMany, CultureInfo.InvariantCulture));
        typingText = typed;
    }

    /// <summary>
    /// Stores the secondary value and redraws only the secondary wave; no label or buffer is
    /// involved.
    /// </summary>
    public void setSecondaryFrequency(float howMany)
    {
        secondaryFrequency = howMany;
        drawSecondarySineWave();
    }

    /// <summary>
    /// Builds an 80-point line from primarySinStart toward primarySinEnd's Z, using the start's X
    /// and Y. Point i sits at deltaZ/79*i along Z and is shifted in X by 0.01*sin(i*f/288).
    /// Frequency 288 therefore advances the sine one radian per point, and frequency 0 draws a
    /// straight line.
    /// </summary>
    public void drawPrimarySineWave()
    {
        var lr = GetComponent<LineRenderer>();
        lr.positionCount = 80;
        lr.SetPosition(0, primarySinStart.localPosition);
        float deltaZ = primarySinEnd.localPosition.z - primarySinStart.localPosition.z;
        float xFrequency = primaryFrequency / 288;
        for (var i = 1; i < 79; i++)
        {
            lr.SetPosition(i, new Vector3((primarySinStart.localPosition.x + 0.01f * Mathf.Sin(i * xFrequency)),
                primarySinStart.localPosition.y, primarySinStart.localPosition.z + deltaZ / 79 * i));
        }

        // The last point uses the full deltaZ, so the line ends exactly at primarySinEnd's Z.
        lr.SetPosition(79, new Vector3((primarySinStart.localPosition.x + 0.01f * Mathf.Sin(79 * xFrequency)),
            primarySinStart.localPosition.y, primarySinStart.localPosition.z + deltaZ));
    }

    /// <summary>
    /// Builds the secondary wave the same way on the secondary line renderer, with half the
    /// amplitude (0.005).
    /// </summary>
    public void drawSecondarySineWave()
    {
        var lr = secondaryLineRenderer.GetComponent<LineRenderer>();
        lr.positionCount = 80;
        lr.SetPosition(0, secondarySinStart.localPosition);
        float deltaZ = secondarySinEnd.localPosition.z - secondarySinStart.localPosition.z;
        float xFrequency = secondaryFrequency / 288;
        for (var i = 1; i < 79; i++)
        {
            lr.SetPosition(i, new Vector3((secondarySinStart.localPosition.x + 0.005f * Mathf.Sin(i * xFrequency)),
                secondarySinStart.localPosition.y, secondarySinStart.localPosition.z + deltaZ / 79 * i));
        }

        lr.SetPosition(79, new Vector3((secondarySinStart.localPosition.x + 0.005f * Mathf.Sin(79 * xFrequency)),
            secondarySinStart.localPosition.y, secondarySinStart.localPosition.z + deltaZ));
    }
}
