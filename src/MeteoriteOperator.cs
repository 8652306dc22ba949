/*
 * Coordinates a meteor event around the local player: the main meteor's flight, the storm child
 * and their repeat timers. StartStorm centres this object on the player, picks the main meteor's
 * reference point and directionToPlayer, launches MainMeteorFly and, 5 to 10 s later, activates
 * the second child through MeteorStormStart. Update polls the delay flags: meteoriteStormPending
 * turns true 4 to 15 s after the start, and MainMeteorFlyFinished waits 30 to 60 s before flying
 * the main meteor again. After StopMeteorStorm, stormMeteoriteFinished deactivates everything once
 * the shared holders are empty. In Start, DifficultLevel moves some of fliesHolder's children
 * aside.
 */
using Freeplay.Data;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

public class MeteoriteOperator : MonoBehaviour
{
    bool startStorm;
    /// <summary>
    /// While true, StartMainMeteor keeps the first direction and reference positions and only
    /// re-places the meteor.
    /// </summary>
    bool meteoriteStormPending = false;
    /// <summary>
    /// Set by StopMeteorStorm and cleared by StartStorm and stormMeteoriteFinished;
    /// MainMeteorFlyFinished and each MeteorStorm read it.
    /// </summary>
    public bool stopStartStorm;
    float meteoTimeStart;
    float randomDelay;
    public GameObject fliesWorldHolder;
    public GameObject MeteorParticleHolder;
    public GameObject fliesHolder;
    public GameObject meteorParent;
    [SerializeField] private MainMeteorFly mainMeteor;
    [SerializeField] private float yMeteorSpawnPositionAddition = 0;
    public float yMeteorFlyRestStartingPosition = 800;
    bool mainMeteorFlyFinished_B;
    float mainMeteorFlyFinishedTimeStart;
    float mainMeteorFlyFinishedDelayRandom;
    /// <summary>
    /// Unit vector from the reference point to the player; MainMeteorFly reads it in OnEnable, so
    /// it must be set before the meteor is activated.
    /// </summary>
    public Vector3 directionToPlayer;
    public Vector3 stormPositionSpawner;
    /// <summary>
    /// World position of the reference point, which MeteorStorm uses to centre its spawn area.
    /// </summary>
    public Vector3 flyMainMeteoritePosition;

    void Start()
    {
   
           DifficultLevel();
    }

    void Update()
    {
        if (startStorm)
        {
            if (meteoriteStormPending == false)
            {
                float checker = Time.time - meteoTimeStart;
                if (checker >= randomDelay)
                {
               
                    meteoriteStormPending = true;
                    
                }
            }
            else
            {
                // StartMeteoriteStorm does nothing once the storm is pending.
                StartMeteoriteStorm();
            }
        }

        if (meteoStormStart)
        {
            MeteorStormStartDelay();
        }

        if (mainMeteorFlyFinished_B)
        {
            MainMeteorFlyFinished();
        }
    }


    public void StartStorm()
    {
        stopStartStorm = false;
        StartMainMeteor();
        StartMeteoriteStorm();
    }

    public void StartMainMeteor()
    {
        // Only x and z follow the player; the operator keeps its own height.
        transform.position = new Vector3(GameController.LocalPlayer.transform.position.x, transform.position.y, GameController.LocalPlayer.transform.position.z);
        // A meteor still in flight is left alone, so repeated calls do not restart it.
        if (mainMeteor.gameObject.activeInHierarchy == false)
        {
            
            if (meteoriteStormPending == true)
            {
                // On relaunch the meteor is placed at height yMeteorFlyRestStartingPosition (800
                // by default) and 600 to 850 along z, and the earlier direction is kept.
                float zPos = Random.Range(600f, 850f);
                meteorParent.transform.localPosition = new Vector3(0, yMeteorFlyRestStartingPosition, zPos);
            }
            else
            {
                transform.GetChild(0).position = GameController.LocalPlayer.transform.position;
                float yRotation = Random.Range(0f, 360f);
                transform.GetChild(0).eulerAngles = new Vector3(0, yRotation, 0);
                
                float zPos;
                
                   // Both ends of the range are equal, so zPos is 700.
                   zPos = Random.Range(700f, 700f);
                

                meteorParent.transform.localPosition = new Vector3(0, 350 + yMeteorSpawnPositionAddition, zPos);
                // The reference point at local (0, 350 + yMeteorSpawnPositionAddition, 700) is
                // captured before the meteor is moved, and flyMainMeteoritePosition,
                // stormPositionSpawner and directionToPlayer all come from it.
                flyMainMeteoritePosition = meteorParent.transform.position;
                stormPositionSpawner = Vector3.Lerp(GameController.LocalPlayer.transform.position, meteorParent.transform.position, 0.5f);
                stormPositionSpawner = new Vector3(stormPositionSpawner.x, yMeteorFlyRestStartingPosition, stormPositionSpawner.z);
                directionToPlayer = GameController.LocalPlayer.transform.position - meteorParent.transform.position;
                directionToPlayer = directionToPlayer.normalized;

                float xPos = Random.Range(-200f, 200f);
                // The actual start point is offset sideways by up to ±200 at local height 150, so
                // the meteor does not start at the reference point.
                meteorParent.transform.localPosition = new Vector3(xPos, 150, zPos);

                startStorm = true;
                
            }
            MainMeteorFly();
        }
    }

