/*
 * Spreading piece of a fire. Launched by Init, it falls until it touches something, then heats,
 * burns or detonates whatever stays in its trigger every 5 s. It removes itself on terrain
 * contact, when HideFire empties its particle list, or when no camera renders it, and unregisters
 * from InteriorsToChange in OnDestroy. The owning Fire then sees it as null.
 */
using System;
using System.Collections.Generic;
using Evlemex.OpenCoop.Networking;
using UnityEngine;
using UnityEngine.Serialization;
using Evlemex.OccupyMars.DOTSTuff.Components.MonoComponent;
using UltimateSurvival;

using UltimateSurvival.EntityObject;
using UltimateSurvival.Performance;
using Random = UnityEngine.Random;
using UltimateSurvivalMod;

public class Subfire : MonoBehaviour, IObjectInterior
{
    public bool DisableRigid = true;
    public bool detectFamableObj = false;
    private Rigidbody rb;
    private InteriorsToChange interiorsToChange;
    public List<ParticleSystem> FireToDisable = new List<ParticleSystem>();
    private float checkTime;

    public void Init()
    {
        // Needs a parent; the parent's own local position becomes this piece's offset inside the
        // parent.
        transform.localPosition = transform.parent.transform.localPosition;
        rb = GetComponent<Rigidbody>();
        // VelocityChange mode ignores mass and sets the launch speed at once. The integer Range(-1, 1) gives
        // only -1 or 0 per axis.
        rb.AddForce(new Vector3(Random.Range(-1, 1), 1.2f, Random.Range(-1, 1)), ForceMode.VelocityChange);
        // The box collider stays off for the first 0.05 s of flight.
        Invoke(nameof(EnableCollider), 0.05f);
    }

    private void EnableCollider()
    {
        GetComponent<BoxCollider>().enabled = true;
    }

    void DisablePhysics()
    {
        Destroy(rb);
    }
    
    public void HideFire()
    {
        
        for (int i = FireToDisable.Count - 1; i >= 0; i--)
        {
            FireToDisable[i].Stop();
            FireToDisable.Remove(FireToDisable[i]);
        }

        if (FireToDisable.Count == 0)
        {
            Clean();
        }
    }

    private void Clean()
    {
        CancelInvoke(nameof(EnableCollider));
        // DestroyImmediate removes the object within this call rather than at frame end.
        DestroyImmediate(gameObject);
    }
    
    private void OnTriggerStay(Collider other)
    {
        checkTime += Time.deltaTime;
        // Stay time is summed across all colliders in the trigger and reset after each tick.
        if (checkTime < 5f)
            return;
        if (other.gameObject.CompareTag("Terrain"))
        {
            // Destroy is deferred to frame end, so the checks below still run for this tick.
            Destroy(gameObject);
        }
        
        if (other.GetComponent<FlammableObject>())
        {
            other.GetComponent<FlammableObject>().Heating(other.transform.position);
            detectFamableObj = true;
        }
        else if (other.GetComponent<PlayerEventHandler>())
        {
            other.GetComponent<PlayerEventHandler>().ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-5), EntityEventHandler.DamageType.Fire);
        }
        else if (other.transform.GetComponentInParent<ExplosionMethane>())
        {
            other.transform.GetComponentInParent<ExplosionMethane>().Explode();
        }
        
        checkTime = 0f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Any contact turns the collider on at once, ahead of the 0.05 s timer.
        EnableCollider();
        if (DisableRigid)
        {
            rb.useGravity = false;
        }

        if (collision.gameObject.CompareTag("Terrain"))
        {
            Destroy(gameObject);
        }
    }

    void OnBecameInvisible()
    {
        // Unity calls this when no camera renders this object's renderer any more; Clean also
        // cancels the pending collider enable.
        Clean();
    }

    public void ChangeObjectState(bool activeState)
    {
        gameObject.SetActive(activeState);
    }

    private void OnDestroy()
    {
        // Unity's object bool skips the removal once the InteriorsToChange owner is destroyed.
        if (interiorsToChange)
            interiorsToChange.InteriorsTaken.Remove(this);
    }

    public void AssignInteriorsToChange(InteriorsToChange interiorsToChange)
    {
        this.interiorsToChange = interiorsToChange;
    }
    public void ManageOnTabletShow(Monitor2 monitor2)
    {
    }

    public void ManageOnTabletHide()
    {
    }
}
