/*
 * Spawned piece that faces the player's yaw with a fixed pitch and roll, and frees its Rigidbody
 * constraints after two seconds. It attaches itself to a feeder, or to the parent of another
 * attached pumpkin it hits, and turns kinematic six seconds after attaching.
 */
using UltimateSurvival;
using UnityEngine;

public class PumpkinTest : MonoBehaviour
{
    public Vector3 startRotation = new Vector3(-90,0,0);
    void Start()
    {
        transform.rotation = Quaternion.Euler(new Vector3(startRotation.x, GameController.LocalPlayer.transform.eulerAngles.y, startRotation.z));
        
        Invoke("unlockRigid", 2);
    }

    public void unlockRigid() {
       
        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        
        // Hitting a ChristmassTreeColider removes the Rigidbody entirely.
        if (collision.collider.GetComponent<ChristmassTreeColider>())
        {
                Destroy(this.GetComponent<Rigidbody>());
            
        }
        else if (collision.collider.GetComponent<PumpkinTest>() && collision.collider.transform.parent != null)
        {
            // Only an unparented piece attaches, taking the parent of the pumpkin it hit.
            if (this.transform.parent == null)
            {
                transform.parent = collision.collider.transform.parent;
                Invoke("disableRigid", 6f);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Feeder"))
        {
            if (this.transform.parent == null)
            {
                transform.parent = other.transform;
                Invoke("disableRigid", 6f);
            }
        }
    }


    void disableRigid() {
        GetComponent<Rigidbody>().isKinematic = true;
    }
}
