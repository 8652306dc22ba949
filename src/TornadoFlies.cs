/*
 * Moves a rigidbody debris piece around its grandparent. On enable it drops to the ground under
 * its parent and picks a random orbit radius. Update then computes a push that is tangential,
 * blended toward the centre when outside that radius. It applies the push as horizontal velocity
 * after a wait that grows with distance, then repeats.
 */
using UnityEngine;

public class TornadoFlies : MonoBehaviour
{
    private const int groundLayer = 4194304;

    public Vector3 spawnPos;
    public Vector3 angler;
    public Vector3 pushDirection;
    public Vector3 pushForce;

    public bool fly, refreshing;
    public float timeStart, timeNow, directionLerp;
    public float waitTime;
    public float pushForceMultipler;
    private Rigidbody rb;

    public float mainDistance;

    public float debDistance;
    public Vector3 debForce;

    private void Start()
    {
        rb = transform.GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        Vector3 parent;
        parent = transform.parent.position;
        Vector3 meshStart;
        meshStart = parent;
        Debug.Log(meshStart);
        float fliesDistance = Vector3.Distance(transform.position, transform.parent.position);
        // The target orbit radius is drawn from 0 to the current distance from the parent plus
        // 150, measured before the piece is moved.
        mainDistance = Random.Range(0, fliesDistance + 150);
        RaycastHit groundHit;

        // Ray from the parent's position down 300 units on the ground mask; on a miss the piece is
        // placed at height 300.
        if (Physics.Raycast(meshStart, Vector3.down, out groundHit, 300, groundLayer))
        {
            Debug.Log("MM hit");
            float targetH = groundHit.point.y;
            spawnPos = new Vector3(parent.x, targetH, parent.z);
        }
        else
        {
            Debug.Log("MM noHit");
            spawnPos = new Vector3(parent.x, 300, parent.z);
        }

        transform.position = spawnPos;
        fly = true;
       
    }

    private void Update()
    {
        if (fly)
        {
            Debug.Log("fly");
            if (refreshing)
            {
                Debug.Log("refreshing");
                timeNow = Time.time;

                if ((timeNow - timeStart) > waitTime)
                {
                    Debug.Log("counter True");
                    // Only x and z come from pushForce; the vertical velocity is kept, so gravity
                    // still acts.
                    rb.velocity = new Vector3(pushForce.x, rb.velocity.y, pushForce.z);
                    refreshing = false;
                }
            }
            else
            {
                FliesFly();
            }
        }

        debDistance = Vector3.Distance(new Vector3(transform.parent.parent.position.x, transform.position.y, transform.parent.parent.position.z), transform.position);

    }

    private void FliesFly()
    {
        Debug.Log("FliesFly");
        timeStart = Time.time;
        
        angler = transform.parent.parent.position - transform.position;
        angler = angler.normalized;

        Vector3 parent = transform.parent.parent.position;
        float mainDistance2 = Vector3.Distance(new Vector3(parent.x, transform.position.y, parent.z), transform.position);
        // Horizontal perpendicular to the centre direction, giving the circling motion.
        Vector3 rotateAngle = new Vector3(angler.z * -1, angler.y, angler.x * 1);
        // Zero inside the target radius, so the push is purely tangential; at radius 100 and
        // distance 200, 100 × 0.0075 = 0.75 of the way toward the centre.
        directionLerp = Mathf.Clamp(((mainDistance - mainDistance2) * 0.0075f) * -1, 0, 1);
        pushDirection = Vector3.Lerp(rotateAngle, angler * 1f, directionLerp);
        // Stronger near the centre: distance 20 gives 150 (capped), 100 gives 100, and 250 gives
        // 10 (floored).
        pushForceMultipler = Mathf.Clamp(200-mainDistance2, 10, 150);
        pushForce = pushDirection * pushForceMultipler;


        // Distance 200 waits 0.5 s; under 40 it waits 0.1 s, and from 400 on it waits 1 s.
        waitTime = Mathf.Clamp(mainDistance2 / 400, 0.1f, 1f);
        refreshing = true;
    }
}
