/*
 * Drives four light zones on a backpack material and on the RGB controller from helmet stats:
 * oxygen, stamina, hunger and water are zones 1 to 4, each tinted with a hue between red and green
 * according to its value. Stat listeners go through baseOnChanged, which starts a pulsing
 * coroutine once a value drops to 0.3 or below and eases the pulse back when the value recovers.
 * Health drops and console notifications instead play full-material flashes. While healthCor or
 * messageCor is set, stat updates and pulses are suspended, and each flash clears its handle
 * before repainting the zones. All coroutines run on the GameController singleton and are stopped
 * there.
 */
using System.Linq;
using UnityEngine;
using UltimateSurvival;

public class BackpackGUI:MonoBehaviour {

    /// <summary>
    /// Source of the stat values; if unassigned, Start takes it from
    /// UltimateSurvivalMod.GameControllerSecond.
    /// </summary>
    public HelmetGUI helmetGUI;
    public Material backpackMaterial;
    public Color green;

    /// <summary>
    /// Hues of green and red, set in Start by RGBToHSV; getGreenRedProcentage interpolates between
    /// them.
    /// </summary>
    private float greeHue;
    public Color red;
    private float redHue;

    public Color messageColor;
    public Color pink;
    public Color yellow;
    public Color orange;

    /// <summary>
    /// The three shader property names for one zone: its color, a number that receives the stat
    /// value, and a power that the pulses and flashes animate.
    /// </summary>
    public struct MaterialParams
    {
        public readonly string color;
        public readonly string number;
        public readonly string power;

        public MaterialParams(string color,string number,string power)
        {
            this.color = color;
            this.number = number;
            this.power = power;
        }

    }

    /// <summary>
    /// Element k serves zone k+1 (1 oxygen, 2 stamina, 3 hunger, 4 water), matching the param given
    /// to baseOnChanged and the results of DefineLowestValueIndex.
    /// </summary>
    protected readonly MaterialParams[] materialParams = new MaterialParams[]
    {
        new MaterialParams("_Color1","_1","_Power1"),
        new MaterialParams("_Color2","_2","_Power2"),
        new MaterialParams("_Color3","_3","_Power3"),
        new MaterialParams("_Color4","_4","_Power4")
    };
    /// <summary>
    /// Non-null while that stat's low-value pulse runs; passed by ref into baseOnChanged, which
    /// starts and stops it.
    /// </summary>
    private Coroutine staminaCor;
    private Coroutine hungerCor;
    private Coroutine thirstCor;
    private Coroutine oxygenCor;
    private Coroutine healthCor;
    private Coroutine messageCor;

    private Coroutine staminaCorBack;
    private Coroutine hungerCorBack;
    private Coroutine thirstCorBack;
    private Coroutine oxygenCorBack;

    /// <summary>
    /// Kept after a flash ends; onNotification only compares against it while messageCor is set.
    /// </summary>
    private int actualPriorityNotification = 0; // for priority set into InfoPanel script

    void Start()
    {
        if (!helmetGUI)
        {
            helmetGUI = UltimateSurvivalMod.GameControllerSecond.helmetGUI;
        }


        helmetGUI.staminaValue.AddChangeListener(OnChanged_Stamina);
        helmetGUI.hungerValue.AddChangeListener(OnChanged_Hunger);
        helmetGUI.waterValue.AddChangeListener(OnChanged_Thirst);
        helmetGUI.oxygenBackpackValue.AddChangeListener(OnChanged_Oxygen);
        helmetGUI.healthValue.AddChangeListener(OnChanged_Health);
        // Resting state: every zone green, number 1 and power 10, the level the ease-back
        // coroutine returns to.
        foreach (MaterialParams paramz in materialParams)
        {
            backpackMaterial.SetColor(paramz.color, green);
            backpackMaterial.SetFloat(paramz.number, 1.0f);

            backpackMaterial.SetFloat(paramz.power,10);

        }
        MonoSingleton<RGBcontroller>.Instance.LightStatZones(Color.green);

        float s;
        float v;

        Color.RGBToHSV(green, out greeHue, out s, out v);
        Color.RGBToHSV(red, out redHue, out s, out v);



        // Removed in OnDestroy so the singleton's event no longer calls into this object.
        MonoSingleton<GameEvents>.Instance.OnConsoleNotification += onNotification;

        // Paints the four stat zones from current values; health has no zone and only drives the
        // red flash.
        OnChanged_Oxygen();
        OnChanged_Stamina();
        OnChanged_Hunger();
        OnChanged_Thirst();
    }

