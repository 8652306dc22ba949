/*
 * Samples the vehicle's height above ground while it is airborne and, after it lands, damages it
 * in proportion to the highest sample if that reached heightWithoutDamage. checking starts or
 * restarts the single sampling coroutine, and resolveFallDamage turns the peak into a health
 * change on the vehicle's UnitVitals.
 */
using PELLANOR.VehiclePhysics2;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvivalMod;
using UnityEngine;

public class RoverFallDamage : MonoBehaviour
{
    public VehicleController vc;
    [SerializeField] float heightWithoutDamage;
    [SerializeField] LayerMask raycastedLayers;
    [SerializeField] Transform raycastOrigin;


    Coroutine checkCor;

    /// <summary>
    /// Any running loop is stopped first, so at most one sampling loop exists; passing false only
    /// stops it.
    /// </summary>
    public void checking(bool startNewCoroutine = true)
    {
        if (checkCor != null)
        {
            StopCoroutine(checkCor);
        }
        if (startNewCoroutine)
        {
            checkCor = StartCoroutine(checkEnumerator());
        }
    }

    public IEnumerator checkEnumerator()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        float maxHeight = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.25f);
            if (vc.IsGrounded())
            {
                if (maxHeight >= heightWithoutDamage)
                {
                    resolveFallDamage(maxHeight);
                    maxHeight = 0;
                }    
            }
            else
            {
                // A miss, beyond 200 units or outside raycastedLayers, leaves maxHeight unchanged.
                if (Physics.Raycast(raycastOrigin.position, -Vector3.up, out RaycastHit hit, 200f, raycastedLayers))
                {
                    if(maxHeight < hit.distance)
                        maxHeight = hit.distance;
                }
            }
        }

    }

    public void resolveFallDamage(float maxHeight)
    {
        // Five health per unit of height: a peak of 4 removes 20.
        float damage = maxHeight * 5f;
        vc.GetComponent<UnitVitals>().Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damage), UltimateSurvival.EntityEventHandler.DamageType.Natural, true);
    }
}
