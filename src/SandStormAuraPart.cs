/*
 * Runs a sandstorm as a weather effect. SetActiveSandstorm enables the component, and
 * BeforeMainStorm starts pre-storm particles and a coroutine that calls MainStartStorm, which sets
 * phase flags. Update then advances by those flags: a 4-second aura light ramp, then a ramp over
 * effectStartingTime of swirl and dust materials, aura density and UniStorm sun dimming, and
 * finally following the player and pushing them. Stopping runs those ramps in reverse, cleans up
 * and disables the component again. ForceStart jumps straight to the full storm.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.GameSettings;
using static Evlemex.OccupyMars.GameSettings.QualityController;
using System.Collections;
using UltimateSurvival;
using UnityEngine;

public class SandStormAuraPart : MonoBehaviour, IWeather
{
    float startTime;
    float timeNow;
    /// <summary>
    /// Set to 1 / effectStartingTime so that LerpTime × LerpMultipler reaches 1 exactly when
    /// effectStartingTime has elapsed.
    /// </summary>
    float LerpMultipler;
    [SerializeField] UniStorm.UniStormSystem uniStormSystem;
    public float LerpTime;
    public float auraStrengthTarget;
    public float effectStartingTime;
    float ParticleSwirlTarget = 1.0f;
    float DustStormTarget = 1.0f;
    float AuraLightStrengthTarget = -2f;
    public Aura2API.AuraVolume aura;
    public GameObject ParticleSwirl;
    public GameObject DustStorm;
    public GameObject EffectParent;
    public GameObject dustFliesHolder;
    /// <summary>
    /// Phase flags read by Update. DustStormStart marks the start sequence and dustStormStopping
    /// the stop sequence. effectStartedBefore marks the first phase of either sequence, and
    /// effectStarted the main start ramp.
    /// </summary>
    bool DustStormStart;
    bool effectStarted;
    bool effectStartedBefore;
    bool followPlayer;
    bool pending;
    bool dustStormPending;
    public bool dustStormStopping;
    public Color DirectionalLightColorTarget;
    public Color UniStarsTarget;
    Color DirectionalLightColor;
    Color UnistormStarsColor;
    Light DirectionalLightComponent;
    Material ParticleSwirlMat;
    Material DustStormMat;
    Material UniStarsMat;
    public GameObject fliesWorldHolder;
    public GameObject partHolder;


    //EXTREME STORM
    public GameObject partBeforeStorm;
  
    PlayerData playerData;
    CCDrivenController playerController;


    public bool userRigid;
    public float stormForce;

    /// <summary>
    /// Static, so these settings are shared by every instance and read in ApplyForce.
    /// </summary>
    public static bool affectPlayerop = true;
    public static float affectPowerop = 1.0f;


    void Start()
    {
        Initialize();
        // Cached for ApplyForce, which moves this player's CharacterController and checks whether
        // the controller is enabled.
        playerData = GameController.LocalPlayer.GetComponent<PlayerData>();
        playerController = playerData.GetComponent<CCDrivenController>();
    }
    public void Initialize()
    {
        uniStormSystem = UltimateSurvivalMod.GameControllerSecond.unistorm;
        Shader.SetGlobalFloat("GhostsTransEndFade", 0.0f);
        ParticleSwirlMat = ParticleSwirl.GetComponent<ParticleSystemRenderer>().material;
        ParticleSwirlMat.SetFloat("_OnOff", 0);
        DustStormMat = DustStorm.GetComponent<ParticleSystemRenderer>().material;
        DustStormMat.SetFloat("_OnOff", 0);
        aura.densityInjection.strength = 0;
        aura.lightInjection.injectionParameters.strength = 0;
        // Sun light and stars material are fetched 0.3 s later and stay null until then;
        // ForceStart sets the light's color.
        Invoke("GetUnistromComponents", 0.3f);
        // Starts disabled, so Update does nothing until SetActiveSandstorm or ForceStart enables
        // it.
        enabled = false;

        DifficultLevel();
    }

    private void DifficultLevel()
    {
        int fliesChilds = dustFliesHolder.transform.childCount; 
        int diffLvl = Mathf.Clamp(2 - Freeplay.Data.FreeplayStartConditions.DIFFICULTY_LEVEL, 0, 10);

        Debug.Log("SandStorm DifficultLevel");

        // Integer division happens before RoundToInt. With 11 children, difficulty level 0 gives
        // diffLvl 2 and 10 / 3 = 3 children, level 1 gives 10 / 2 = 5, and level 2 or above gives
        // diffLvl 0 and the loop below. Neither path activates the last child.
        int numberToActivate = Mathf.RoundToInt((fliesChilds - 1) / (diffLvl + 1));
        Debug.Log("FreeplayStartConditions.DIFFICULTY_LEVEL:   " + Freeplay.Data.FreeplayStartConditions.DIFFICULTY_LEVEL + "    |||   diffLvl:   " + diffLvl + "    |||    To activate:  " + numberToActivate);

        if (diffLvl != 0)
        {
            for (int i = 0; i < numberToActivate; i++)
            {
                dustFliesHolder.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        else
        {
            // If diffLvl is 0, activate all child objects
            for (int i = 0; i < fliesChilds-1; i++)
            {
                dustFliesHolder.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
    void GetUnistromComponents()
    {
        DirectionalLightComponent = uniStormSystem.m_SunLight;
        UniStarsMat = uniStormSystem.GetStars().material;
    }


    public void SetActiveSandstorm(bool active)
    {
        // Only enables the component. Disabling happens at the end of the stop sequence in Update.
        if (active && !enabled)
        {
            enabled = true;
        }
        BeforeMainStorm(active);
    }
    public void BeforeMainStorm(bool active)
    {
        if (active)
        {
            // Moves the effect to the player before the pre-storm particles play.
            transform.position = GameController.LocalPlayer.transform.position;
            partBeforeStorm.SetActive(true);
            partBeforeStorm.GetComponent<ParticleSystem>().Play();
        }

        StartCoroutine(DelayForMainStart(active));
    }

    private IEnumerator DelayForMainStart(bool active)
    {
        // Starting waits 3 s for the pre-storm particles; stopping waits only one frame.
        if(active)
        yield return new WaitForSeconds(3);
        yield return null;
        MainStartStorm(active);
    }

    public void MainStartStorm(bool active)
    {
        if (active)
        {
            SetQuality((WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
            pending = true;
            startTime = Time.time;
            // Recomputed on each start or stop, so a changed effectStartingTime takes effect then.
            LerpMultipler = 1.0f / effectStartingTime;
            followPlayer = true;
            EffectParent.SetActive(true);
            effectStartedBefore = true;
            DustStormStart = true;
            dustStormStopping = false;
            MonoSingleton<WeatherEventSystem>.Instance.AudioSource.clip = MonoSingleton<SoundManager>.Instance.weatherClips[1];
            // Volume starts at 0 and Update raises it by 0.01 per frame while DustStormStart is
            // set.
            MonoSingleton<WeatherEventSystem>.Instance.AudioSource.volume = 0f;
            MonoSingleton<WeatherEventSystem>.Instance.AudioSource.loop = true;
            MonoSingleton<WeatherEventSystem>.Instance.AudioSource.Play();
        }
        else
        {
            // On stop, effectStartedBefore marks the first stop phase, which fades the materials
            // and density, before the light fade.
            pending = true;
            startTime = Time.time;
            effectStartedBefore = true;
            LerpMultipler = 1.0f / effectStartingTime;
            DustStormStart = false;
            dustStormStopping = true;
            dustStormPending = false;
            effectStarted = false;
        }
    }

    [ContextMenu("Force Start")]
    public void ForceStart()
    {
        // Sets every value to its final target at once. DustStormStart stays false, so Update only
        // follows the player and applies force.
        enabled = true;
        pending = true;
        followPlayer = true;
        uniStormSystem.SetSunIntensity(true);
        UltimateSurvivalMod.GameControllerSecond.unistorm.sunIntensityOverwritenDust = 0.001f;
        UltimateSurvivalMod.GameControllerSecond.unistorm.LerpIntensityVal = 0;
        Shader.SetGlobalFloat("GhostsTransEndFade", 1.0f);
        startTime = Time.time;
        LerpMultipler = 1.0f / effectStartingTime;
        EffectParent.SetActive(true);
        effectStartedBefore = false;
        DustStormStart = false;
        dustStormStopping = false;
        ParticleSwirlMat.SetFloat("_OnOff", ParticleSwirlTarget);
        DustStormMat.SetFloat("_OnOff", DustStormTarget);
        aura.densityInjection.strength = auraStrengthTarget;
        aura.lightInjection.injectionParameters.strength = AuraLightStrengthTarget;
        DirectionalLightComponent.color = DirectionalLightColorTarget;
        FliesActive();
        MonoSingleton<WeatherEventSystem>.Instance.AudioSource.clip = MonoSingleton<SoundManager>.Instance.weatherClips[1];
        MonoSingleton<WeatherEventSystem>.Instance.AudioSource.volume = 1f;
        MonoSingleton<WeatherEventSystem>.Instance.AudioSource.loop = true;
        MonoSingleton<WeatherEventSystem>.Instance.AudioSource.Play();
        SetQuality((WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
    }

    [ContextMenu(" Start")]
    void EnableSunstorm()
    {
        SetActiveSandstorm(true);
    }
    [ContextMenu(" Stop")]
    void DisableSunstorm()
    {
        SetActiveSandstorm(false);
    }

    void FliesActive()
    {
        // Creates the holder if it is missing. Child 1 of this transform is switched on here and
        // off at the end of the stop sequence.
        if (fliesWorldHolder == null)
        {
            fliesWorldHolder = new GameObject();
            fliesWorldHolder.name = "SandStormFliesHolder";
        }
        transform.GetChild(1).gameObject.SetActive(true);
    }

    void Update()
    {
        if (DustStormStart)
        {
            var audioVolumeChange = 0.01f;
            timeNow = Time.time;
            MonoSingleton<WeatherEventSystem>.Instance.AudioSource.volume +=audioVolumeChange ;
            LerpTime = timeNow - startTime;

            if (effectStartedBefore)
            {
                // Mathf.Lerp clamps its factor, so light injection reaches the target after 1 s
                // (e.g. -1 at 0.5 s) and holds there until the 4 s mark.
                float lerpToEffectVal = 1 * LerpTime;
                float valueAura = Mathf.Lerp(0, AuraLightStrengthTarget, lerpToEffectVal);
                aura.lightInjection.injectionParameters.strength = valueAura;
                // After 4 s the main ramp begins: the clock restarts and the pre-storm particles
                // stop.
                if (LerpTime >= 4)
                {
                    effectStarted = true;
                    DirectionalLightColor = DirectionalLightComponent.color;
                    startTime = Time.time;
                    effectStartedBefore = false;
                    partBeforeStorm.GetComponent<ParticleSystem>().Stop();
                    ParticleSwirl.transform.localPosition = Vector3.zero;
                }
            }
            if (effectStarted)
            {
                timeNow = Time.time;
                LerpTime = (timeNow - startTime);
                // The factor grows from 0 to 1 over effectStartingTime. With 10 s, at 5 s the
                // swirl is 0.5, density is half of auraStrengthTarget, and sun intensity is
                // halfway between 0.001 and the original.
                float lerpVal = LerpTime * LerpMultipler;

                var particleSwirlVal = Mathf.Lerp(0, ParticleSwirlTarget, lerpVal);
                Shader.SetGlobalFloat("GhostsTransEndFade", particleSwirlVal);
                ParticleSwirlMat.SetFloat("_OnOff", particleSwirlVal);

                float dustStormVal = Mathf.Lerp(0, DustStormTarget, lerpVal);
                DustStormMat.SetFloat("_OnOff", dustStormVal);

                var valueAura = Mathf.Lerp(0, auraStrengthTarget, lerpVal);
                aura.densityInjection.strength = valueAura;

                // As the factor rises, sun intensity moves from the original value toward 0.001.
                float sunIntensValue = Mathf.Lerp(0.001f, UltimateSurvivalMod.GameControllerSecond.unistorm.sunIntensityOryginal, 1 - (lerpVal));
                UltimateSurvivalMod.GameControllerSecond.unistorm.sunIntensityOverwritenDust = sunIntensValue;
                UltimateSurvivalMod.GameControllerSecond.unistorm.LerpIntensityVal = 1 - (lerpVal);
                uniStormSystem.SetSunIntensity(true);

                Color.Lerp(UnistormStarsColor, UniStarsTarget, lerpVal);

                // Snaps every value to its exact target, in case the last frame overshot, and ends
                // the start sequence.
                if (LerpTime >= effectStartingTime)
                {

                    ParticleSwirlMat.SetFloat("_OnOff", ParticleSwirlTarget);
                    DustStormMat.SetFloat("_OnOff", DustStormTarget);
                    aura.densityInjection.strength = auraStrengthTarget;
                    aura.lightInjection.injectionParameters.strength = AuraLightStrengthTarget;
                    followPlayer = true;
                    effectStarted = false;
                    dustStormPending = true;
                    FliesActive();
                    DustStormStart = false;
                    pending = false;
                }
            }
        }

        // Runs every frame while the storm is up, including after ForceStart.
        if (followPlayer)
        {
            transform.position = GameController.LocalPlayer.transform.position;
            ApplyForce();
        }
        // Volume drops by 0.01 per frame for the whole stop sequence.
        if (dustStormStopping)
        {
            var audioVolumeChange = 0.01f;
            timeNow = Time.time;
            MonoSingleton<WeatherEventSystem>.Instance.AudioSource.volume -= audioVolumeChange;
            LerpTime = timeNow - startTime;

            if (effectStartedBefore)
            {
                // The factor falls from 1 to 0 over effectStartingTime, reversing the main ramp.
                float lerpVal = 1 - (LerpTime * LerpMultipler);      

                var particleSwirlVal = Mathf.Lerp(0, ParticleSwirlTarget, lerpVal);
                Shader.SetGlobalFloat("GhostsTransEndFade", particleSwirlVal);
                ParticleSwirlMat.SetFloat("_OnOff", particleSwirlVal);

                float dustStormVal = Mathf.Lerp(0, DustStormTarget, lerpVal);
                DustStormMat.SetFloat("_OnOff", dustStormVal);

                var valueAura = Mathf.Lerp(0, auraStrengthTarget, lerpVal);
                aura.densityInjection.strength = valueAura;

                float sunIntensValue = Mathf.Lerp(0.001f, UltimateSurvivalMod.GameControllerSecond.unistorm.sunIntensityOryginal, 1 - (lerpVal));
                UltimateSurvivalMod.GameControllerSecond.unistorm.sunIntensityOverwritenDust = sunIntensValue;
                UltimateSurvivalMod.GameControllerSecond.unistorm.LerpIntensityVal = 1 - (lerpVal);

                Color.Lerp(UnistormStarsColor, UniStarsTarget, lerpVal);

                // Zeroes the materials and density, then restarts the clock for the light fade.
                if (LerpTime >= effectStartingTime)
                {
                    ParticleSwirlMat.SetFloat("_OnOff", 0);
                    DustStormMat.SetFloat("_OnOff", 0);
                    aura.densityInjection.strength = 0;
                    startTime = Time.time;
                    effectStartedBefore = false;
                }
            }
            if (!effectStartedBefore)
            {
                timeNow = Time.time;
                LerpTime = timeNow - startTime;
                // A factor of 0.25 fades the light to 0 over 4 s, e.g. at 2 s the strength is -1
                // with the default target.
                float lerpVal = 1 - (LerpTime * 0.25f);
                var valueAura = Mathf.Lerp(0, AuraLightStrengthTarget, lerpVal);
                aura.lightInjection.injectionParameters.strength = valueAura;
                if (LerpTime >= 4)
                {
                    aura.lightInjection.injectionParameters.strength = 0f;
                    followPlayer = false;
                    EffectParent.SetActive(false);
                    uniStormSystem.SetSunIntensity(false);
                    pending = false;
                    dustStormPending = false;

                    // Cleanup runs only when the flies holder is missing or empty. Otherwise
                    // dustStormStopping stays true, and each following frame repeats this branch
                    // until it qualifies.
                    if (fliesWorldHolder == null || fliesWorldHolder.transform.childCount == 0)
                    {
                        if(partHolder.transform.childCount != 0)
                        {
                            for (int i = 0; i <= partHolder.transform.childCount-1; i++)
                            {
                               partHolder.transform.GetChild(i).gameObject.SetActive(false);
                            }
                        }                      
                        transform.GetChild(1).gameObject.SetActive(false);                    
                        dustStormStopping = false;
                        Destroy(fliesWorldHolder);
                        // With the component disabled, Update stops until SetActiveSandstorm or
                        // ForceStart enables it again.
                        enabled = false;

                        MonoSingleton<WeatherEventSystem>.Instance.AudioSource.loop = false;
                        MonoSingleton<WeatherEventSystem>.Instance.AudioSource.Stop();

                        partBeforeStorm.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes the player only when all of these hold: affectPlayerop is set, the player is outside
    /// and not weather-safe, and the player is in no area, or the area is susceptible to weather,
    /// or the area has an OutpostInsideArea.
    /// </summary>
    void ApplyForce()
    {
        if (affectPlayerop && UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 == UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside && !UltimateSurvivalMod.GameControllerSecond.Instance.WeatherSafe 
            && (!UltimateSurvivalMod.GameControllerSecond.Instance.InsideAreaController.PlayerInArea() ||
            UltimateSurvivalMod.GameControllerSecond.Instance.InsideAreaController.CurrentArea.SusceptibleToWeatherEffects() ||
            UltimateSurvivalMod.GameControllerSecond.Instance.InsideAreaController.CurrentArea.GetComponent<OutpostInsideArea>())) 
        {
            // Skipped while the MasterChangePanel is active, in campaign mode, while flying, or
            // when the player controller is disabled.
            if ((UltimateSurvivalMod.GameControllerSecond.MasterChangePanel != null && UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.isActiveAndEnabled) ||
            DataManager.Instance.GetMode() == GameMode.Campaign || GameController.LocalPlayer.Fly.Active || !playerController.enabled)
            {
                return;
            }
            // SimpleMove treats the vector as a per-second velocity along this object's right
            // axis, scaled by stormForce and the shared affectPowerop.
            playerData.CharacterController.SimpleMove(transform.right * stormForce * affectPowerop);          
        }
    }

    /// <summary>
    /// Sets emission rates per weather quality level. Unlisted values use the FANTASTIC rates. It
    /// is called on each start and by ForceStart.
    /// </summary>
    public void SetQuality(WeatherQualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            case WeatherQualityLevel.LOW:
                ParticleSwirl.GetComponent<ParticleSystem>().emissionRate = 40;
                DustStorm.GetComponent<ParticleSystem>().emissionRate = 50;
                partBeforeStorm.GetComponent<ParticleSystem>().emissionRate = 200;
                break;
            case WeatherQualityLevel.SIMPLE:
                ParticleSwirl.GetComponent<ParticleSystem>().emissionRate = 80;
                DustStorm.GetComponent<ParticleSystem>().emissionRate = 100;
                partBeforeStorm.GetComponent<ParticleSystem>().emissionRate = 400;
                break;
            case WeatherQualityLevel.NORMAL:
                ParticleSwirl.GetComponent<ParticleSystem>().emissionRate = 130;
                DustStorm.GetComponent<ParticleSystem>().emissionRate = 150;
                partBeforeStorm.GetComponent<ParticleSystem>().emissionRate = 600;
                break;
            case WeatherQualityLevel.GOOD:
                ParticleSwirl.GetComponent<ParticleSystem>().emissionRate = 160;
                DustStorm.GetComponent<ParticleSystem>().emissionRate = 200;
                partBeforeStorm.GetComponent<ParticleSystem>().emissionRate = 800;
                break;
            case WeatherQualityLevel.FANTASTIC:
                ParticleSwirl.GetComponent<ParticleSystem>().emissionRate = 200;
                DustStorm.GetComponent<ParticleSystem>().emissionRate = 250;
                partBeforeStorm.GetComponent<ParticleSystem>().emissionRate = 1000;
                break;
            default:
                ParticleSwirl.GetComponent<ParticleSystem>().emissionRate = 200;
                DustStorm.GetComponent<ParticleSystem>().emissionRate = 250;
                partBeforeStorm.GetComponent<ParticleSystem>().emissionRate = 1000;
                break;
        }
     }
}
