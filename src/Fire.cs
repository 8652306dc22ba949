/*
 * Burning spot that damages what it touches and, when progressive, spreads by spawning Subfire
 * pieces. OnEnable schedules a one-off lookup of the building piece it sits in and a repeating
 * spawn; spawned pieces are also registered with that piece when one was found. Damage comes from
 * two paths: a trigger-stay tick limited by tickCooldown, and particle collisions with no limit.
 * HideFire stops the particles and then polls until every spawned piece is gone before destroying
 * the fire's parent object.
 */
using System.Collections.Generic;
using Evlemex.OpenCoop.Networking;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Missions.Model;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.DOTSTuff.Components.MonoComponent;
using UltimateSurvival.EntityObject;
using UltimateSurvival.Performance;

public class Fire : MonoBehaviour, IObjectInterior
{
    public bool detectFamableObj = false;
    public bool isPorgressive = true;
    /// <summary>
    /// 150 - 140 evaluates to 10, the most Subfire pieces one fire spawns.
    /// </summary>
    private int MaxParticle = 150 - 140;
    public GameObject subFire;
    /// <summary>
    /// Buffer refilled by GetCollisionEvents on each particle collision instead of allocating a new
    /// list.
    /// </summary>
    List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
    public bool specificParentForProgress = false;
    public GameObject parent;
    int currentValuePartikle = 0;
    public List<Subfire> mySubFire = new List<Subfire>();
    public List<ParticleSystem> FireToDisable = new List<ParticleSystem>();
    GameObject GOEnabler;
    private PieceParameters mRoom;
    private InteriorsToChange interiorsToChange;
    [SerializeField] private float damageToPlayerPerTick = 5f;
    [SerializeField] private float tickCooldown = 5f;
    private bool canHurt = true;
    /// <summary>
    /// Stay time summed across every collider in the trigger and compared with tickCooldown.
    /// </summary>
    private float checkTime;

    private void OnEnable()
    {
        // The lookup waits a second and is skipped when the room is already known, as on a later
        // re-enable.
        if (mRoom == null)
            Invoke(nameof(GetRoom), 1f);
        if(collisionEvents != null)
            collisionEvents.Clear();
        // First spawn after 5 s, then every 15 s. With the cap of 10, the tenth piece appears at
        // 140 s and the call at 155 s cancels the repeat.
        if (isPorgressive)
            InvokeRepeating(nameof(SpawnOthers), 5f, 15f);
    }

