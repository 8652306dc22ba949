/*
 * Cycles one child object through drift-and-respawn rounds around this transform. Each round
 * places it at a random point within 40 units on x and z, reparents it to the grandparent
 * SandStormAuraPart's world holder and gives it a velocity along world +X; after 10 s of flight a
 * 5–15 s shrink runs, then it respawns, unless the SandStormAuraPart reports the storm stopping,
 * when it is hidden and returned under this transform.
 */
using UnityEngine;

public class DustFlies : MonoBehaviour
{
    private float range = 40;

    private float timeStart = 0;
    private float delay;

    private Vector3 spawnPosition;
    private Vector3 directionPush;
    private Rigidbody rb;
    private bool startFlies = false;
    private bool wait = false;
    private GameObject flies;
    private GameObject worldHolder;
    private void OnEnable()
    {
        wait = false;
        flies = transform.GetChild(0).gameObject;
        rb = flies.GetComponent<Rigidbody>();
        // Reparenting to this holder lets the object drift in world space without following this
        // transform.
        worldHolder = transform.parent.parent.GetComponent<SandStormAuraPart>().fliesWorldHolder;
        WaitToRestart();
    }
    void Restart()
    {
        flies.SetActive(false);
        flies.transform.SetParent(transform);
        flies.transform.localScale = Vector3.one;
        startFlies = false;
        rb.velocity = Vector3.zero;

        Vector3 Pos = transform.position;

        // Bounds of a square Pos ± range on x and z; the first of each pair is the lower bound.
        float maxDistanceXPlus = Pos.x - range;
        float maxDistanceXMinus = Pos.x + range;

        float maxDistanceZPlus = Pos.z - range;
        float maxDistanceZMinus = Pos.z + range;

        float randomX = Random.Range(maxDistanceXPlus, maxDistanceXMinus);
        float randomZ = Random.Range(maxDistanceZPlus, maxDistanceZMinus);

        float randomPush = Random.Range(20f, 40f);

        // Rigidbody velocity is in world space, so every round drifts along +X at 20–40 units per
        // second.
        directionPush = new Vector3(randomPush, 0, 0);

        spawnPosition = new Vector3(randomX, Pos.y, randomZ);

        flies.transform.position = spawnPosition;

        flies.transform.SetParent(worldHolder.transform);
        flies.SetActive(true);
        fly();
    }


    void fly()
    {
        if (startFlies)
        {
            // Flight and shrink share timeStart: after 10 s WaitToRestart re-bases it and starts
            // the shrink while the object keeps drifting.
            if ((Time.time - timeStart) > 10)
            {
                WaitToRestart();
            }
        }
        else
        {
            rb.velocity = directionPush;
            timeStart = Time.time;
            startFlies = true;
        }
    }

    void WaitToRestart()
    {
        if (wait)
        {
            float time = Time.time - timeStart;
            // Scale falls linearly from 1 to 0 over delay; with delay 10 and 4 s elapsed it is
            // 0.6.
            float PollyScale = ((delay - time) / delay);

            flies.transform.localScale = new Vector3(PollyScale, PollyScale, PollyScale);
            if (time > delay)
            {
                if (!transform.parent.parent.GetComponent<SandStormAuraPart>().dustStormStopping)
                {
                    flies.transform.localScale = Vector3.zero;
                    wait = false;
                    Restart();
                }
                else
                {
                    flies.SetActive(false);
                    flies.transform.SetParent(transform);
                    wait = false;
                }

            }
        }
        else
        {
            delay = Random.Range(5f, 15f);
            timeStart = Time.time;
            wait = true;
        }
    }

    private void Update()
    {
        if (startFlies)
        {
            fly();
        }

        if (wait)
        {
            WaitToRestart();
        }
    }
    private void OnDisable()
    {
        startFlies = false;
    }
    private void OnApplicationQuit()
    {
        startFlies = false;
    }
}
