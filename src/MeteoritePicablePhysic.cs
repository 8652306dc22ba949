/*
 * Gives the object a random vertical kick at start and makes it kinematic once it has stopped
 * moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeteoritePicablePhysic : MonoBehaviour
{
    private Rigidbody _rb;

    void Start()
    {
        Impact();
    }

    void Impact()
    {
        // The integer Range gives -1500 to 1499; negative values push the object down.
        float range = Random.Range(-1500, 1500);
        _rb = GetComponent<Rigidbody>();
        _rb.AddForce(Vector3.up * range, ForceMode.Impulse);
        StartCoroutine(CheckPhysic());
    }

    IEnumerator CheckPhysic()
    {
        yield return null;
        // Checked every 5 s after the first frame; the body becomes kinematic only at exactly zero
        // speed.
        while (_rb.velocity.magnitude != 0)
        {
            yield return new WaitForSeconds(5f);
        }

        _rb.isKinematic = true;
    }
}
