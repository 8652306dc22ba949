/*
 * Sets a reflection probe's intensity from the sun light's intensity, refreshing on the time
 * controller's ten-minute events.
 */
using UnityEngine;
using UltimateSurvivalMod;

public class ChunkReflectionOlympus : MonoBehaviour
{
    ReflectionProbe reflectionProbe;
    Light sun;
    public float lightIntensity, minIntensity = 0.4f;
    public bool olympRewrite = false;

    void Start()
    {
        reflectionProbe = GetComponent<ReflectionProbe>();

        // The sun is fetched after 0.3 s; until then RefreshReflection returns early.
        Invoke("TakeSun", 0.3f);
    }

    void TakeSun()
    {
        sun = GameControllerSecond.unistorm.m_SunLight;
        RefreshReflection();
    }

    private void OnEnable()
    {
        // Removal in OnDisable works because delegates to the same method on the same instance
        // compare equal.
        MainTimeControler.before10MinuteUpdateEvent += new MainTimeControler.UpdateEvent(RefreshReflection);
        MainTimeControler.forceBefore10MinuteEvent += new MainTimeControler.UpdateEvent(RefreshReflection);
    }

    private void OnDisable()
    {
        MainTimeControler.before10MinuteUpdateEvent -= new MainTimeControler.UpdateEvent(RefreshReflection);
        MainTimeControler.forceBefore10MinuteEvent -= new MainTimeControler.UpdateEvent(RefreshReflection);
    }

    [ContextMenu("Update")]
    void RefreshReflection()
    {
        if(sun == null) { return; }
        // Sun intensity 1.9 maps to 1, 0.38 gives 0.2 and is raised to 0.4, and 3.8 is capped at
        // 1.
        lightIntensity = Mathf.Clamp((sun.intensity /1.9f), minIntensity, 1f);
        // With olympRewrite set the value is still computed but the probe is left alone.
        if(!olympRewrite)
        { reflectionProbe.intensity = lightIntensity; }
    }
}