    private void GetRoom()
    {
        var buildings = transform.root.GetComponentsInChildren<BuildingRoom>();
        for (int i = 0; i < buildings.Length; i++)
        {
            for (int j = 0; j < buildings[i].Pieces.Count; j++)
            {
                // IsChildOf is true for the piece itself or any ancestor, so this matches a piece
                // this fire sits under.
                if (transform.IsChildOf(buildings[i].Pieces[j].transform))
                {
                    mRoom = buildings[i].Pieces[j];
                    mRoom.AddInteriorObject(this);
                    break;
                }
            }
        }
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(SpawnOthers));
    }

    private void OnDestroy()
    {
        // Unity's bool conversion treats a destroyed InteriorsToChange as false, so the list is
        // only touched while its owner exists.
        if (interiorsToChange)
            interiorsToChange.InteriorsTaken.Remove(this);

        if (mRoom != null)
        {
            if (mRoom.ContainsInteriorObject(this))
                mRoom.RemoveInteriorObject(this);
        }
        CancelInvoke(nameof(SpawnOthers));
        CancelInvoke(nameof(EnableExplosionEffect));
    }

    private void SpawnOthers()
    {
        if (currentValuePartikle < MaxParticle)
        {
            currentValuePartikle++;
            var subFireObject = Instantiate(subFire);

            Subfire newSubfire = subFireObject.GetComponent<Subfire>();
                
            mySubFire.Add(newSubfire);
            
            // Without a specific parent, pieces go two levels up, so they aren't children of the
            // object that CheckChild destroys.
            if (specificParentForProgress)
                subFireObject.transform.parent = parent.transform;
            else
                subFireObject.transform.parent = transform.parent.parent;
            // Subfire.Init reads transform.parent, so it has to run after the parent is set above.
            newSubfire.Init();
            
            if (mRoom != null)
                mRoom.AddInteriorObject(newSubfire);
        }
        else
        {
            // Cap reached: stop the repeating call.
            CancelInvoke(nameof(SpawnOthers));
        }
    }

    public void HideFire()
    {
        CancelInvoke(nameof(SpawnOthers));
        // Walks from the end so removals don't shift entries still to visit; the list is empty
        // afterwards, so CheckChild runs.
        for (int i = FireToDisable.Count - 1; i >= 0; i--)
        {
            FireToDisable[i].Stop();
            FireToDisable.Remove(FireToDisable[i]);
        }
        
        if(FireToDisable.Count == 0)
            CheckChild();
    }

    private void CheckChild()
    {
        if (mySubFire.Count > 0)
        {
            for (int i = 0; i < mySubFire.Count; i++)
            {
                // Unity's == null is true for a destroyed Subfire, so this drops pieces that have
                // been cleaned up, unregistering them from the room first.
                if (mySubFire[i] == null)
                {
                    if(mRoom != null)
                    {
                        if (mRoom.ContainsInteriorObject(mySubFire[i]))
                            mRoom.RemoveInteriorObject(mySubFire[i]);
                    }

                    mySubFire.RemoveAt(i);
                }
            }
            // Polls once a second while any piece is still listed.
            Invoke(nameof(CheckChild), 1f);
        }
        else
        {
            // All pieces gone: destroying the parent object takes this fire with it and runs
            // OnDestroy.
            Destroy(transform.parent.gameObject);
        }
    }

    void DisablePhysics()
    {
        Destroy(GetComponentInParent<Rigidbody>());
    }

    void EnableExplosionEffect()
    {
        // Reactivates the explosion-effect object hidden in OnParticleCollision once two seconds
        // have passed.
        GOEnabler.SetActive(true);
        GOEnabler = null;
    }

    private void OnTriggerStay(Collider other)
    {
        checkTime += Time.deltaTime;
        // canHurt is tested after the cooldown and doesn't reset checkTime, so blocked ticks retry
        // on every stay call.
        if (checkTime < tickCooldown)
            return;
        
        if (canHurt == false)
        {
            return;
        }
        
        // Only the first matching branch acts per tick: a flammable object heats up, a player
        // loses damageToPlayerPerTick, otherwise a methane source in the parents explodes.
        if (other.GetComponent<FlammableObject>())
        {
            other.GetComponent<FlammableObject>().Heating(other.transform.position);
            detectFamableObj = true;
        }
        else if (other.GetComponent<PlayerEventHandler>())
        {
            other.GetComponent<PlayerEventHandler>().ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damageToPlayerPerTick), EntityEventHandler.DamageType.Fire);
        }
        else if (other.transform.GetComponentInParent<ExplosionMethane>())
        {
            other.transform.GetComponentInParent<ExplosionMethane>().Explode();
        }
        
        checkTime = 0f;
    }

    private void OnParticleCollision(GameObject other)
    {
        
        // Runs for every particle collision message, with no cooldown.
        if (canHurt == false)
        {
            return;
        }
        if (other.GetComponent<FlammableObject>())
        {
            other.GetComponent<FlammableObject>().Heating(other.transform.position);
            detectFamableObj = true;
        }
        else if (other.transform.root.GetComponent<PlayerEventHandler>())
        {
            other.transform.root.GetComponent<PlayerEventHandler>().ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-5), EntityEventHandler.DamageType.Natural);
        }
        else if (other.transform.GetComponentInParent<ExplosionMethane>())
        {
            other.transform.GetComponentInParent<ExplosionMethane>().Explode();
        }
        else if(other.layer == LayerMask.NameToLayer("ExplosionEffect"))
        {
            GOEnabler = other;
            other.SetActive(false);
            CancelInvoke(nameof(EnableExplosionEffect));
            Invoke(nameof(EnableExplosionEffect), 2f);
        }

        // The loop below runs whichever branch matched above and checks each contact's own
        // collider, so one call can apply damage more than once.
        int numCollision =
            base.GetComponent<ParticleSystem>().GetCollisionEvents(other, collisionEvents);
        
        for (int i = 0; i < numCollision; i++)
        {
            if (collisionEvents[i].colliderComponent.transform.root.GetComponent<PlayerEventHandler>())
            {
                collisionEvents[i].colliderComponent.transform.root.GetComponent<PlayerEventHandler>().ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-5), EntityEventHandler.DamageType.Natural);
            }
            else if (collisionEvents[i].colliderComponent.GetComponent<FlammableObject>())
            {
                collisionEvents[i].colliderComponent.GetComponent<FlammableObject>()
                    .Heating(collisionEvents[i].intersection);
            }
            else if (collisionEvents[i].colliderComponent.GetComponentInParent<ExplosionMethane>())
            {
                collisionEvents[i].colliderComponent.GetComponentInParent<ExplosionMethane>().Explode();
            } 
        }
    }

    public void ChangeObjectState(bool activeState)
    {
        // Toggles the object above this component; pieces parented two levels up are not affected.
        transform.parent.gameObject.SetActive(activeState);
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
