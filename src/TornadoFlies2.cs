/*
 * Moves a debris rigidbody around the tornado and makes it deal damage. On enable it is swung to a
 * random angle and set 100 units up. Each second it gets one vertical force that keeps it in a
 * band around its parent's height, and it tumbles every frame. Hits on layers 30 and 26 or the
 * player layer deal natural damage that falls with the piece's start distance, then re-seat it.
 * Hits on layers 30 and 26 also show a pooled particle effect from partRoot for five seconds.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Utils.Keys;

public class TornadoFlies2 : MonoBehaviour
{
    public Vector3 verticalForce = new Vector3(0, -1, 0);
    private float collisionForce;
    private float timeStart;
    private float distance;
    public float correctionForce = 50000;
    private Rigidbody rb;
    private bool refresh;
    private bool partWaitToDisable;
    private float partStart;
    private Vector3 directionPull;
    private Vector3 upVector;
    private Vector3 partPos;
    private GameObject partRoot;
    private GameObject partObj;
    bool partSpawner;


    void Start()
    {
        // The pool is child 4 of the great-grandparent, so that object needs at least five
        // children.
        partRoot = transform.parent.parent.parent.GetChild(4).gameObject;
        rb = transform.GetComponent<Rigidbody>();
        Vector3 fliesPar = new Vector3(transform.parent.position.x, transform.position.y, transform.parent.position.z);
        // Horizontal offset from the parent, measured once at start; every damage value uses it.
        distance = Vector3.Distance(transform.position, fliesPar);

    }

    void OnEnable() { StartPos(); }


    void Update()
    {
        if (refresh)
        {
            // One cycle: a frame samples CheckPosition and starts the timer, then after 1 s the
            // force is applied once.
            if ((Time.time - timeStart) >= 1f)
            {
                rb.AddForce(directionPull);
                refresh = false;
            }
        }
        else
        {
            CheckPosition();
            timeStart = Time.time;
            refresh = true;
        }

        // 10 degrees on each axis per frame.
        RotateSpeed();

        // Set by a collision; the effect is placed on the next Update at the position captured
        // then.
        if (partSpawner)
        {
            ParticleSpawn(true);
        }

        if (partWaitToDisable)
        {
            if ((Time.time - partStart) >= 5)
            {
                partObj.SetActive(false);
                partWaitToDisable = false;
            }
        }
    }

    private void RotateSpeed()
    {
        transform.Rotate(new Vector3(10, 10, 10));
    }

    private void StartPos()
    {
        GameObject flyGameObject = transform.parent.gameObject;
        // Reparenting keeps the world position, so turning the rotator (child 3 of the
        // great-grandparent) to a random yaw swings the piece around its pivot before it returns
        // to its own parent.
        GameObject parentFliesRotate = transform.parent.parent.parent.GetChild(3).gameObject;
        transform.SetParent(parentFliesRotate.transform);
        float fliesAngle = Random.Range(0f, 360f);
        parentFliesRotate.transform.localEulerAngles = new Vector3(0, fliesAngle, 0);
        transform.SetParent(flyGameObject.transform);
        // Height is set in the parent's local space, and the collider is switched back on.
        transform.localPosition = new Vector3(transform.localPosition.x, 100, transform.localPosition.z);
        transform.GetComponent<SphereCollider>().enabled = true;

        CheckPosition();
    }


    private void CheckPosition()
    {
        float height = transform.position.y;
        if (height < (transform.parent.position.y - 15))
        {
            // More than 15 below the parent gives (0, 50000, 0) with the defaults; more than 5
            // above gives (0, -1, 0); inside the band the last pull is reused.
            directionPull = (verticalForce * -1) * correctionForce;
        }
        else if(height > (transform.parent.position.y + 5))
        {
            directionPull = verticalForce;
        }
    }

    private void ParticleSpawn(bool pending)
    {
        if (pending)
        {
            // An effect still waiting from an earlier hit is switched off before a new one is
            // taken.
            if (partWaitToDisable)
            {
                partObj.SetActive(false);
                partWaitToDisable = false;
            }
            // Takes the first inactive child; setting i to the last index ends the loop after that
            // one. If none is free, nothing is shown.
            for (int i = 0; i < partRoot.transform.childCount; i++)
            {
                if (!partRoot.transform.GetChild(i).gameObject.activeInHierarchy)
                {
                    partObj = partRoot.transform.GetChild(i).gameObject;
                    partStart = Time.time;
                    partWaitToDisable = true;
                    partSpawner = false;
                    partObj.transform.position = partPos;
                    partObj.SetActive(true);
                    i = partRoot.transform.childCount - 1;
                }
            }
            partSpawner = false;
        }
        else
        {
            partPos = transform.position;
            partSpawner = true;
        }

    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.layer == 30) //животные
        {
            ParticleSpawn(false);
            // Distance 100 deals 150, and from 220 on it deals the floor of 30; the negative value
            // lowers health.
            float damage = Mathf.Clamp(250 - distance, 30, 300);
            UnitVitals component = collision.transform.GetComponentInParent<UnitVitals>();
            if (component != null)
            {
                component.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(damage * -1.0f), EntityEventHandler.DamageType.Natural, true);
            }
            StartPos();
        }
        else if (collision.collider.gameObject.layer == Values.LayerValue.PLAYER_LAYER) //игрок
        {
            transform.GetComponent<SphereCollider>().enabled = false;
            // Player damage is capped at 80: distance 100 gives 80 and 200 gives 50. No particle
            // effect is spawned here.
            float damage = Mathf.Clamp(250 - distance, 1, 80);
            PlayerEventHandler component = collision.transform.GetComponent<PlayerEventHandler>();

            if (component != null)
            {
                component.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(damage * -1.0f), EntityEventHandler.DamageType.Natural, true);
            }
            StartPos();
        }
        else if (collision.collider.gameObject.layer == 26) //деревья
        {
            ParticleSpawn(false);
            float damage = Mathf.Clamp(250 - distance, 30, 300);
            UnitVitals component = collision.transform.GetComponentInParent<UnitVitals>();
            if (component != null)
            {
                component.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(damage * -1.0f), EntityEventHandler.DamageType.Natural, true);
            }
            StartPos();
        }

    }
}
