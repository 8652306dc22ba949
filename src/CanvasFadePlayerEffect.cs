/*
 * Drives the helmet overlay effects (pulse, stamina fog, frost and air-escape tint) by easing
 * shader float parameters toward targets taken from helmet GUI values, and fades the whole overlay
 * in or out. Start subscribes to pulse, temperature and stamina changes, and pressure targets
 * arrive through either onChangedPressure overload. Each change stops the running ease for that
 * effect and starts a new coroutine on DataManager's instance, which steps a shared eased field
 * toward the new target. FadeOn and FadeOff reapply those same fields, capped by the current
 * canvas alpha through tempMaxValue. Awake must run before Start, because Start reads the
 * materials that Awake caches.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class CanvasFadePlayerEffect : CanvasFade
{
    /// <summary>
    /// Upper cap for every eased parameter write. It follows the canvas alpha during fades, so no
    /// effect is drawn stronger than the overlay's current opacity.
    /// </summary>
    private float tempMaxValue = 1.0f;

    /// <summary>
    /// Current position of the pulse wave, kept between 0 and 1 by pulseEnumerator.
    /// </summary>
    private float pulseActual;
    public float pulseSpeed = 0.02f;

    public GameObject cracks;
    private Material cracksMaterial;
    public GameObject fog;
    private Material fogMaterial;
    public GameObject ice;
    private Material iceMaterial;

    private Coroutine staminaCor;
    private Coroutine temperatureCor;
    private Coroutine airEscapeHelmetCor;

    /// <summary>
    /// The eased current values. Each new coroutine starts from these, so replacing an ease partway
    /// through carries on from the value already on screen instead of jumping.
    /// </summary>
    private float actualIceParam;
    private float actualStaminaParam;
    private float actualAirEscapeParam;

    /// <summary>
    /// Owner of every coroutine started here. Each one must be stopped through this same object,
    /// and it keeps running even when this component's own object is deactivated.
    /// </summary>
    private MonoBehaviour parent;

    public Material airEscapeHelmetMat;

    /// <summary>
    /// ONLY USE CLIENT SIDE
    /// </summary>
    public float getActualAirEscape()
    {
        // Returns the eased value, which can lag behind the last target passed to
        // onChangedPressure.
        return actualAirEscapeParam;
    }

    public override void Awake()
    {
        parent = DataManager.Instance;
        base.Awake();
        cracksMaterial = cracks.GetComponent<Image>().material;
        fogMaterial = fog.GetComponent<Image>().material;
        iceMaterial = ice.GetComponent<Image>().material;
    }

    public void Start()
    {

        GameControllerSecond.helmetGUI.pulse.value.AddChangeListener(onChangedPulse);
        GameControllerSecond.helmetGUI.tempValue.AddChangeListener(onChangedTemp);
        GameControllerSecond.helmetGUI.staminaValue.AddChangeListener(onChangedStamina);

        // Seeds the eased fields from what the materials currently hold, so the first ease starts
        // from the visible state. Stamina is stored inverted because the fog amount equals 1 minus
        // stamina.
        actualIceParam = iceMaterial.GetFloat("_Intense");
        actualStaminaParam = 1 - fogMaterial.GetFloat("_I_FogAmount");
        actualAirEscapeParam = airEscapeHelmetMat.GetFloat("_ColorIntense");
        parent.StartCoroutine(pulseEnumerator());
    }

    public void onChangedPulse()
    {
        // Example: pulse 120 gives 0.02; pulse 195 gives 75/750 + 0.02 = 0.12; pulse 60 gives
        // -0.06, which is clamped up to 0.005 so the wave never stalls.
        pulseSpeed = Mathf.Clamp((GameControllerSecond.helmetGUI.pulse.value.Get() - 120f) / 750f + 0.02f, 0.005f, 1);
    }

    public void onChangedStamina()
    {
        // Stops the previous ease so two coroutines never step actualStaminaParam at the same
        // time.
        if (staminaCor != null)
        {
            parent.StopCoroutine(staminaCor);
        }

        staminaCor = parent.StartCoroutine(staminaEnumerator(GameControllerSecond.helmetGUI.staminaValue.Get()));
    }

    private IEnumerator staminaEnumerator(float newStamina)
    {
        if (newStamina > actualStaminaParam)
        {
            while (newStamina > actualStaminaParam)
            {
                // Moves 0.01 per 0.01-second wait, so a full 0-to-1 change takes 100 steps and at
                // least one second. Overshoot is snapped to the target, so the loop ends exactly
                // on it.
                actualStaminaParam += 0.01f;
                if (actualStaminaParam > newStamina)
                {
                    actualStaminaParam = newStamina;
                }

                // Stamina 0.3 becomes fog amount 0.7, then capped by tempMaxValue.
                fogMaterial.SetFloat("_I_FogAmount", Mathf.Clamp(1 - actualStaminaParam, 0, tempMaxValue));

                yield return new WaitForSeconds(0.010f);
            }
        }
        else
        {
            while (newStamina < actualStaminaParam)
            {
                actualStaminaParam -= 0.01f;
                if (actualStaminaParam < newStamina)
                {
                    actualStaminaParam = newStamina;
                }
                fogMaterial.SetFloat("_I_FogAmount", Mathf.Clamp(1 - actualStaminaParam, 0, tempMaxValue));

                yield return new WaitForSeconds(0.010f);
            }

        }

        // Marks that no stamina ease is running.
        staminaCor = null;
    }

    /// <summary>
    /// Endless triangle wave on _Pulse. At speed 0.02 each rise or fall takes 50 steps of at least
    /// 0.01 seconds, and a pulseSpeed change takes effect on the next step.
    /// </summary>
    private IEnumerator pulseEnumerator()
    {
        while (true)
        {
            while (pulseActual < 1)
            {
                pulseActual += pulseSpeed;
                if (pulseActual > 1)
                {
                    pulseActual = 1;
                }

                fogMaterial.SetFloat("_Pulse", pulseActual);
                yield return new WaitForSeconds(0.01f);
            }

            while (pulseActual > 0)
            {
                pulseActual -= pulseSpeed;
                if (pulseActual < 0)
                {
                    pulseActual = 0;
                }

                fogMaterial.SetFloat("_Pulse", pulseActual);
                yield return new WaitForSeconds(0.01f);
            }

        }
    }

    public void onChangedTemp()
    {

        if (temperatureCor != null)
        {
            parent.StopCoroutine(temperatureCor);
        }

        // Only temperatures below zero produce frost. For example -20 maps to 0.5, -40 or colder
        // maps to 1, and 0 or above maps to 0.
        temperatureCor = parent.StartCoroutine(iceEnumerator(Mathf.Clamp(-GameControllerSecond.helmetGUI.tempValue.Get() / 40.0f, 0f, 1f)));
    }

    public void onChangedPressure()
    {
        if (airEscapeHelmetCor != null)
        {
            parent.StopCoroutine(airEscapeHelmetCor);
        }

        // Target is one minus the room pressure divided by 100, so pressure 100 gives 0 and
        // pressure 25 gives 0.75.
        airEscapeHelmetCor = parent.StartCoroutine(airEscapeHelmetEnumerator(1.0f - (MonoSingleton<Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoom().getPressure() / 100.0f)));
    }

    public void onChangedPressure(float value)
    {
        if (airEscapeHelmetCor != null)
        {
            parent.StopCoroutine(airEscapeHelmetCor);
        }

        // Same as the other overload, but the caller supplies the target directly.
        airEscapeHelmetCor = parent.StartCoroutine(airEscapeHelmetEnumerator(value));
    }

    private IEnumerator iceEnumerator(float newIce)
    {
        if (newIce > actualIceParam)
        {
            while (newIce > actualIceParam)
            {
                // Steps 0.01 every 0.1 seconds, so a full frost change takes at least 10 seconds.
                actualIceParam += 0.01f;
                if (actualIceParam > newIce)
                {
                    actualIceParam = newIce;
                }

                iceMaterial.SetFloat("_Intense", Mathf.Clamp(actualIceParam, 0, tempMaxValue));

                yield return new WaitForSeconds(0.10f);
            }

        }
        else
        {
            while (newIce < actualIceParam)
            {
                actualIceParam -= 0.01f;
                if (actualIceParam < newIce)
                {
                    actualIceParam = newIce;
                }
                iceMaterial.SetFloat("_Intense", Mathf.Clamp(actualIceParam, 0, tempMaxValue));

                yield return new WaitForSeconds(0.10f);
            }
        }

        temperatureCor = null;
    }

    private IEnumerator airEscapeHelmetEnumerator(float newAirEscape)
    {
        if (newAirEscape > actualAirEscapeParam)
        {
            while (newAirEscape > actualAirEscapeParam)
            {
                // Steps 0.05 every 0.1 seconds, so the full range takes 20 steps and at least 2
                // seconds.
                actualAirEscapeParam += 0.05f;
                if (actualAirEscapeParam > newAirEscape)
                {
                    actualAirEscapeParam = newAirEscape;
                }

                airEscapeHelmetMat.SetFloat("_ColorIntense", Mathf.Clamp(actualAirEscapeParam, 0, tempMaxValue));

                yield return new WaitForSeconds(0.10f);
            }

        }
        else
        {
            while (newAirEscape < actualAirEscapeParam)
            {
                actualAirEscapeParam -= 0.05f;
                if (actualAirEscapeParam < newAirEscape)
                {
                    actualAirEscapeParam = newAirEscape;
                }
                airEscapeHelmetMat.SetFloat("_ColorIntense", Mathf.Clamp(actualAirEscapeParam, 0, tempMaxValue));

                yield return new WaitForSeconds(0.10f);
            }
        }

        airEscapeHelmetCor = null;
    }

    [ContextMenu("ON")]
    public override void FadeOn()
    {
        // Each call raises alpha by 0.1 and reapplies every effect under the new cap. Running
        // eases keep writing their own values as well, and those writes are clamped by the same
        // tempMaxValue.
        _canvasGroup.alpha += 0.1f;

        tempMaxValue = _canvasGroup.alpha;
        fogMaterial.SetFloat("_I_FogBreathe", _canvasGroup.alpha);
        iceMaterial.SetFloat("_Intense", Mathf.Clamp(actualIceParam, 0, tempMaxValue));
        fogMaterial.SetFloat("_I_FogAmount", Mathf.Clamp(1 - actualStaminaParam, 0, tempMaxValue));
        // Distortion follows alpha divided by 50, reaching 0.02 at full alpha.
        cracksMaterial.SetFloat("_Distortion", _canvasGroup.alpha / 50);
        airEscapeHelmetMat.SetFloat("_ColorIntense",Mathf.Clamp(actualAirEscapeParam, 0, tempMaxValue));

        if (_canvasGroup.alpha < 1)
        {
            // Calls itself again after speed seconds until alpha reaches 1, so a fade from 0 takes
            // about ten calls.
            Invoke("FadeOn", speed);
        }
    }

    [ContextMenu("OFF")]
    public override void FadeOff()
    {
        _canvasGroup.alpha -= 0.1f;

        tempMaxValue = _canvasGroup.alpha;
        fogMaterial.SetFloat("_I_FogBreathe", _canvasGroup.alpha);
        iceMaterial.SetFloat("_Intense", Mathf.Clamp(actualIceParam, 0, tempMaxValue));
        fogMaterial.SetFloat("_I_FogAmount", Mathf.Clamp(1 - actualStaminaParam, 0, tempMaxValue));
        cracksMaterial.SetFloat("_Distortion", _canvasGroup.alpha / 50);
        airEscapeHelmetMat.SetFloat("_ColorIntense", Mathf.Clamp(actualAirEscapeParam, 0, tempMaxValue));

        if (_canvasGroup.alpha > 0)
        {
            // Repeats until alpha reaches 0. At alpha 0, tempMaxValue is 0, so every capped
            // parameter is forced to 0.
            Invoke("FadeOff", speed);
        }
    }

    private void OnDestroy()
    {
        // Puts the materials back to fixed resting values: full-alpha distortion, full breathe, no
        // fog, no frost and full tint.
        cracksMaterial.SetFloat("_Distortion", 0.02f);
        fogMaterial.SetFloat("_I_FogBreathe", 1.0f);
        fogMaterial.SetFloat("_I_FogAmount", 0.0f);
        iceMaterial.SetFloat("_Intense", 0);
        airEscapeHelmetMat.SetFloat("_ColorIntense", 1.0f);
    }
}
