/*
 * Turns hard hits on this rigidbody into damage and a pooled dust effect. OnCollisionEnter scales
 * the collision impulse, and above a threshold it damages a unit or the player found on the struck
 * collider and calls ParticleSpawn. ParticleSpawn works in two calls: the first records the
 * current position and raises a flag, and the next Update places an idle child of partRoot there.
 * Update hides that child 5 seconds later, unless a newer placement has already replaced it.
 */
using Evlemex.UI.View;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class DustFliesCollision : MonoBehaviour
{
    /// <summary>
    /// Pool of effect objects; only inactive children are picked, so nothing appears when every
    /// child is already active.
    /// </summary>
    public GameObject partRoot;
    private GameObject partObj;
    /// <summary>
    /// Position captured on the first ParticleSpawn call and used when the effect is placed a frame
    /// later.
    /// </summary>
    private Vector3 partPos;
    private float partStart;
    private Rigidbody rb;
    /// <summary>
    /// True between recording a position and placing the effect; Update keeps calling ParticleSpawn
    /// while it is set.
    /// </summary>
    private bool partSpawner;
    private bool partWaitToDisable;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Speculative continuous detection lowers the chance that a fast body passes through thin
        // colliders between physics steps.
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
    }

    // Update is called once per frame
    void Update()
    {
        if (partSpawner)
        {
            ParticleSpawn();
           
        }
        if (partWaitToDisable)
        {
            // A dust child stays active for 5 seconds after it was placed, or until the next one is placed.
            if (Time.time - partStart >= 5)
            {
                partObj.SetActive(false);
                partWaitToDisable = false;
            }
        }
    }
    
    private void OnCollisionEnter(Collision collision)
    {

        // The score is (impulse magnitude + 1) / 15 and must exceed 1, so impulses of 14 or less
        // do nothing; an impulse of 29 gives 30 / 15 = 2 damage. The three layer branches share
        // this formula and differ only in the damage cap and where the health component is looked
        // up.
        if (collision.collider.gameObject.layer == 30)
        {
            //DUST!
            Vector3 sumCollision = collision.impulse;
            float collisionValue = sumCollision.magnitude + 1f;
            collisionValue = collisionValue / 15f;

            if (collisionValue > 1f)
            {
                ParticleSpawn();
                // Capped at 500 here, 80 for the player and 200 for layer 26; the health change is
                // passed as the negative of this value.
                float damage = Mathf.Clamp(collisionValue, 1f, 500f);
                var unitVitals = collision.transform.GetComponentInParent<UnitVitals>();
                if (unitVitals != null)
                {

                    unitVitals.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damage), EntityEventHandler.DamageType.Natural, true );


                    

                }
            }
        }
        else
        {
            if (collision.collider.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
            {
                //DUST!
                Vector3 sumCollision = collision.impulse;
                float collisionValue = sumCollision.magnitude + 1f;
                collisionValue = collisionValue / 15f;

                if (collisionValue > 1f)
                {
                    ParticleSpawn();
                    float damage = Mathf.Clamp(collisionValue, 1f, 80f);
                    // Unlike the unit branches, the handler is looked up on the hit transform
                    // itself, not on its parents.
                    var ph = collision.transform.GetComponent<PlayerEventHandler>();
                    if (ph != null)
                    {
                        ph.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damage), EntityEventHandler.DamageType.Natural, true );
                       
                    }
                }
            }
            else
            {
                if (collision.collider.gameObject.layer == 26)
                {
                    //DUST!
            
                    Vector3 sumCollision = collision.impulse;
					float collisionValue = sumCollision.magnitude + 1f;
					collisionValue = collisionValue / 15f;

					if (collisionValue > 1f)
					{
						ParticleSpawn();
						float damage = Mathf.Clamp(collisionValue, 1f, 200f);
						var unitVitals = collision.transform.GetComponentInParent<UnitVitals>();

						

						if (unitVitals != null)
						{
							unitVitals.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-damage), EntityEventHandler.DamageType.Natural, true );
						}
					}



                }
            }
        }



        


    }
    void ParticleSpawn()
    {
        // A call with the flag clear records the position, and the next call, normally from
        // Update, places the effect. A hit that arrives while the flag is still set places the
        // effect at once, at the earlier recorded position.
        if (partSpawner == true)
        {
            for (int i = 0; i < partRoot.transform.childCount; i++)
            {
                if (partRoot.transform.GetChild(i).gameObject.activeInHierarchy == false)
                {
                    // Only one effect is live per component: the previous one is switched off
                    // before the new one takes over the timer.
                    if (partWaitToDisable && partObj != null)
                        partObj.SetActive(false);
                    partObj = partRoot.transform.GetChild(i).gameObject;
                    partStart = Time.time;
                    partWaitToDisable = true;
                    partSpawner = false;

                    partObj.transform.position = partPos;
                    partObj.SetActive(true);
                    // Jumps the index to the last child so the loop ends after the first idle
                    // child is used.
                    i = partRoot.transform.childCount - 1;
                }
            }
            // Cleared even when no idle child was found, in which case nothing is shown for this
            // hit.
            partSpawner = false;
            return;
        }
        else
        {
            partPos = transform.position;
            partSpawner = true;
        }
    }

    
}
