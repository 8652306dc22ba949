/*
 * Drives the main meteor: it drifts horizontally along the operator's direction to the player,
 * then glows, flickers and fades out before handing control back to MeteoriteOperator. FixedUpdate
 * moves and spins it, and after a random wait Flight shows the sun light and the destroyed-parts
 * object and starts the emission ramp. Update then steps whichever phase flags are set:
 * MaterialIntense ramps emission to 3000, MaterialManipulator chains short random flickers,
 * MainMeteoDisabler shrinks the meteor away, and DirectionalLightManipulatorl makes the sun follow
 * the emission. The ramp and the flicker share timeStart and timeRandom.
 */
using Evlemex.OccupyMars.Map;
using UnityEngine;
using UltimateSurvival;

public class MainMeteorFly : MonoBehaviour
{

    public GameObject root;
    public GameObject dirLook;
    public GameObject partsDestroyed;
    Vector3 direction;
    Vector3 endPosition;
    bool duringFlight;
    float timeStart;
    Material mat;
    float randomWait;
    float timeRandom;
    bool matIntense;
    bool matManipulator;
    float intMatNew;
    float intOld;
    int repeatProgres;
    int repeatTarget;
    public GameObject Sun;
    bool DirLightManipulator;
    float sunIntensity;
    /// <summary>
    /// Fade factor that falls from 1 to 0 during MainMeteoDisabler; it scales the mesh and the sun
    /// intensity.
    /// </summary>
    float VisibleIntense;
    private float movingSpeed = 1f;

    private void OnEnable()
    {
        VisibleIntense = 1f;
        mat = transform.GetComponent<MeshRenderer>().material;
        mat.SetFloat("_EmissIntense", 0);
        // The integer Range excludes its maximum, so 10 to 19 flicker segments run before the fade
        // starts.
        repeatTarget = Random.Range(10, 20);
        direction = root.GetComponent<MeteoriteOperator>().directionToPlayer;
        // Only the horizontal part of the direction is used, so the end point 3000 units away lies
        // at the meteor's current height.
        Ray ray = new Ray(transform.position, new Vector3(direction.x, 0, direction.z));
        endPosition = ray.GetPoint(3000);
        timeStart = Time.time;

    }

    private void FixedUpdate()
    {
        Flight();
    }

    // Update is called once per frame
    void Update()
    {
        
        if (matIntense)
        {

            MaterialIntense();

        }

        if (matManipulator)
        {
            MaterialManipulator();

        }

        if (meteoDisabler)
        {
            MainMeteoDisabler();
        }

        if (DirLightManipulator)
        {
            DirectionalLightManipulatorl();

        }
    }

    public void Flight()
    {
        transform.Rotate(3, 6, 7);
        // The step is measured from this object's position and written to the parent, which moves
        // both; at the default 0.02 s fixed step, 1 unit per step is 50 units per second.
        transform.parent.transform.position = Vector3.MoveTowards(transform.position, endPosition, movingSpeed);
        if (duringFlight == false)
        {
            // Drawn anew on every step, so the trigger lands somewhere after 5 s and no later than
            // 15 s after OnEnable.
            randomWait = Random.Range(5f, 15f);
            if (Time.time - timeStart >= randomWait)
            {
                timeStart = Time.time;
                // These calls take their setup branches; Update advances the light and the ramp
                // from the next frame on.
                DirectionalLightManipulatorl();
                MaterialIntense();
                duringFlight = true;

            }
        }
        else
        { return; }
    }

    /// <summary>
    /// A call with the flag clear draws a duration and raises the flag, and later calls from Update
    /// advance the ramp. Emission rises linearly to 3000 over 5 to 10 s; with 8 s, 4 s in gives
    /// 1500.
    /// </summary>
    void MaterialIntense()
    {

        if (matIntense)
        {
            float checker = Time.time - timeStart;
            if (checker >= timeRandom)
            {
                mat.SetFloat("_EmissIntense", 3000);
                // Starting the flicker here gives it intOld = 3000 and a fresh timeStart.
                MaterialManipulator();
                matIntense = false;
            }
            else
            {
                mat.SetFloat("_EmissIntense", checker / timeRandom * 3000);
            }

        }
        else
        {

            timeRandom = Random.Range(5f, 10f);
            matIntense = true;
        }
    }


    void MaterialManipulator()
    {
        if (matManipulator)
        {
            float checker = Time.time - timeStart;
            if (checker >= timeRandom)
            {
                mat.SetFloat("_EmissIntense", intMatNew);
                matManipulator = false;
                // Starts the next segment at once from the value just reached, so flickering goes
                // on, even during the fade, until the disabler finishes.
                MaterialManipulator();
                repeatProgres++;
                // The meteoDisabler check stops later segments from calling into the fade, which
                // Update already advances.
                if (repeatProgres >= repeatTarget && meteoDisabler == false)
                {
                    MainMeteoDisabler();
                }
            }
            else
            {
                mat.SetFloat("_EmissIntense", Mathf.Lerp(intOld, intMatNew, checker / timeRandom));
            }
        }
        else
        {
            intOld = mat.GetFloat("_EmissIntense");
            // Each segment lasts 0.2 to 0.8 s and heads for a new emission between 500 and 40000.
            timeRandom = Random.Range(0.2f, .8f);
            timeStart = Time.time;
            intMatNew = Random.Range(500f, 40000f);
            matManipulator = true;
        }
    }


    void DirectionalLightManipulatorl()
    {
        if (DirLightManipulator)
        {
            dirLook.transform.LookAt(GameController.LocalPlayer.transform.position);
            Sun.transform.rotation = dirLook.transform.rotation;
            // Intensity is 0.00004 times the emission, scaled by VisibleIntense: emission 3000
            // gives 0.12 and 40000 gives 1.6, halved when VisibleIntense is 0.5.
            Sun.GetComponent<Light>().intensity = Mathf.Lerp(0, mat.GetFloat("_EmissIntense") * 0.00004f, VisibleIntense);


        }
        else
        {
            // The setup branch runs once from Flight; after it, Update re-aims and re-lights the
            // sun every frame.
            partsDestroyed.SetActive(true);
            Sun.SetActive(true);
            DirLightManipulator = true;
        }
    }


    bool meteoDisabler;
    float disableTime;
    float disablerTimeStart;
    void MainMeteoDisabler()
    {


        if (meteoDisabler)
        {
            float checker = Time.time - disablerTimeStart;
            // Falls from 1 to 0 over 5 to 15 s; Mathf.Lerp clamps t at 0, so the sun gets no
            // negative intensity on the last frame.
            VisibleIntense = 1f - checker / disableTime;
            transform.localScale = new Vector3(VisibleIntense, VisibleIntense, VisibleIntense);;
            if (checker >= disableTime)
            {
                // Every phase flag and counter is reset so the next OnEnable starts a fresh cycle;
                // the operator is told last, after this object has been deactivated.
                mat.SetFloat("_EmissIntense", 0);
                matIntense = false;
                matManipulator = false;
                transform.localScale = Vector3.one;
                repeatProgres = 0;
                VisibleIntense = 1;
                duringFlight = false;
                VisibleIntense = 1f;
                Sun.SetActive(false);
                DirLightManipulator = false;
                partsDestroyed.SetActive(false);
                meteoDisabler = false;
                gameObject.SetActive(false);
                root.GetComponent<MeteoriteOperator>().MainMeteorFlyFinished();
            }


        }
        else
        {
            disablerTimeStart = Time.time;
            disableTime = Random.Range(5f, 15f);
            meteoDisabler = true;
        }
    }
}
