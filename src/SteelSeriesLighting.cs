/*
 * Drives SteelSeries GameSense device lighting for the game. Init runs once and initializes the
 * client by hand, binds one per-key event for each of three control key sets, maps each alert
 * color to a list of event names, and binds one alert event per color and per device zone in
 * alertZones. After that, the public methods only send values to those bound events: control keys,
 * stat gradients, the death color and a timed alert blink. Most sends alternate the value per
 * target so that consecutive sends differ. Deinitialize removes the game, destroys the client
 * object and resets the init flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static UltimateSurvival.MonoSingleton<RGBcontroller>;
using SteelSeries.GameSense;
using SteelSeries.GameSense.DeviceZone;
using static SteelSeries.GameSense.DeviceType;

public class SteelSeriesLighting : MonoBehaviour
{
    [SerializeField]
    AnimationCurve curve;

    [SerializeField]
    List<AbstractIlluminationDevice_StandardZone> alertZones;

    //Helper
    List<string> redAlertZones = new List<string>();
    List<string> greenAlertZones = new List<string>();
    List<string> messageAlertZones = new List<string>();
    List<string> pinkAlertZones = new List<string>();
    List<string> yellowAlertZones = new List<string>();
    List<string> orangeAlertZones = new List<string>();
    List<string> blueAlertZones = new List<string>();
    /// <summary>
    /// Maps each alert color to its event list; it is filled before the alert events are bound, and
    /// Blinking and DeathLighting read the lists later.
    /// </summary>
    Dictionary<Color, List<string>> colorZones = new Dictionary<Color, List<string>>();
    //LightControlZones
    List<string> roverControlZones = new List<string>() { "KEYBOARD_BLACK", "HEADSET_BLUE", "MOUSE_WHEEL_BLUE", "MOUSE_LOGO_BLUE", "MOUSE_BASE_BLUE" };
    List<string> crainControlZones = new List<string>() { "KEYBOARD_BLACK", "HEADSET_BLUE", "MOUSE_WHEEL_BLUE", "MOUSE_LOGO_BLUE", "MOUSE_BASE_BLUE" };
    List<string> loadingControlZones = new List<string>() { "KEYBOARD_BLACK", "HEADSET_BLUE", "MOUSE_WHEEL_BLUE", "MOUSE_LOGO_BLUE", "MOUSE_BASE_BLUE" };

    //Stats Gradient
    readonly string[] stat4Zones = new string[] { "ALPHA_GRADIENT", "ROW_Q_GRADIENT", "ROW_A_GRADIENT", "ROW_Z_GRADIENT" };
    readonly string[] statLowestZones = new string[] { "KEYPAD_GRADIENT", "HEADSET_GRADIENT", "MOUSE_BASE_GRADIENT", "MOUSE_LOGO_GRADIENT", "MOUSE_WHEEL_GRADIENT" };
    /// <summary>
    /// One slot per stat, matching the five values LightStats reads.
    /// </summary>
    int[] lastValueStats = new int[5];

    /// <summary>
    /// The previous value sent per target, toggled by GetLightingValue; each starts at 0, so the
    /// first send is 100, the next 99, then 100 again.
    /// </summary>
    int lastValueRover;
    int lastValueCrain;
    int lastValueLoading;
    int lastValueBlack;
    int lastValueBlue;

    [SerializeField]
    Color green;

    [SerializeField]
    Color red;

    [SerializeField]
    Color messageColor;

    [SerializeField]
    Color pink;

    [SerializeField]
    Color yellow;

    [SerializeField]
    Color orange;

    /// <summary>
    /// Handle of the running blink, used by StopAlert; Blinking clears it when the blink ends.
    /// </summary>
    public Coroutine AlertCoroutine;

    private bool initDone = false;
    public bool InitDone => initDone;

    public void Init()
    {
        // A second call is ignored until Deinitialize clears the flag.
        if(initDone)
            return;
        initDone = true;
        GSClient.Instance.ManualInitialize();

        BindEvents();
        // The dictionary must be filled first, because RegisterAlertColors looks each color up and
        // binds nothing for a color that is not yet in it.
        FillZonesDictionary();
        RegisterAlertColors();
    }
    private void FillZonesDictionary()
    {
        // Dictionary.Add throws on a duplicate key, so the serialized colors must differ from each
        // other and from Color.blue.
        colorZones.Add(green, greenAlertZones);
        colorZones.Add(red, redAlertZones);
        colorZones.Add(messageColor, messageAlertZones);
        colorZones.Add(pink, pinkAlertZones);
        colorZones.Add(yellow, yellowAlertZones);
        colorZones.Add(orange, orangeAlertZones);
        colorZones.Add(Color.blue, blueAlertZones);
    }
    private void RegisterAlertColors()
    {
        BindAlertColor(green, "green");
        BindAlertColor(red, "red");
        BindAlertColor(messageColor, "message");
        BindAlertColor(pink, "pink");
        BindAlertColor(yellow, "yellow");
        BindAlertColor(orange, "orange");
        BindAlertColor(Color.blue, "blue");
    }

    public void BindEvents()
    {
        BindControlButtons("KEYBOARD_ROVER", SetOfKeys.Rover);
        BindControlButtons("KEYBOARD_CRAIN", SetOfKeys.Crain);
        BindControlButtons("KEYBOARD_LOADING", SetOfKeys.LoadingScreen);
    }
    private void BindAlertColor(Color color, string ColorString)
    {
        // A null result means the color has no list, and nothing is bound for it.
        List<string> zones = GetEventList(color);
        if (zones == null)
            return;
        for (int i = 0; i < alertZones.Count; i++)
        {
            ColorHandler colorHandler = CreateColorHandler(alertZones[i], color);
            string eventName = string.Empty;
            // For example, red with two device zones produces the events ALERT_RED0 and
            // ALERT_RED1, one per zone.
            eventName = $"ALERT_{ColorString}{i}".ToUpper();
            zones.Add(eventName);
            // Each alert event takes values from 0 to 100, shown through a gradient from black to
            // the alert color.
            GSClient.Instance.BindEvent(eventName, 0, 100, EventIconId.Default, colorHandler);
        }
    }

    private void BindControlButtons(string eventName, SetOfKeys set)
    {
        // Instance is the RGBcontroller singleton imported by the static using; its key lists are
        // indexed by the set's enum value.
        List<KeyCode> keyCodes = Instance.ControlKeys[(int)set].List;
        var zone = ScriptableObject.CreateInstance<RGBPerkeyZoneCustom>();

        List<byte> zones = new List<byte>();
        foreach (var keycode in keyCodes)
        {
            byte hidValue = GetHidValue(keycode);
            // A result of 0 means the key has no mapping, so such keys are left out of the zone.
            if (hidValue > 0)
                zones.Add(hidValue);
        }

        zone.zone = zones.ToArray();
        // The set's keys light in static blue whenever this event receives a value.
        ColorStatic colorStatic = ColorStatic.Create(0, 0, 255);
        RateStatic rate = RateStatic.Create(0, 1);

        ColorHandler colorHandler = ColorHandler.Create(zone, IlluminationMode.Color, colorStatic, rate);

        GSClient.Instance.BindEvent(eventName, 0, 100, EventIconId.Default, colorHandler);

        switch (set)
        {
            case SetOfKeys.LoadingScreen:
                // The Contains check keeps a rebinding from adding the same event name to the
                // set's list twice.
                if (!loadingControlZones.Contains(eventName))
                    loadingControlZones.Add(eventName);
                break;
            case SetOfKeys.Rover:
                if (!roverControlZones.Contains(eventName))
                    roverControlZones.Add(eventName);
                break;
            case SetOfKeys.Crain:
                if (!crainControlZones.Contains(eventName))
                    crainControlZones.Add(eventName);
                break;
            default:
                break;
        }        
    }
    private ColorHandler CreateColorHandler(AbstractIlluminationDevice_StandardZone zone, Color color)
    {
        // The gradient covers one device zone and uses a static rate with the values given here.
        return ColorHandler.Create(zone, IlluminationMode.Color, CreateGradient(color), RateStatic.Create(0, 1));
    }
    private ColorGradient CreateGradient(Color color)
    {
        ColorOfType<byte> colorbyte = GetColorByte(color);
        // The gradient runs from black at the low end to the color's byte components at the high
        // end.
        return ColorGradient.Create(new RGB(0, 0, 0), new RGB(colorbyte.R, colorbyte.G, colorbyte.B));
    }
    private int GetLightingValue(int lastValue)
    {
        // Alternates between 100 and 99 so that two sends in a row differ: 100 gives 99, and any
        // other value, including the starting 0, gives 100.
        if (lastValue == 100)
        {
            return 99;
        }

        return 100;
    }
    static byte GetHidValue(KeyCode key)
    {
        // Keys outside this switch fall through to 0, which BindControlButtons skips.
        switch (key)
        {
            case KeyCode.Backspace:
                return 42;

            case KeyCode.Tab:
                return 43;

            case KeyCode.Return:
                return 40;

            case KeyCode.Pause:
                return 72;

            case KeyCode.Escape:
                return 41;

            case KeyCode.Space:
                return 44;

            case KeyCode.Quote:
                return 52;

            case KeyCode.Comma:
                return 54;

            case KeyCode.Minus:
                return 45;

            case KeyCode.Period:
                return 55;

            case KeyCode.Slash:
                return 56;

            case KeyCode.Alpha0:
                return 39;

            case KeyCode.Alpha1:
                return 30;

            case KeyCode.Alpha2:
                return 31;

            case KeyCode.Alpha3:
                return 32;

            case KeyCode.Alpha4:
                return 33;

            case KeyCode.Alpha5:
                return 34;

            case KeyCode.Alpha6:
                return 35;

            case KeyCode.Alpha7:
                return 36;

            case KeyCode.Alpha8:
                return 37;

            case KeyCode.Alpha9:
                return 38;

            case KeyCode.Semicolon:
                return 51;

            case KeyCode.Equals:
                return 46;

            case KeyCode.LeftBracket:
                return 47;

            case KeyCode.Backslash:
                return 100;

            case KeyCode.RightBracket:
                return 48;

            case KeyCode.BackQuote:
                return 53;

            case KeyCode.A:
                return 4;

            case KeyCode.B:
                return 5;

            case KeyCode.C:
                return 6;

            case KeyCode.D:
                return 7;

            case KeyCode.E:
                return 8;

            case KeyCode.F:
                return 9;

            case KeyCode.G:
                return 10;

            case KeyCode.H:
                return 11;

            case KeyCode.I:
                return 12;

            case KeyCode.J:
                return 13;

            case KeyCode.K:
                return 14;

            case KeyCode.L:
                return 15;

            case KeyCode.M:
                return 16;

            case KeyCode.N:
                return 17;

            case KeyCode.O:
                return 18;

            case KeyCode.P:
                return 19;

            case KeyCode.Q:
                return 20;

            case KeyCode.R:
                return 21;

            case KeyCode.S:
                return 22;

            case KeyCode.T:
                return 23;

            case KeyCode.U:
                return 24;

            case KeyCode.V:
                return 25;

            case KeyCode.W:
                return 26;

            case KeyCode.X:
                return 27;

            case KeyCode.Y:
                return 28;

            case KeyCode.Z:
                return 29;

            case KeyCode.Delete:
                return 76;

            case KeyCode.Keypad0:
                return 98;

            case KeyCode.Keypad1:
                return 89;

            case KeyCode.Keypad2:
                return 90;

            case KeyCode.Keypad3:
                return 91;

            case KeyCode.Keypad4:
                return 92;

            case KeyCode.Keypad5:
                return 93;

            case KeyCode.Keypad6:
                return 94;

            case KeyCode.Keypad7:
                return 95;

            case KeyCode.Keypad8:
                return 96;

            case KeyCode.Keypad9:
                return 97;

            case KeyCode.KeypadPeriod:
                return 99;

            case KeyCode.KeypadDivide:
                return 84;

            case KeyCode.KeypadMultiply:
                return 85;

            case KeyCode.KeypadMinus:
                return 86;

            case KeyCode.KeypadPlus:
                return 87;

            case KeyCode.KeypadEnter:
                return 88;

            case KeyCode.UpArrow:
                return 82;

            case KeyCode.DownArrow:
                return 81;

            case KeyCode.RightArrow:
                return 79;

            case KeyCode.LeftArrow:
                return 80;

            case KeyCode.Insert:
                return 73;

            case KeyCode.Home:
                return 74;

            case KeyCode.End:
                return 77;

            case KeyCode.PageUp:
                return 75;

            case KeyCode.PageDown:
                return 78;

            case KeyCode.F1:
                return 58;

            case KeyCode.F2:
                return 59;

            case KeyCode.F3:
                return 60;

            case KeyCode.F4:
                return 61;

            case KeyCode.F5:
                return 62;

            case KeyCode.F6:
                return 63;

            case KeyCode.F7:
                return 64;

            case KeyCode.F8:
                return 65;

            case KeyCode.F9:
                return 66;

            case KeyCode.F10:
                return 67;

            case KeyCode.F11:
                return 68;

            case KeyCode.F12:
                return 69;

            case KeyCode.Numlock:
                return 83;

            case KeyCode.CapsLock:
                return 57;
            default:
                return 0;
        }
    }
    private List<string> GetEventList(Color color)
    {
        // The lookup needs an exact match of all color components, so a color that differs only
        // slightly finds no list.
        if (!colorZones.TryGetValue(color, out List<string> list))
        {
            return null;
        }
        return list;
    }
    public void LightControlKeys(SetOfKeys set)
    {
        // The keyboard-black event is sent before the set's own events; an unlisted set gets only
        // this call.
        LightKeyboardBlack();

        switch (set)
        {
            case SetOfKeys.LoadingScreen:
                lastValueLoading = GetLightingValue(lastValueLoading);
                foreach (var item in loadingControlZones)
                {
                    GSClient.Instance.SendEvent(item, lastValueLoading);
                }
                break;
            case SetOfKeys.Rover:
                lastValueRover = GetLightingValue(lastValueRover);
                foreach (var item in roverControlZones)
                {
                    GSClient.Instance.SendEvent(item, lastValueRover);
                }
                break;
            case SetOfKeys.Crain:
                lastValueCrain = GetLightingValue(lastValueCrain);
                foreach (var item in crainControlZones)
                {
                    GSClient.Instance.SendEvent(item, lastValueCrain);
                }
                break;
            default:
                break;
        }
    }
    public void LightKeyboardBlack()
    {
        // Sends twice with alternating values; with lastValueBlack at 100, the sends are 99 and
        // then 100, leaving 100 stored.
        lastValueBlack = GetLightingValue(lastValueBlack);
        GSClient.Instance.SendEvent("KEYBOARD_BLACK", lastValueBlack);

        lastValueBlack = GetLightingValue(lastValueBlack);
        GSClient.Instance.SendEvent("KEYBOARD_BLACK", lastValueBlack);
    }
    public void DeathLighting()
    {
        lastValueBlue = GetLightingValue(lastValueBlue);

        // LightAllZones has no yield before its end, so StartCoroutine sends every event during
        // this call.
        StartCoroutine(LightAllZones(blueAlertZones, lastValueBlue));
    }

    public void LightStats(int[] values)
    {
        // values needs at least five entries, or indexing throws.
        for (int i = 0; i < 5; i++)
        {
            // GetGradientValue changes a repeated value by one step, so the event always receives
            // a value that differs from the last one sent.
            lastValueStats[i] = GetGradientValue(lastValueStats[i], values[i]);

            if (i == 4)
            {
                foreach (var item in statLowestZones)
                {
                    GSClient.Instance.SendEvent(item, lastValueStats[i]);
                }
            }
            else
            {
                GSClient.Instance.SendEvent(stat4Zones[i], lastValueStats[i]);
            }
        }
    }
    public void Alert(Color color, float blinkingTime)
    {
        // An Alert started while another is running replaces the stored handle, so StopAlert then
        // stops only the newest blink.
        AlertCoroutine = StartCoroutine(Blinking(color, blinkingTime));
    }

    public ColorOfType<byte> GetColorByte(Color color)
    {
        return new ColorOfType<byte>(color);
    }
    public void StopAlert()
    {
        if (AlertCoroutine != null)
            StopCoroutine(AlertCoroutine);
        AlertCoroutine = null;
    }
    public void Deinitialize()
    {
        GSClient.Instance.RemoveGame();
        Destroy(GSClient.Instance.gameObject);
        // Clearing the dictionary lets FillZonesDictionary add the same colors again on a later
        // Init without Add throwing.
        colorZones.Clear();
        initDone = false;
    }
    private int GetGradientValue(int lastValue, int newValue)
    {
        // A new value is used as given; a repeated value is moved by one and clamped to 0–100. For
        // example, 50 after 50 gives 49, while 0 after 0 gives -1, which is clamped back to 0.
        if (lastValue != newValue)
        {
            return newValue;
        }

        return Mathf.Clamp((newValue % 2 == 0) ? newValue - 1 : newValue + 1, 0, 100);
    }

    IEnumerator Blinking(Color color, float blinkingTime)
    {
        // The blink starts at 0.4 on the curve's time axis and ends once the timer reaches
        // blinkingTime, so a blinkingTime of 0.4 or less sends nothing.
        float timer = 0.4f;
        List<string> events = GetEventList(color);
        if (events == null)
        {
            yield break;
        }
        while (timer < blinkingTime)
        {

            // The curve output is cast to int by truncation, so 99.7 becomes 99; the alert events
            // are bound for values 0 to 100.
            int value = (int)curve.Evaluate(timer);

            StartCoroutine(LightAllZones(events, value));

            // smoothDeltaTime advances the timer once per frame; with blinkingTime 2 and frames of
            // about 0.02 seconds, the blink lasts roughly 80 frames.
            timer += Time.smoothDeltaTime;
            yield return null;
        }
        // Clearing the handle when the blink finishes on its own makes a later StopAlert a no-op.
        AlertCoroutine = null;
        yield break;
    }
    IEnumerator LightAllZones(List<string> events, int value)
    {
        foreach (var item in events)
        {
            GSClient.Instance.SendEvent(item, value);
        }
        yield break;
    }
}
