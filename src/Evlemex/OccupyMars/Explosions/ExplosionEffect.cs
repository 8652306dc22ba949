/*
 * Runs a one-shot radial blast. On start it scales its particle effect by radius/10, then collects
 * colliders within radius on the chosen layers. After a delay proportional to each collider's
 * distance, it passes the hit to the vitals above that collider, and then either to an
 * IExplosionEffect handler or to a rigidbody push. Two coroutines run alongside: one grows a
 * resizing object while fading its material, and the other places a ground sign below the blast.
 * The object destroys itself after at least three seconds, and explode() replays the particle
 * before running the same sequence for effects that do not fire on start.
 */
using Mirror;
using Evlemex.Iventory;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OpenCoop.Mirror;
using Evlemex.OpenCoop.Mirror.Player;
using Evlemex.UI.View;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;
namespace Evlemex.OccupyMars.Explosions
{
    public class ExplosionEffect : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particle;
        [SerializeField] private LayerMask layer;
        public bool explodeOnStart = true;
        public bool CanDestroyObjects => canDestroyObjects;
        public bool CanKill => canKill;
        public IRockDamager ExplosionInstantatior { get; set; }

        public float radius;
        public ExplosionType explosionType;
        public GameObject resizingObj;
        public ExplosionSign expSign;
        /// <summary>
        /// Read only when byAngle is false; with byAngle the implosion ranges decide instead.
        /// </summary>
        public bool implode;
        public bool byAngle;
        public bool makeSmog = true;
        public bool detachParticles;
        public GameObject particleToDetach;

        public List<MinMax> explosionMinMax = new List<MinMax>();
        public List<MinMax> implosionMinMax = new List<MinMax>();
        /// <summary>
        /// Angle range in degrees, inclusive at both ends, compared against a signed angle between
        /// -180 and 180.
        /// </summary>
        [System.Serializable] public class MinMax
        {
            public float min;
            public float max;
        }
        public float forceModifier = 1f;
        /// <summary>
        /// Per-step growth of the resizing object: added to x and y, and three times over to z.
        /// </summary>
        public float donutParam = 1f;
        [SerializeField] private bool canDestroyObjects = true;
        [SerializeField] private bool canKill = true;
        public enum ExplosionType
        {
            Normal
        }

