/*
 * Runs one storm meteorite through repeated launches while the operator's stopStartStorm flag
 * stays clear. WaitToRestart waits 5 to 30 s, Restart places the meteorite near the midpoint
 * between the main meteor and this spawner's parent, and Fly launches it. MeteoriteCollision
 * reports the end of flight through MeteorDestroyed, which waits 7 to 15 s before starting the
 * next wait, so 12 to 45 s pass between an impact and the next launch. After a stop,
 * WaitToDisableEffects allows 7 s, takes the meteorite and its particles back and reports to the
 * operator. The three timers share timeStart.
 */
using LYUnityCommand;
using UnityEngine;
using UltimateSurvival;
using Object = System.Object;

public class MeteorStorm : MonoBehaviour
{

    bool wait, startFlies;
    float timeStart, delay, disablerRandom;
    /// <summary>
    /// Half-width of the spawn area; the same value bounds both x and z.
    /// </summary>
    public float zSpawnRandom;
    [SerializeField] private MeteoriteCollision meteoriteCollision;
    public MeteoriteOperator MeteoriteRoot;

    private Vector3 stormPositionSpawner;
    private Vector3 directionPush;
    private Vector3 spawnPosition;
    Rigidbody rb;
    /// <summary>
    /// The velocity is directionToPlayer times this value, and since that direction is normalized,
    /// this is the speed in units per second.
    /// </summary>
    public float FushForce;
    private bool waitToDisableEffects_B;


    void OnEnable()
    {
        wait = false;
        rb = meteoriteCollision.GetComponent<Rigidbody>();
        WaitToRestart();
    }

    // Update is called once per frame
    void Update()
    {
        if (startFlies)
        {
            MeteorDestroyed();
        }

        if (wait)
        {

            WaitToRestart();

        }

        if (waitToDisableEffects_B)
        {
            WaitToDisableEffects();
        }
    }

    void WaitToRestart()
    {
        // A stop during the wait skips the launch and starts the effect shutdown instead.
        if (MeteoriteRoot.stopStartStorm == false)
        {
            if (wait)
            {
                if (Time.time - timeStart > delay)
                {
                    Restart();
                    wait = false;
                }

            }
            else
            {
                delay = Random.Range(5, 30f);
                timeStart = Time.time;
                wait = true;
            }
        }
        else if (wait)
        {
            wait = false;
            WaitToDisableEffects();
        }
    }


    void Restart()
    {
        // Reactivating the meteorite later reruns its OnEnable, which resets its particles and
        // registers it as a rocket target again.
        meteoriteCollision.gameObject.SetActive(false);
        meteoriteCollision.transform.SetParent(transform);
        startFlies = false;
        rb.velocity = Vector3.zero;

        Vector3 meteorPosition = transform.parent.parent.GetComponent<MeteoriteOperator>().flyMainMeteoritePosition;

        // The midpoint between the main meteor's reference position and the parent, kept at the
        // reference height: with the reference at (0, 350, 700) and the parent at the origin, the
        // centre is (0, 350, 350).
        stormPositionSpawner = Vector3.Lerp(meteorPosition, transform.parent.position, 0.5f);
        stormPositionSpawner = new Vector3(stormPositionSpawner.x, meteorPosition.y, stormPositionSpawner.z);
        directionPush = transform.parent.parent.GetComponent<MeteoriteOperator>().directionToPlayer;

        float zMinus = stormPositionSpawner.z - zSpawnRandom;
        float zPlus = stormPositionSpawner.z + zSpawnRandom;
        float zSpawnd = Random.Range(zMinus, zPlus);
        float xMinus = stormPositionSpawner.x - zSpawnRandom;
        float xPlus = stormPositionSpawner.x + zSpawnRandom;
        // x and z are drawn separately, so the spawn lies in a square of side 2 × zSpawnRandom.
        float xSpawnd = Random.Range(xMinus, xPlus);

        spawnPosition = new Vector3(xSpawnd, stormPositionSpawner.y, zSpawnd);
        
        meteoriteCollision.transform.position = spawnPosition;
        // While the meteorite sits under the world holder, the operator's child count shows that
        // it is still out.
        meteoriteCollision.transform.SetParent(MeteoriteRoot.fliesWorldHolder.transform);
        meteoriteCollision.gameObject.SetActive(true);

        Fly();
    }

    void Fly()
    {
        rb.velocity = directionPush * FushForce;
    }

    /// <summary>
    /// Called by MeteoriteCollision when the flight ends, then from Update every frame while
    /// startFlies is set.
    /// </summary>
    public void MeteorDestroyed()
    {
        if (MeteoriteRoot.stopStartStorm == false)
        {
            
            if (startFlies == false)
            {
                disablerRandom = Random.Range(7f, 15f);
                timeStart = Time.time;
                startFlies = true;
            }
            else
            {
                if (Time.time - timeStart > disablerRandom)
                {
                    WaitToRestart();
                    startFlies = false;
                }
            }
        }
        else
        {
            startFlies = false;
            WaitToDisableEffects();
        }
        
    }


    /// <summary>
    /// Moving the particles and the meteorite back empties the operator's holders, so
    /// stormMeteoriteFinished shuts down only after the last spawner has finished.
    /// </summary>
    void WaitToDisableEffects()
    {
        if (waitToDisableEffects_B == false)
        {
            timeStart = Time.time;
            waitToDisableEffects_B = true;
        }
        else
        {
            if (Time.time - timeStart >= 7f)
            {
                meteoriteCollision.particleFly.transform.SetParent(meteoriteCollision.GetComponent<MeteoriteCollision>().particleHolder.transform);
                meteoriteCollision.ParticleImpact.transform.SetParent(meteoriteCollision.GetComponent<MeteoriteCollision>().particleHolder.transform);
                meteoriteCollision.transform.SetParent(transform);
                MeteoriteRoot.GetComponent<MeteoriteOperator>().stormMeteoriteFinished();
                wait = false;
                startFlies = false;
                waitToDisableEffects_B = false;
            }
        }
    }
}
