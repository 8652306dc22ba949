/*
 * Gives this object's Rigidbody a single impulse of 0.001 along world Z, 1.3 seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


  
public class ExplosionCutsceneImpcatEffect : MonoBehaviour
{

    private float impactForceTest = 0.001f;
    [SerializeField]
    private new Rigidbody rigidbody;
    [SerializeField]
    private bool isImpactHit = false;
    
    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
    }
    
    private void Start()
    {
        StartCoroutine(WaitForActiveForce(1.3f));
    }

    private void FixedUpdate()
    {
        // The delay only sets a flag; the impulse is applied here in the physics step and the flag
        // is cleared, so each SetIsImpactHit(true) yields one push.
        if (isImpactHit == true)
        {
            rigidbody.AddForce(0, 0, impactForceTest, ForceMode.Impulse);
            SetIsImpactHit(false);
        }
    }
    IEnumerator WaitForActiveForce(float time)
    {
        yield return new WaitForSeconds(time);
        SetIsImpactHit(true);
    }
    public void SetIsImpactHit(bool value)
    {
        isImpactHit = value;
    }
}