    public void StopMeteorStorm()
    {
        stopStartStorm = true;
    }

    /// <summary>
    /// Activation runs MainMeteorFly.OnEnable, and the call below starts the 5 to 10 s delay before
    /// the storm child is activated.
    /// </summary>
    public void MainMeteorFly()
    {
        Transform holder = mainMeteor.transform;
        holder.localPosition = Vector3.zero;
        holder.localScale = Vector3.one;
        holder.localEulerAngles = Vector3.zero;
        mainMeteor.gameObject.SetActive(true);

        MeteorStormStartDelay();
    }



    public void MainMeteorFlyFinished()
    {
        // MainMeteorFly calls this once after fading out, which starts a 30 to 60 s timer; Update
        // keeps calling it until the meteor flies again. A stop cancels the relaunch.
        if (stopStartStorm == false)
        {
            
            if (mainMeteorFlyFinished_B == false)
            {
                mainMeteorFlyFinishedDelayRandom = Random.Range(30f, 60f);
                mainMeteorFlyFinishedTimeStart = Time.time;
                mainMeteorFlyFinished_B = true;

            }
            else
            {
                if (Time.time - mainMeteorFlyFinishedTimeStart >= mainMeteorFlyFinishedDelayRandom)
                {
                    StartMainMeteor();
                    mainMeteorFlyFinished_B = false;
                }
            }
        }
        else
        {
            mainMeteorFlyFinished_B = false;
        }
        
    }

    public void StartMeteoriteStorm()
    {
        // Only starts the timer; Update turns it into meteoriteStormPending.
        if (meteoriteStormPending == false)
        {
            randomDelay = Random.Range(4f, 15f);
            meteoTimeStart = Time.time;
        }

    }



    bool meteoStormStart;
    float meteoStormStartTime;
    float meteoStormStartTimeRandom;

    public void MeteorStormStartDelay()
    {
        if (meteoStormStart)
        {
            if (Time.time - meteoStormStartTime >= meteoStormStartTimeRandom)
            {
                meteoStormStart = false;
                MeteorStormStart();
            }
        }
        else
        {
            meteoStormStartTimeRandom = Random.Range(5f, 10f);
            meteoStormStartTime = Time.time;
            meteoStormStart = true;
        }
    }


    public void MeteorStormStart()
    {
        if (fliesWorldHolder == null)
        {
            // The holders are created once at the scene root and reused by later storms;
            // MeteorParticleHolder is created only together with fliesWorldHolder.
            fliesWorldHolder = new GameObject();
            fliesWorldHolder.name = "SandStormFliesHolder";
            MeteorParticleHolder = new GameObject();
            MeteorParticleHolder.transform.eulerAngles = new Vector3(0f, meteorParent.transform.eulerAngles.y + 180f, 0f);
            MeteorParticleHolder.name = "MeteorParticleHolder";
        }

        // Turns the particle holder opposite to the main meteor's yaw; impact effects take this
        // rotation.
        MeteorParticleHolder.transform.eulerAngles = new Vector3(0f, meteorParent.transform.eulerAngles.y + 180f, 0f);

        transform.GetChild(1).gameObject.SetActive(true);

    }

    public void stormMeteoriteFinished()
    {
        // Each MeteorStorm calls this after returning its meteorite and particles, so the holders
        // are empty only after the last one finishes; earlier calls do nothing.
        if (MeteorParticleHolder.transform.childCount == 0 && fliesWorldHolder.transform.childCount == 0)
        {
            startStorm = false;
            stopStartStorm = false;
            meteoriteStormPending = false;
            transform.GetChild(1).gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }


    void DifficultLevel()
    {
        GameObject holder = transform.GetChild(2).gameObject;
        float count = fliesHolder.transform.childCount;
        // Difficulty 0 gives 2, difficulty 1 gives 1, and difficulty 2 or above gives 0, which
        // moves nothing.
        int checker = Mathf.Clamp((2 - FreeplayStartConditions.DIFFICULTY_LEVEL), 0, 10);
        if (checker != 0)
        {
            // The share moved is 0.2 × checker of the children: with 10 children, difficulty 0
            // moves 4 and difficulty 1 moves 2. The float bound rounds up, so a target of 2.4
            // moves 3.
            float target = Mathf.Clamp(count * (checker * 0.1f) * 2, 0, count);
            for (int i = 0; i < target; i++)
            {
                // Takes child 0 each time, because moving a child shifts the rest down.
                fliesHolder.transform.GetChild(0).transform.SetParent(holder.transform);
            }
        }
    }
}