    void OnDestroy()
    {
        MonoSingleton<GameEvents>.Instance.OnConsoleNotification -= onNotification;
    }

    /// <summary>
    /// Mathf.Lerp clamps the fraction to 0..1; e.g. with red hue 0 and green hue 0.33, a value of
    /// 0.5 gives hue 0.165.
    /// </summary>
    private float getGreenRedProcentage(float procentage)
    {
       return Mathf.Lerp(redHue, greeHue, procentage);
    }

    private void onNotification(InfoPanelManager.MType notType,int priority,bool showOnBackpack)
    {
        // Notifications are dropped when not meant for the backpack or while a health flash runs;
        // a running message flash is replaced only by a strictly higher priority, and equal or
        // lower ones are dropped.
        if (!showOnBackpack)
        {
            return;
        }
        if (healthCor == null)
        {
            if(messageCor!= null)
            {
                if(priority > actualPriorityNotification)
                {
                    MonoSingleton<GameController>.Instance.StopCoroutine(messageCor);
                }
                else
                {
                    return;
                }
            }

           
            actualPriorityNotification = priority;
            // Save/load messages flash pink, alerts orange, health letters yellow, and everything
            // else messageColor.
            if (notType == InfoPanelManager.MType.InfoSaveLoad)
            {

                messageCor = MonoSingleton<GameController>.Instance.StartCoroutine(infoEnumerator(pink));
                return;
            }
            else if (notType == InfoPanelManager.MType.Alert)
            {

                messageCor = MonoSingleton<GameController>.Instance.StartCoroutine(infoEnumerator(orange));
                return;
            }
            else if (notType == InfoPanelManager.MType.HealthLetter)
            {
                messageCor = MonoSingleton<GameController>.Instance.StartCoroutine(infoEnumerator(yellow));
                return;
            }
            messageCor = MonoSingleton<GameController>.Instance.StartCoroutine(infoEnumerator(messageColor));
        }
    }

    private System.Collections.IEnumerator infoEnumerator(Color color)
    {
        // The RGB controller gets the same 4 second alert, and the material power then follows the
        // controller's BackpackCurve sampled from 0.4 to 4 seconds, advancing by smoothDeltaTime
        // each frame.
        float blinkingTime = 4f;
        MonoSingleton<RGBcontroller>.Instance.Alert(color, blinkingTime);
        foreach (MaterialParams paramz in materialParams)
        {
            backpackMaterial.SetColor(paramz.color, color);
            backpackMaterial.SetFloat(paramz.number, 1.0f);

            backpackMaterial.SetFloat(paramz.power, 50);

        }
        float _timer = 0.4f;
        while (_timer < blinkingTime)
        {
            float power = MonoSingleton<RGBcontroller>.Instance.BackpackCurve.Evaluate(_timer);
            foreach (MaterialParams paramz in materialParams)
            {
                backpackMaterial.SetFloat(paramz.power, power);
            }

            _timer += Time.smoothDeltaTime;
            yield return null;
        }

        // After the curve, waits for the controller's alert to end before restoring its last key
        // set.
        yield return new WaitUntil(() => MonoSingleton<RGBcontroller>.Instance.IsAlertInactive);
        MonoSingleton<RGBcontroller>.Instance.CurrentLightMode = CurrentLightMode.None;
        MonoSingleton<RGBcontroller>.Instance.LightLastUsedKeySet();


       
        // Must be cleared before repainting, since baseOnChanged does nothing while messageCor is
        // set.
        messageCor = null;

        OnChanged_Oxygen();
        OnChanged_Stamina();
        OnChanged_Hunger();
        OnChanged_Thirst();

    }



