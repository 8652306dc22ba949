/*
 * Drives a simpler antenna panel that has no camera or dish. Keypad presses build a typed
 * frequency string for the primary frequency, the setters redraw two sine-wave line renderers and
 * a range-stick bar, and the power toggle enables or disables the canvas and controls. The keypad
 * buffer typingText is shared with both setPrimaryFrequency overloads in the same way as in
 * AntennaLargePanel. Disabling any fuse forces the power off and blocks the power key until any
 * fuse is enabled again.
 */
using System;
using System.Globalization;
using DG.Tweening.Plugins.Core.PathCore;
using Evlemex.OccupyMars.FuseManagement;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Environment = UnityEngine.Device.Environment;

public class AntennaPanel : MonoBehaviour
{
    public float rangePower = 0;

    public GameObject rangeSticksParent;
    private Image[] rangeSticks;

    public Text primaryFrequencyText;
    public float primaryFrequency = 0;
    public float secondaryFrequency = 0;

    public Canvas canvas;

    public Transform primarySinStart;
    public Transform primarySinEnd;

    public Transform secondarySinStart;
    public Transform secondarySinEnd;

    public bool powerOn = true;

    public InteractableButton[] numberButtons;
    public InteractableButton starButton;
    public InteractableButton hashButton;
    public InteractableButton powerButton;
    public InteractableButton stdbyButton;

    /// <summary>
    /// Keypad buffer kept exactly as typed, so partial input such as "3." survives parsing.
    /// </summary>
    private String typingText = "";

    public Potentiometer primaryPotentiometer;
    public Potentiometer secondaryPotentiometer;
    public Potentiometer rangePotentiometer;

    public GameObject secondaryLineRenderer;
    
    /// <summary>
    /// Set by fuseDisabled for any fuse index; it blocks only the power key.
    /// </summary>
    private bool cantBePowerOn = false;

    void Start()
    {
        // Must run before setRangePower, which divides by the stick count.
        rangeSticks = rangeSticksParent.GetComponentsInChildren<Image>();
        setRangePower(rangePower);
        setPrimaryFrequency(primaryFrequency);
        setSecondaryFrequency(secondaryFrequency);

        primaryFrequencyText.text = "Freq: " +
                                                 string.Format("{0:0.00}",
                                                     Math.Round(primaryFrequency, 2).ToString("F2"));

        primaryPotentiometer.volume = primaryFrequency;
        secondaryPotentiometer.volume = secondaryFrequency;
        rangePotentiometer.volume = rangePower;
        // powerOn is inverted so that changePowerOn flips it back to the Inspector value while
        // applying it to every control.
        powerOn = !powerOn;
        changePowerOn();
    }

    /// <summary>
    /// Uses the same 80-point construction as AntennaLargePanel: an X offset of
    /// 0.01*sin(i*primaryFrequency/288) over evenly spaced Z steps, with frequency 0 giving a flat
    /// line.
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

