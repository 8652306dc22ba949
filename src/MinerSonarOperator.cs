/*
 * Drives an expanding sonar sphere. Scan plays a sound, resets state and starts a coroutine that
 * grows the sphere in fixed steps to maxScale, fades its transparency out, then resets. Resources
 * hit by the sphere call SonarPingedByResource, which tints it with their color through a short
 * blink. The coroutine handles let ResetAll stop any running animation, and Start must cache the
 * material first.
 */
using System.Collections;
using UnityEngine;

public class MinerSonarOperator : MonoBehaviour
{
    public GameObject sonar;
    private Material mat;
    public Vector3 rotatorStabilizer;
    private Vector3 sonarScale = Vector3.zero;
    public float maxScale = 30f;
    private float matTransVal;
    public float transparentMax = 0.75f;
    public float sonarSpeed = 0.03f;
    public float sonarGrowStep = 0.5f;
    private float blinkLerp;
    /// <summary>
    /// True only while a scan runs; Update then pins the sphere's world rotation every frame.
    /// </summary>
    private bool scanerLevel;
    private Coroutine scaningCor;
    private Coroutine fadeIn;
    private Coroutine fadeOut;
    public enum ScanType
    {
        WATER_SPOT,
        MINER_AND_WATER_SPOT
    }
    [SerializeField]
        private ScanType scanningType;

    public ScanType ScanningType
    {
        get => scanningType;
        set => scanningType = value;
    }

    private void Start()
    {
        mat = sonar.GetComponent<MeshRenderer>().material;
        ResetAll();
    }

    private void Update()
    {
        if (scanerLevel) sonar.transform.eulerAngles = rotatorStabilizer;
    }

    [ContextMenu("Scan")]
    public void Scan()
    {
        // A second Scan is ignored while one runs; the handle is cleared only at the end of
        // Scanning or by ResetAll.
        if (scaningCor != null) return;
        UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.envSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.envClips[34]);
        ResetAll();
        sonar.SetActive(true);
        scaningCor = StartCoroutine(Scanning());
        scanerLevel = true;
    }
    private IEnumerator Scanning()
    {
        // With the defaults, 0.5 per 0.03 s step takes 60 steps to reach 30, at least 1.8 s since
        // waits end on frame boundaries.
        while (sonarScale.z < maxScale)
        {
            yield return new WaitForSeconds(sonarSpeed);
            sonarScale += new Vector3(sonarGrowStep, sonarGrowStep, sonarGrowStep);
            sonar.transform.localScale = sonarScale;
        }
        // From 0.75 in 0.05 steps every 0.05 s, the fade takes about 15 steps.
        matTransVal = transparentMax;
        while (matTransVal > 0f)
        {
            yield return new WaitForSeconds(0.05f);
            matTransVal -= 0.05f;
            mat.SetFloat("_TransparentMax", matTransVal);
        }
        // Cleared before ResetAll so StopCorutines does not stop this coroutine from inside
        // itself.
        scaningCor = null;
        ResetAll();
    }
    public void SonarPingedByResource(Color minecolor)
    {

        // A new ping restarts the blink from zero rather than stacking on a running one.
        if (fadeIn != null)
        {
            StopCoroutine(fadeIn);
            fadeIn = null;
        }
        if (fadeOut != null)
        {
            StopCoroutine(fadeOut);
            fadeOut = null;
        }
        blinkLerp = 0f;
        mat.SetFloat("_ResourceColorEffect", blinkLerp);
        mat.SetColor("_MinerColor", minecolor);
        fadeIn = StartCoroutine(BlinkColorFadeIn());
    }

    private IEnumerator BlinkColorFadeIn()
    {
        yield return new WaitForSeconds(0.05f);
        // Two steps of 0.5 reach 1; the third overshoots to 1.5, which is clamped to 1 before the
        // fade-out drops 0.05 per step, about 20 more steps.
        blinkLerp += 0.5f;

        if (blinkLerp <= 1f)
        {
            mat.SetFloat("_ResourceColorEffect", blinkLerp);
            fadeIn = StartCoroutine(BlinkColorFadeIn());
        }
        else
        {
            blinkLerp = 1f;
            fadeOut = StartCoroutine(BlinkColorFadeOut());
        }
    }

    private IEnumerator BlinkColorFadeOut()
    {
        while (blinkLerp > 0f)
        {
            yield return new WaitForSeconds(0.05f);
            blinkLerp -= 0.05f;
            mat.SetFloat("_ResourceColorEffect", blinkLerp);
        }
    }

    public void ResetAll()
    {
        scanerLevel = false;
        // Exceptions are logged, not rethrown, so the remaining resets and coroutine stops still
        // run.
        try
        {
            sonar.SetActive(false);
            sonar.transform.localScale = Vector3.zero;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
        sonarScale = Vector3.zero;
        try
        {
            mat.SetFloat("_TransparentMax", transparentMax);
            mat.SetFloat("_ResourceColorEffect", 0f);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
        StopCorutines();
    }

    private void StopCorutines()
    {
        if (scaningCor != null)
        {
            StopCoroutine(scaningCor);
            scaningCor = null;
        }
        if (fadeIn != null)
        {
            StopCoroutine(fadeIn);
            fadeIn = null;

        }
        if (fadeOut != null)
        {
            StopCoroutine(fadeOut);
            fadeOut = null;
        }
    }
}