    /// <summary>
    /// Starts at 0, so health drops within the first 5 seconds of play time are also ignored.
    /// </summary>
    private float lastTimeHealthCor = 0;
    private void OnChanged_Health()
    {
        // Only a decrease against GetLastValue starts a flash.
        if(helmetGUI.healthValue.Get() < helmetGUI.healthValue.GetLastValue())
        {
          
            if (Time.time <= lastTimeHealthCor + 5f) // po kazdym prejechani , lub zderzeniu wyskakiwaly info boxy , trick niech przyjjeza je co 5s
            {
                return;
            }

            lastTimeHealthCor = Time.time;
            // A new accepted drop restarts the flash and cancels any message flash, which does not
            // resume.
            if (healthCor!=null)
            {
                MonoSingleton<GameController>.Instance.StopCoroutine(healthCor);
            }
            if (messageCor != null)
            {
                MonoSingleton<GameController>.Instance.StopCoroutine(messageCor);
                messageCor = null;
            }
            healthCor = MonoSingleton<GameController>.Instance.StartCoroutine(healthEnumerator());
            
        }
    }

    private System.Collections.IEnumerator healthEnumerator()
    {
        // Red flash: all zones red at power 50, then power falls by 0.5 per step while above 10,
        // 80 steps each waiting at least 0.01 seconds.
        foreach (MaterialParams paramz in materialParams)
        {
            backpackMaterial.SetColor(paramz.color, red);
            backpackMaterial.SetFloat(paramz.number, 1.0f);

            backpackMaterial.SetFloat(paramz.power, 50);
        }
        MonoSingleton<RGBcontroller>.Instance.LightStatZones(Color.red);

        float power = 50;
        while (power > 10)
        {
            foreach (MaterialParams paramz in materialParams)
            {
                backpackMaterial.SetFloat(paramz.power, power);
            }
            power-=0.5f;
            yield return new WaitForSeconds(0.01f);
        }
        // Cleared before repainting, as baseOnChanged skips while healthCor is set.
        healthCor = null;

        OnChanged_Oxygen();
        OnChanged_Stamina();
        OnChanged_Hunger();
        OnChanged_Thirst();
    }

    public void resetAllPValues()
    {
        OnChanged_Oxygen();
        OnChanged_Stamina();
        OnChanged_Hunger();
        OnChanged_Thirst();
    }

    private void OnChanged_Oxygen()
    {
        baseOnChanged(helmetGUI.oxygenBackpackValue.Get(), 1, ref oxygenCor, ref oxygenCorBack);
    }

    private void OnChanged_Stamina()
    {                                    
        baseOnChanged(helmetGUI.staminaValue.Get(), 2, ref staminaCor, ref staminaCorBack);
    }

    /// <summary>
    /// Returns the zone number of the lowest stat; ties go to water over all, hunger over oxygen
    /// and stamina, and oxygen over stamina. E.g. oxygen 0.5, stamina 0.2, hunger 0.6, water 0.4
    /// gives 2.
    /// </summary>
    private int DefineLowestValueIndex()
    {
        if (helmetGUI.staminaValue.Get() < helmetGUI.oxygenBackpackValue.Get())
        {
            if (helmetGUI.staminaValue.Get() < helmetGUI.hungerValue.Get())
            {
                if (helmetGUI.staminaValue.Get() < helmetGUI.waterValue.Get())
                {
                    return 2;
                }
                else
                {
                    return 4;
                }
            }
            else
            {
                if (helmetGUI.hungerValue.Get() < helmetGUI.waterValue.Get())
                {
                    return 3;
                }
                else
                {

                    return 4;
                }
            }
        }
        else
        {
            if (helmetGUI.oxygenBackpackValue.Get() < helmetGUI.hungerValue.Get())
            {
                if (helmetGUI.oxygenBackpackValue.Get() < helmetGUI.waterValue.Get())
                {
                    return 1;
                }
                else
                {
                    return 4;
                }
            }
            else
            {
                if (helmetGUI.hungerValue.Get() < helmetGUI.waterValue.Get())
                {
                    return 3;
                }
                else
                {

                    return 4;
                }
            }
        }
    }

    public int GetLowestValue()
    {
        // The int cast truncates the minimum toward zero, e.g. 0.75 gives 0.
        return (int)(new float[] {helmetGUI.oxygenBackpackValue.Get(),helmetGUI.staminaValue.Get(),helmetGUI.hungerValue.Get(),helmetGUI.waterValue.Get()}.Min());

    }

