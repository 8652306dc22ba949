/*
 * Keeps the world camera's AuraCamera off for the first ten seconds after this component is
 * enabled, then turns it back on and disables itself. If the world camera is missing at enable
 * time, Update keeps looking it up each frame; in that case the Aura component is never switched
 * off first.
 */
using Evlemex.OccupyMars.GameSettings;
using UnityEngine;
using UnityEngine.UI;
using Aura2API;
using UltimateSurvival;

public class IntroAuraCamRefresh : MonoBehaviour
{
    float timeStart;
    AuraCamera auraCamera;
    void OnEnable()
    {
        timeStart = Time.time;
        if (GameController.WorldCamera)
        {
            auraCamera = GameController.WorldCamera.transform.GetComponent<AuraCamera>();
            auraCamera.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        float time = Time.time - timeStart;
        if (!auraCamera && GameController.WorldCamera)
        {
            auraCamera = GameController.WorldCamera.transform.GetComponent<AuraCamera>();
        }
        // time is measured from OnEnable; for example, if enabled at 5 s, Aura is switched on at
        // the first frame after 15 s.
        if (time > 10 && auraCamera)
        {
            auraCamera.enabled = true;
            enabled = false;
            Debug.Log("AuraRefresh");
        }
    }
}
