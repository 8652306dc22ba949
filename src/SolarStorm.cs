/*
 * Fades a solar storm in and out over ToFullTime seconds by driving one shared material's
 * _LightIntensity and a light's intensity from Update, while the storm follows the local player.
 * StartSolarStorm and StopSolarStorm only set flags and reset the timer; the per-frame ramps do
 * the work, and ForceSolarStorm jumps straight to full strength without touching those flags.
 */
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

public class SolarStorm : MonoBehaviour
{
    public GameObject root, solarParent;
    public Light solarSun;
    private Material solarMaterial;
    public float ToFullTime = 45.0f;
    public float lightMax = 0.04f;
    public float MatMax = 1f;
    private float timer;
    private float lerp;
    private bool StartTimer, stopTimer;
    private bool followPlayer = false;



    private void Awake()
    {
        // Every child gets the second child's material, so one SetFloat on solarMaterial changes
        // them all; at least two children are needed.
        solarMaterial = solarParent.transform.GetChild(1).GetComponent<MeshRenderer>().materials[0];
        for (int i = 0; i < solarParent.transform.childCount; i++)
        {
            solarParent.transform.GetChild(i).GetComponent<MeshRenderer>().material = solarMaterial;
        }
    }

    private void Update()
    {
        if (StartTimer) EffectStart();
        if (stopTimer) EffectStop();
        if (followPlayer)
        {
            var pos = UltimateSurvival.GameController.LocalPlayer.transform.position;
            this.transform.position = new Vector3(pos.x, pos.y, pos.z);
        }
    }



    public void StartSolarStorm()
    {
        root.SetActive(true);
        stopTimer = false;
        timer = 0;
        solarMaterial.SetFloat("_LightIntensity", 0f);
        solarSun.intensity = 0f;

        StartTimer = true;
        followPlayer = true;
    }

    private void EffectStart()
    {
        solarMaterial.SetColor("_InnerColor", new Vector4(0f, 1f, 0f, 1f));
        solarMaterial.SetColor("_OuterColor", new Vector4(0f, 1f, 1f, 1f));
        
        timer += Time.deltaTime;
        // With the default 45 s, after 22.5 s lerp is 0.5: material intensity 0.5 and light
        // intensity about 0.0205.
        lerp = timer / ToFullTime;

        solarMaterial.SetFloat("_LightIntensity", Mathf.Lerp(0f, MatMax, lerp));
        solarSun.intensity = Mathf.Lerp(0.001f, lightMax, lerp);

        if (timer >= ToFullTime) { timer = 0f; StartTimer = false; solarMaterial.SetFloat("_LightIntensity", MatMax); solarSun.intensity = lightMax; }
    }

    public void StopSolarStorm()
    {
        StartTimer = false;
        timer = 0;
        stopTimer = true;
        followPlayer = false;
    }

    private void EffectStop()
    {
        timer += Time.deltaTime;
        lerp = timer / ToFullTime;

        // The fade-out always starts from MatMax, whatever level the fade-in had reached, and when
        // finished the root is deactivated.
        solarMaterial.SetFloat("_LightIntensity", Mathf.Lerp(MatMax, 0.0f, lerp));
        solarSun.intensity = Mathf.Lerp(lightMax, 0.001f, lerp);

        if (timer >= ToFullTime) { stopTimer = false; solarMaterial.SetFloat("_LightIntensity", 0f); solarSun.intensity = 0.001f; root.SetActive(false); }
    }
    public void ForceSolarStorm()
    {
        Debug.Log("forceSolar");
        root.SetActive(true);
        solarMaterial.SetFloat("_LightIntensity", MatMax);
        solarSun.intensity = lightMax;
    }


}