    private void baseOnChanged(float value,int param,ref Coroutine coroutine,ref Coroutine backcoroutine)
    {
        // Stat updates are ignored during any flash; the flash repaints all zones when it ends.
        if (healthCor == null && messageCor == null)
        {

            float procentage = getGreenRedProcentage(value);
            Color curr = Color.HSVToRGB(procentage, 1.0f, 1.0f);

            // Slot 4, after the four zones, mirrors whichever zone DefineLowestValueIndex reports.
            MonoSingleton<RGBcontroller>.Instance.LastZoneColors[param - 1] = curr;
            MonoSingleton<RGBcontroller>.Instance.LastZoneColors[4] = MonoSingleton<RGBcontroller>.Instance.LastZoneColors[DefineLowestValueIndex() - 1];

            // E.g. hue 0.25 gives 25 × 2.810462 = 70.26, truncated to 70.
            MonoSingleton<RGBcontroller>.Instance.LastZoneGradientValues[param - 1] = (int)(procentage*100* 2.810462f);
            MonoSingleton<RGBcontroller>.Instance.LastZoneGradientValues[4] = MonoSingleton<RGBcontroller>.Instance.LastZoneGradientValues[DefineLowestValueIndex() - 1];
            MonoSingleton<RGBcontroller>.Instance.LightAllDevicesWithLastColors();

            MaterialParams mp = materialParams[param - 1];
            backpackMaterial.SetColor(mp.color, curr);
            // Above 0.3 the zone shows its value directly; at or below, it pulses and its number
            // is floored at 0.22.
            if (value > 0.3f)
            {
                if (coroutine != null)
                {
                    MonoSingleton<GameController>.Instance.StopCoroutine(coroutine);
                    coroutine = null;
                    // Stopping the pulse hands over to an ease-back so power returns to 10
                    // gradually.
                    backcoroutine = MonoSingleton<GameController>.Instance.StartCoroutine(lowValuePulseEnumeratorBack(mp.power));
                }

                // "_" + param is the same name as mp.number.
                backpackMaterial.SetFloat("_" + param, value);

            }
            else
            {
                if (coroutine == null)
                {
                    if (backcoroutine != null)
                    {
                        MonoSingleton<GameController>.Instance.StopCoroutine(backcoroutine);
                        backcoroutine = null;
                    }
                    coroutine = MonoSingleton<GameController>.Instance.StartCoroutine(lowValuePulseEnumerator(mp.power));
                }

                if (value > 0.22f) backpackMaterial.SetFloat(mp.number, value);
                else backpackMaterial.SetFloat(mp.number, 0.22f);
            }
        }
    }

    /// <summary>
    /// Runs until stopped: power rises by 0.7 until it reaches at least 40, then falls by 0.7 until
    /// at most 4.5, about every 0.01 seconds, and holds still while a flash runs.
    /// </summary>
    private System.Collections.IEnumerator lowValuePulseEnumerator(string param) 
    {
        bool rising = true;
        float power = 10;
        while (true)
        {
            if (healthCor == null && messageCor == null)
            {
                if (rising)
                {
                    power += 0.7f;
                    if(power >= 40)
                    {
                        rising = false;
                    }
                }
                else
                {
                    power -= 0.7f;
                    if(power <= 4.5f)
                    {
                        rising = true;
                    }
                }
                backpackMaterial.SetFloat(param, power);

            }
            yield return new WaitForSeconds(0.01f); 

        }
    }

    private System.Collections.IEnumerator lowValuePulseEnumeratorBack(string param)
    {
        // Steps power by 1 toward 10, clamped to 10..50, so from 40 it takes 30 steps, while from
        // below 10 the clamp reaches 10 in one step, e.g. 4.5 + 1 = 5.5 becomes 10.
        float power = backpackMaterial.GetFloat(param);

        if (power > 10)
        {

            while (!Mathf.Approximately(power, 10))
            {
                power = Mathf.Clamp(power - 1, 10, 50);
                backpackMaterial.SetFloat(param, power);
                yield return new WaitForSeconds(0.01f);
            }
        }
        else if (power < 10)
        {
            while (!Mathf.Approximately(power,10))
            {
                power = Mathf.Clamp(power + 1, 10, 50);
                backpackMaterial.SetFloat(param, power);
                yield return new WaitForSeconds(0.01f);
            }
               
        }
        staminaCorBack = null;
    }

    private void OnChanged_Thirst()
    {
        baseOnChanged(helmetGUI.waterValue.Get(), 4, ref thirstCor, ref thirstCorBack);
    }

    private void OnChanged_Hunger()
    {
        baseOnChanged(helmetGUI.hungerValue.Get(), 3, ref hungerCor, ref hungerCorBack);
    }

  
}
