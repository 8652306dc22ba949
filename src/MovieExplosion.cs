/*
 * Plays a cutscene explosion four seconds after Start: a flash light, a camera shake, the actor
 * and the sound. It then cuts to black, shows the explosion particles, starts an alarm that
 * flashes a floor material's emission and finally fades the black screen out. The object's name
 * picks which coroutine runs, and the second one also swaps in a red-alert post-processing
 * profile. Update drives the flashing and the light intensity from flags that the coroutines set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class MovieExplosion : MonoBehaviour
{
    public GameObject Fash;
    public float Magnitude = 2f;
    public float Roughness = 10f;
    public float FadeOutTime = 5f;
    public GameObject BlackScreen;
    public GameObject ParticleObjInside;
    public GameObject ParticleObjExplode;
    public SimpleActor actor;
    public Material MaterialFloorLight;
    public Color finalColor;
    public PostProcessingBehaviour _postProc;
    public PostProcessingProfile _profileRedAlert;
    private Color startColor;
    private Color tmpFinalColor;
    private AudioSource _as;
    public Light Light;
    private bool alarm;
    private bool explodeLight;
    private float time;
    private void Update()
    {
        // Space triggers an extra camera shake at any time, apart from the sequence.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0, FadeOutTime);
        }
        if (alarm)
        {
            time += Time.deltaTime;
            // Every 0.2 s the target flips to whichever of startColor or finalColor the material
            // is not showing, which gives a 0.4 s on-off cycle.
            if (time > 0.2f)
            {
                time = 0;
                if (MaterialFloorLight.GetColor("_EmissionColor") == startColor)
                {
                    tmpFinalColor = finalColor;
                }
                else
                {
                    tmpFinalColor = startColor;
                }
            }
            // With t of 1, Lerp returns the target colour, so the emission snaps instead of
            // blending.
            MaterialFloorLight.SetColor("_EmissionColor", Color.Lerp(MaterialFloorLight.GetColor("_EmissionColor"), tmpFinalColor, 1f));
        }
        if (explodeLight)
        {
            // Lerp with t of 1 yields 30, so the intensity is held at 30 on every frame while
            // explodeLight is set.
            Light.intensity = Mathf.Lerp(1, 30, 1f);
        }
    }

    private void Awake()
    {
        Light.gameObject.SetActive(false);
        _as = GetComponent<AudioSource>();
        // The colour is captured before any change so that OnDisable can restore it, since edits
        // to a material asset otherwise persist.
        startColor = MaterialFloorLight.GetColor("_EmissionColor");
    }
    private void Start()
    {
        ParticleObjInside.SetActive(false);
        ParticleObjExplode.SetActive(false);
        Invoke("StartExplode", 4f);
    }

    private void OnDisable()
    {
        MaterialFloorLight.SetColor("_EmissionColor", startColor);
    }

    private void StartExplode()
    {
        // Only an object with exactly this name plays the first variant; any other name plays
        // ExplodeVer2.
        if (gameObject.name == "MOVIE EXPLOSION DIRECTOR")
        {
            StartCoroutine(Explode());
        }
        else
        {
            StartCoroutine(ExplodeVer2());
        }
    }
    private IEnumerator Explode()
    {
        Light.gameObject.SetActive(true);
        explodeLight = true;
        EZCameraShake.CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0, FadeOutTime);
        yield return new WaitForSeconds(1f);
        actor.explosion = true;
        _as.Play();
        yield return new WaitForSeconds(2f);
        ParticleObjInside.SetActive(true);
        ParticleObjExplode.SetActive(true);
        // Color is a struct, so the copy is edited and then written back to the Image.
        Color col = BlackScreen.GetComponent<Image>().color;
        col.a = 1;
        BlackScreen.GetComponent<Image>().color = col;
        Light.gameObject.SetActive(false);
        alarm = true;
        yield return new WaitForSeconds(3f);
        // Alpha falls by 0.015 per frame, so the fade takes about 67 frames and its length follows
        // the frame rate.
        while (col.a > 0)
        {
            col.a -= 0.015f;
            BlackScreen.GetComponent<Image>().color = col;
            yield return null;
        }
    }

    private IEnumerator ExplodeVer2()
    {
        Light.gameObject.SetActive(true);
        explodeLight = true;
        EZCameraShake.CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0, FadeOutTime);
        yield return new WaitForSeconds(1f);
        actor.explosion = true;
        _as.Play();
        yield return new WaitForSeconds(2f);
        ParticleObjInside.SetActive(true);
        ParticleObjExplode.SetActive(true);
        Color col = BlackScreen.GetComponent<Image>().color;
        col.a = 1;
        BlackScreen.GetComponent<Image>().color = col;
        Light.gameObject.SetActive(false);
        alarm = true;
        _postProc.profile = _profileRedAlert;
        yield return new WaitForSeconds(3f);
        while (col.a > 0)
        {
            col.a -= 0.015f;
            BlackScreen.GetComponent<Image>().color = col;
            yield return null;
        }
    }
}
