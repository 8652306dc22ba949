/*
 * Switches a rover's lights from the UniStorm clock. A coroutine checks once a second and turns
 * the lights on when the hour is 18 and off when it is 7, each once per cycle. Switching toggles
 * the surrounding light objects and material emission at once, the headlights after one second,
 * and the second light group after 1.6 s when turning on or 0.3 s when turning off. It also moves
 * a rocket object to a shown or hidden transform after 0.3 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RovLightActMM : MonoBehaviour
{

    public List<GameObject> aroundLights = new List<GameObject>();
    private List<Material> MaterialList = new List<Material>();
    public List<int> matIndexToChange = new List<int>();

    [SerializeField] private List<GameObject> firstLights = new List<GameObject>();
    [SerializeField] private List<GameObject> secondLights = new List<GameObject>();

    public UniStorm.UniStormSystem uniStormSystem;

    public GameObject HeadLights;

    bool lightsEnabled;
    bool lightSwitch;

    public MeshRenderer lightMeshrender;

    Material headLamps;

    [SerializeField] GameObject rocketObject;

    [SerializeField] Transform rocketHiddenTransform;
    [SerializeField] Transform originRocketTransform;

    private float timertimer;

    void Start()
    {
        // Collects the emissive material instances before all first and second lights are switched
        // off.
        materialAdd();


        foreach (var light in firstLights)
        {
            light.SetActive(false);
        }

        foreach (var light in secondLights)
        {
            light.SetActive(false);
        }
    }

    void Update()
    {
        timertimer += Time.deltaTime;
    }

    void OnEnable()
    {
        // Each enable starts the check loop. Its first step waits one second, so by then Start has
        // filled MaterialList and headLamps.
        StartCoroutine(CheckTime());
    }

    IEnumerator CheckTime()
    {
        yield return new WaitForSeconds(1f);

        // lightsEnabled decides which check runs. After lights go on at hour 18, only lightsOff is
        // tried, and it does nothing until Hour equals 7.
        if (lightsEnabled)
        {
            lightsOff();
        }
        else
        {
            lightsOn();
        }

        // Starts a fresh coroutine for the next check instead of looping, and the current one then
        // ends.
        StartCoroutine(CheckTime());
    }

    void lightsOn()
    {
        if (!lightSwitch)
        {
            if (uniStormSystem.Hour == 18)
            {
                lightSwitch = true;
                lightsEnabled = true;
                LightsToggler();
                foreach (var light in firstLights)
                {
                    light.SetActive(true);
                }

                StartCoroutine(SetSecondLights(1.6f, true));
            }
        }
    }

    void lightsOff()
    {
        if (lightSwitch)
        {
            if (uniStormSystem.Hour == 7)
            {
                lightSwitch = false;
                lightsEnabled = false;
                LightsToggler();
                foreach (var light in firstLights)
                {
                    light.SetActive(false);
                }
                StartCoroutine(SetSecondLights(0.3f, false));
            }
        }


    }

    /// <summary>
    /// Reads lightSwitch, which lightsOn or lightsOff has already updated, so the objects and
    /// emission follow the new state.
    /// </summary>
    void LightsToggler()
    {
        for (int i = 0; i < aroundLights.Count; i++)
        {
            aroundLights[i].SetActive(lightSwitch);

        }

        if(lightSwitch)
            for (int i = 0; i < MaterialList.Count; i++)
            {
                // Sets the material's "_Emission" float to 10 when the lights are on and 0 when
                // they are off.
                MaterialList[i].SetFloat("_Emission", 10f);

            }
        else
            for (int i = 0; i < MaterialList.Count; i++)
            {
                MaterialList[i].SetFloat("_Emission", 0f);
            }

        StartCoroutine(ToogleHeadLights());
    }

    IEnumerator ToogleHeadLights()
    {
        yield return new WaitForSeconds(1f);

        HeadLights.SetActive(lightSwitch);
        if (lightSwitch)
        {

            headLamps.SetFloat("_Emission", 15f);

        }
        else
        {
            headLamps.SetFloat("_Emission", 0f);
        }

    }


    void materialAdd()
    {

        for (int i = 0; i < matIndexToChange.Count; i++)
        {
            int idx = matIndexToChange[i];
            MaterialList.Add(lightMeshrender.materials[idx]);

        }
        // The headlamp material is taken from a fixed index 6, so the renderer needs at least
        // seven materials. matIndexToChange entries must also be valid indices.
        headLamps = lightMeshrender.materials[6];
    }

    IEnumerator SetSecondLights(float time, bool status)
    {

        yield return new WaitForSeconds(time);

        foreach (var light in secondLights)
        {
            light.SetActive(status);
        }
    }

    public void SetRocketVisible(bool visible)
    {
        StartCoroutine(TimeToSetPositionRocket(visible));
    }



    IEnumerator TimeToSetPositionRocket(bool visible)
    {
        // The rocket is moved after a 0.3 s delay to the position of one of the two reference
        // transforms; its rotation is not changed.
        yield return new WaitForSeconds(0.3f);
        if (visible)
        {
            rocketObject.transform.position = originRocketTransform.position;
        }
        else
        {
            rocketObject.transform.position = rocketHiddenTransform.position;
        }
    }


}