        lr.SetPosition(79, new Vector3((primarySinStart.localPosition.x + 0.01f * Mathf.Sin(79 * xFrequency)),
            primarySinStart.localPosition.y, primarySinStart.localPosition.z + deltaZ));
    }

    /// <summary>
    /// Secondary wave, drawn with half the amplitude of the primary.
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


    /// <summary>
    /// Unlike AntennaLargePanel, the range knob, the standby key and both line renderers always
    /// follow power here. powerButton is left untouched, so the panel can be switched back on.
    /// </summary>
    public void changePowerOn()
    {
        powerOn = !powerOn;
        canvas.gameObject.SetActive(powerOn);
        starButton.isActive = powerOn;
        hashButton.isActive = powerOn;
        stdbyButton.isActive = powerOn;
        primaryPotentiometer.isActive = powerOn;
        secondaryPotentiometer.isActive = powerOn;
        rangePotentiometer.isActive = powerOn;
        GetComponent<LineRenderer>().enabled = powerOn;
        secondaryLineRenderer.GetComponent<LineRenderer>().enabled = powerOn;
        for (int i = 0; i < numberButtons.Length; i++)
        {
            numberButtons[i].isActive = powerOn;
        }
    }

    /// <summary>
    /// Lights stick i when rangePower is above (i + 0.5) / count. For example, with 4 sticks, 0.6
    /// passes 0.125 and 0.375 but not 0.625, so two sticks light and two go dark.
    /// </summary>
    public void setRangePower(float howMany)
    {
        rangePower = howMany;
        float stickValue = 1f / rangeSticks.Length;
        float stickValueHalf = stickValue / 2;
        int i = 0;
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

        // Turns off every stick from the first unpassed threshold onward.
        for (; i < rangeSticks.Length; i++)
        {
            rangeSticks[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the value, moves the knob, shows two decimals and redraws the wave. A nonzero value
    /// replaces typingText with its rounded invariant form. Zero leaves the buffer as it is, which
    /// is how the clear key keeps it empty.
    /// </summary>
    public void setPrimaryFrequency(float howMany)
    {
        primaryFrequency = howMany;
        primaryPotentiometer.volume = howMany;
        primaryFrequencyText.text = "Freq: " +
                                    string.Format("{0:0.00}",
                                        Math.Round(primaryFrequency, 2).ToString("F2"));
        if (primaryFrequency != 0)
        {
            typingText = Math.Round(primaryFrequency, 2).ToString(CultureInfo.InvariantCulture);
        }

        drawPrimarySineWave();
    }

    /// <summary>
    /// An empty buffer counts as 0, and invariant parsing treats '.' as the decimal point in every
    /// locale. typingText is restored after the float overload overwrites it, which keeps input
    /// such as "3.0" available for the next digit.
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

    public void setSecondaryFrequency(float howMany)
    {
        secondaryFrequency = howMany;
        drawSecondarySineWave();
    }

    /// <summary>
    /// numberButtons must hold at least ten entries, and entry i types digit i. The standby branch
    /// takes the key without any effect, which keeps it out of the digit loop.
    /// </summary>
    public void setInformationByKey(InteractableButton wchichKey)
    {
        if (wchichKey == starButton)
        {
            // Adds a decimal point without reparsing; a buffer that already ends in '.' is left as
            // it is.
            if (typingText.Length != 0 && typingText.ToCharArray()[typingText.Length - 1] == '.')
                return;
            typingText += ".";
        }
        else if (wchichKey == hashButton)
        {
            // Clear key: the buffer becomes empty and the frequency is set to 0.
            typingText = "";
            setPrimaryFrequency(typingText);
        }
        else if (wchichKey == powerButton)
        {
            if(!cantBePowerOn){
                changePowerOn();
            }
        }
        else if (wchichKey == stdbyButton)
        {
        }


        else
        {
            for (int i = 0; i < 10; i++)
            {
                if (wchichKey == numberButtons[i])
                {
                    // Allows at most two digits after the dot. "1.25" has Length 4 minus dot index
                    // 1, which is 3 and above 2, so a further digit is dropped.
                    if (typingText.IndexOf('.') > -1 && typingText.Length - typingText.IndexOf('.') > 2)
                        return;
                    typingText += i;
                    setPrimaryFrequency(typingText);
                    return;
                }
            }
        }
    }
    
    
    /// <summary>
    /// Any fuse index cuts the power and blocks the power key; neither argument is read.
    /// </summary>
    public void fuseDisabled(Fuse fuse, int index)
    {
        cantBePowerOn = true;
        if(powerOn){
            changePowerOn();
        }

    }

    /// <summary>
    /// Only lifts the block; the panel stays off until the power key is pressed.
    /// </summary>
    public void fuseEnabled(Fuse fuse, int index)
    {
        cantBePowerOn = false;

    }
}