        void Start()
        {
            // A radius of 10 keeps the authored scale, while radius 20 doubles the particle and
            // each of its direct children.
            float paramSize = radius/ 10;
            if (particle != null)
            {
                particle.transform.localScale = particle.transform.localScale * paramSize;
                for (int i = 0; i < particle.transform.childCount; i++)
                    particle.transform.GetChild(i).localScale = particle.transform.GetChild(i).localScale * paramSize;
            }
            if(explodeOnStart) explodeOnStartMethod();
        }
        protected void explodeOnStartMethod()
        {
            // particleToDetach must be assigned whenever detachParticles is set, or this line
            // throws.
            if (detachParticles)
                particleToDetach.transform.SetNullParent();
            //Explode the resizing object
            if (resizingObj) StartCoroutine(rezingEnumerator());
            if (expSign) StartCoroutine(rezingSignEnumerator());
            // The non-alloc query fills a shared buffer, so colliders beyond the buffer length are
            // dropped. Each Collider is handed to its coroutine directly, because the buffer may
            // be refilled by other code before the delayed hits run.
            int MAX_COLL_PER_EXP = Physics.OverlapSphereNonAlloc(transform.position, radius, GameControllerSecond.MemoryBuffer.OverlapCast, layer);
            for (int i = 0; i < MAX_COLL_PER_EXP; i++)
            {
                // The delay is distance/20: a collider whose nearest point is 10 units away is hit
                // after 0.5 s, while one enclosing the centre has distance 0 and is hit on the
                // next frame.
                float hitDistance = Vector3.Distance(transform.position, GameControllerSecond.MemoryBuffer.OverlapCast[i].ClosestPoint(transform.position));
                StartCoroutine(aterTimeDo(GameControllerSecond.MemoryBuffer.OverlapCast[i], hitDistance / 20));
            }
            // Lifetime is radius/9 but never under 3 s (radius 45 gives 5 s). It always exceeds
            // the largest hit delay of radius/20, so every scheduled hit lands before the
            // coroutines stop, and the endless resize loop ends here too.
            Destroy(gameObject,Mathf.Clamp(radius / 9,3,float.MaxValue));
        }
        public void explode()
        {
            if (particle)
                particle.Play();
            explodeOnStartMethod();
        }
        public System.Collections.IEnumerator aterTimeDo(Collider hit, float time)
        {
            yield return new WaitForSeconds(time);
            // Unity's null check skips colliders destroyed during the wait.
            if (hit != null)
            {
                // The vitals the hit reaches (pieces, vehicles) take it by distance from the closest point.
                hit.GetComponentInParent<GenericVitals>()?.OnExplossionHit(this, hit.ClosestPoint(transform.position));
                // Vitals are notified first regardless; this branch only picks between a custom
                // handler and the default push.
                var iexplod = hit.GetComponentInParent<IExplosionEffect>();
                // Objects implementing IExplosionEffect handle the hit themselves. Anything else
                // gets a rigidbody push with multiplier 600.
                if (iexplod != null) iexplod.OnExplosion(this, hit);
                else
                {
                    var otherRigidBody = hit.GetComponentInParent<Rigidbody>();
                    // A null rigidbody is ignored inside ApplyForceToRigidbody.
                    ApplyForceToRigidbody(otherRigidBody, 600);
                }
            }
        }
        public void ApplyForceToRigidbody(Rigidbody rigid, float forceMultiplier)
        {
            if (rigid)
            {

                // The horizontal direction from the body to the blast is compared with the blast's
                // forward about the up axis. The first matching explosion range pushes outward,
                // then the first matching implosion range pulls inward, so a body inside both
                // ranges gets both forces.
                if (byAngle)
                {
                    var direction = transform.position - rigid.transform.position; direction = new Vector3(direction.x, 0, direction.z);
                    var From = transform.forward;
                    float angle = Vector3.SignedAngle(direction, From, Vector3.up);
                    foreach(var item in explosionMinMax)
                    {
                        if(angle <= item.max && angle >= item.min)
                        {
                            // Force is radius × multiplier × forceModifier; radius 10 with the 600
                            // from aterTimeDo and modifier 1 gives 6000.
                            rigid.AddExplosionForce(radius * forceMultiplier * forceModifier, transform.position, radius);
                            break;
                        }
                    }
                    foreach (var item in implosionMinMax)
                    {
                        if (angle <= item.max && angle >= item.min)
                        {
                            // Mirroring the blast through the body puts the force origin on the
                            // far side. For a blast at the origin and a body at (3,0,0), the
                            // origin becomes (6,0,0), which pushes the body toward the blast at
                            // the same falloff distance.
                            Vector3 temp = transform.position + 2.0f * (rigid.transform.position - transform.position);
                            rigid.AddExplosionForce(radius * forceMultiplier * forceModifier, temp, radius);
                            return;
                        }
                    }
                }
                else
                {
                    if (implode)
                    {
                        Vector3 temp = transform.position + 2.0f * (rigid.transform.position - transform.position);
                        rigid.AddExplosionForce(radius * forceMultiplier * forceModifier, temp, radius);
                        return;
                    }

                    rigid.AddExplosionForce(radius * forceMultiplier * forceModifier, transform.position, radius);

                }
            }
        }
        public System.Collections.IEnumerator rezingEnumerator()
        {
            float time = Time.time;
            Material objMat = resizingObj.GetComponent<Renderer>().material;
            // Fade per step is 0.015 × 75/radius, so radius 75 removes 0.015 each step and radius
            // 15 removes 0.075. The value is clamped to 0..1, and each step waits at least one
            // frame.
            float paramToMaterial = 0.015f * (75 / radius);
            while (true)
            {
                resizingObj.transform.localScale = resizingObj.transform.localScale 
                    + new Vector3(donutParam, donutParam, donutParam * 3);
                objMat.SetFloat("_Float0", Mathf.Clamp(objMat.GetFloat("_Float0") - paramToMaterial,0,1));
                yield return new WaitForSeconds(0.01f);
            }
        }
        public System.Collections.IEnumerator rezingSignEnumerator()
        {
            Projector proj = expSign.GetComponent<Projector>();
            // The projector size scales by radius/10, the same factor used for the particles.
            float sizeParam = proj.orthographicSize * (radius / 10);
            proj.orthographicSize = sizeParam;
            RaycastHit targeHit;
            // Ground is searched only on the MapMagic layer within half the radius below the
            // blast. With radius 20 and ground 4 below, alpha becomes 1 - 4/10 = 0.6, and the sign
            // moves there after 0.1 s, facing along the surface normal and flipped 180° about x.
            if (Physics.Raycast(this.transform.position, Vector3.down, out targeHit, radius / 2, LayerMask.GetMask("MapMagic")))
            {
                float distanceHitToPivot= Vector3.Distance(this.transform.position, targeHit.point);
                float distanceParam = distanceHitToPivot / (radius / 2);
                expSign.startAplha = 1 - distanceParam;
                yield return new WaitForSeconds(distanceHitToPivot / 40);
                expSign.transform.position = new Vector3(targeHit.point.x, targeHit.point.y, targeHit.point.z);
                expSign.transform.rotation = Quaternion.LookRotation(targeHit.normal);
                expSign.transform.localEulerAngles -= new Vector3(-180,0,0);
            }
            else
            {
                // With no ground in reach, the sign is removed rather than left floating.
                Object.Destroy(expSign.gameObject);
                yield return null;
            }
        }
        void OnDestroy()
        {
            // Unity's null check skips the sign when it was already destroyed because no ground
            // was found.
            if(expSign)
                expSign.transform.SetNullParent();
        }
    }
}
