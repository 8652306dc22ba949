/*
 * Animates ball lights. Each element of lightObj holds a Light on each of its first two children,
 * and every write below sets both alike. setNewMode copies an entry of lightModes into ALM, gives
 * the Fade, TurnOffOn and NoMode modes their starting colors, and restarts lightEnumerator, an
 * endless coroutine that steps the animation chosen by ALM.lightMode. changeMode stops that
 * coroutine and undoes what the outgoing mode left behind before switching. counter2 only ever
 * increases and is shared by all modes as the animation phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChristmasBall : ChristmasLight
{
    public GameObject[] lightObj;

    public override void changeMode(int newMode)
    {
        // The animation is stopped first, so a pending step can't overwrite the restore below.
        StopCoroutine(lightCor);
        lightCor = null;

        // ALM still describes the outgoing mode here. Fade leaves intensities of at most 1 and 2,
        // so fixed values are written back; TurnOffOn leaves some lights disabled, so all are
        // enabled again.
        if (ALM.lightMode == LightMode.Fade)
        {
            for (int j = 0; j < lightObj.Length; j++)
            {
                lightObj[j].transform.GetChild(0).GetComponent<Light>().intensity = 1;
                lightObj[j].transform.GetChild(1).GetComponent<Light>().intensity = 100;
            }
        }
        else if (ALM.lightMode == LightMode.TurnOffOn)
        {
            for (int j = 0; j < lightObj.Length; j++)
            {
                lightObj[j].transform.GetChild(0).GetComponent<Light>().enabled = true;
                lightObj[j].transform.GetChild(1).GetComponent<Light>().enabled = true;
            }
        }

        setNewMode(newMode);
    }

    public override IEnumerator lightEnumerator()
    {
        while (true)
        {
            // Only one i equals counter2 % modeParameter, so the loop just picks that phase. Light
            // k in group j = k % modeParameter gets colors[(j+i) % modeParameter]. For example,
            // with modeParameter 3 and counter2 4, i is 1: lights 0,3,6 get colors[1], lights
            // 1,4,7 get colors[2] and lights 2,5,8 get colors[0]. The pattern shifts one slot
            // every timeParameter seconds.
            if (ALM.lightMode == LightMode.Swap)
            {
                counter2++;
                for (int i = 0; i < ALM.modeParameter; i++)
                {
                    if (counter2 % ALM.modeParameter == i)
                    {
                        for (int j = 0; j < ALM.modeParameter; j++)
                        {
                            for (int k = j; k < lightObj.Length; k += ALM.modeParameter)
                            {
                                lightObj[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[(j + i) % ALM.modeParameter];
                                lightObj[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[(j + i) % ALM.modeParameter];
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(ALM.timeParameter);
            }
            else if (ALM.lightMode == LightMode.Random)
            {
                // Each ball independently picks one of the first modeParameter colors, shared by
                // its two lights.
                for (int i = 0; i < lightObj.Length; i++)
                {
                    int j = UnityEngine.Random.Range(0, ALM.modeParameter);
                    lightObj[i].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[j];
                    lightObj[i].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[j];
                }

                yield return new WaitForSeconds(ALM.timeParameter);
            }
            else if (ALM.lightMode == LightMode.Fade)
            {
                counter2++;
                for (int i = 0; i < ALM.modeParameter; i++)
                {
                    if (counter2 % ALM.modeParameter == i)
                    {
                        for (int j = 0; j < ALM.modeParameter; j++)
                        {
                            for (int k = j; k < lightObj.Length; k += ALM.modeParameter)
                            {
                                // Precedence makes this j + counter2 + (k % modeParameter) *
                                // (2*modeParameter2/modeParameter), and k % modeParameter equals
                                // j, so each group gets a fixed phase offset. mult then runs as a
                                // triangle wave over 2*modeParameter2 steps. With both parameters
                                // set to 2 and j = 0, counter2 values 5, 6, 7 and 8 give mult 0,
                                // -1, 0 and 1.
                                float modValue = j + counter2 + k % ALM.modeParameter * (2f * ALM.modeParameter2 / ALM.modeParameter);
                                float mult = 1 - (modValue) % (ALM.modeParameter2) * 2 / (ALM.modeParameter2);
                                if (modValue % (ALM.modeParameter2 * 2) >= ALM.modeParameter2)
                                {
                                    mult *= -1;
                                }

                                // Because mult lies in [-1, 1], the first light's intensity ranges
                                // from 0 to 1 and the second's from 0 to 2.
                                lightObj[k].transform.GetChild(0).GetComponent<Light>().intensity = 0.5f + 0.5f * mult;
                                lightObj[k].transform.GetChild(1).GetComponent<Light>().intensity = 1f + 1f * mult;
                            }
                        }
                    }
                }

                // Fade steps ten times as often as the other modes.
                yield return new WaitForSeconds(ALM.timeParameter / 10);
            }
            else if (ALM.lightMode == LightMode.TurnOffOn)
            {
                counter2++;
                for (int i = 0; i < ALM.modeParameter; i++)
                {
                    if (counter2 % ALM.modeParameter == i)
                    {
                        // Lights are striped by modeParameter2 here, but the phase i comes from
                        // counter2 % modeParameter. A group is dark when (j+i) % modeParameter2 is
                        // 0; for example, with both parameters set to 3 and i = 1, group 2 is off
                        // and groups 0 and 1 are on.
                        for (int j = 0; j < ALM.modeParameter2; j++)
                        {
                            for (int k = j; k < lightObj.Length; k += ALM.modeParameter2)
                            {
                                lightObj[k].transform.GetChild(0).GetComponent<Light>().enabled = (j + i) % ALM.modeParameter2 == 0 ? false : true;
                                lightObj[k].transform.GetChild(1).GetComponent<Light>().enabled = (j + i) % ALM.modeParameter2 == 0 ? false : true;
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(ALM.timeParameter);
            }
            else
            {
                // NoMode has nothing to animate, so the coroutine only waits a frame and checks
                // the mode again.
                yield return null;
            }
        }
    }

    public override void setNewMode(int newMode)
    {
        actualLightMode = newMode;
        
        // newMode indexes lightModes directly, so it must be below lightModes.Length.
        ALM = lightModes[newMode];

        // These three modes get a fixed color per light, colors[k % modeParameter]. Swap and
        // Random set their colors on their first coroutine step, which runs at once inside
        // StartCoroutine.
        if (ALM.lightMode == LightMode.Fade)
        {
            for (int j = 0; j < ALM.modeParameter; j++)
            {
                for (int k = j; k < lightObj.Length; k += ALM.modeParameter)
                {
                    lightObj[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
                    lightObj[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
                }
            }
        }
        else if (ALM.lightMode == LightMode.TurnOffOn)
        {
            for (int j = 0; j < ALM.modeParameter; j++)
            {
                for (int k = j; k < lightObj.Length; k += ALM.modeParameter)
                {
                    lightObj[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
                    lightObj[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
                }
            }
        }
        else if (ALM.lightMode == LightMode.NoMode)
        {
            for (int j = 0; j < ALM.modeParameter; j++)
            {
                for (int k = j; k < lightObj.Length; k += ALM.modeParameter)
                {
                    lightObj[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
                    lightObj[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
                }
            }
        }

        // This keeps at most one animation coroutine running on this object.
        if (lightCor != null)
        {
            StopCoroutine(lightCor);
            lightCor = null;
        }

        lightCor = StartCoroutine(lightEnumerator());
    }
}
