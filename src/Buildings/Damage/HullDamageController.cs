/*
 * Keeps every HullDamage under this object in two pools, unDamaged and currentDamaged, and moves
 * leaks between them. AddNewLeaks opens random undamaged leaks until the requested number is met
 * and returns the panels they touch. OnDamageRepaired puts a repaired leak back in the undamaged
 * pool and fades it out. Init must run first, since it builds the lists and initializes each leak
 * with this controller. The particle systems found under the object are started and stopped as one
 * group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Buildings.Damage
{
    public class HullDamageController : MonoBehaviour
    {
        public List<HullDamage> allDamages, currentDamaged, unDamaged;
        public List<ParticleSystem> particles;
        private bool particleStarted;
        private int wereSpawnedCount;
        private bool shouldReset;

        public int DamagedCount => currentDamaged.Count;

        public void Init(PieceParameters pieceParams)
        {
            allDamages = new List<HullDamage>();

            unDamaged = new List<HullDamage>();
            currentDamaged = new List<HullDamage>();

            particles = new List<ParticleSystem>();

            GetComponentsInChildren(allDamages);
            unDamaged.AddRange(allDamages);

            foreach (var dmg in allDamages)
            {
                dmg.Init(this);
            }

            GetComponentsInChildren(particles);
        }

        /// <summary>
        /// Adds the leaks.
        /// </summary>
        public List<BuildingPanel> AddNewLeaks(int howManyShouldBe)
        {
            List<BuildingPanel> touchingPanels = new List<BuildingPanel>();
            if (howManyShouldBe > allDamages.Count)
            {
                howManyShouldBe = allDamages.Count;
            }

            // When the last open leak was repaired, the next call only clears wereSpawnedCount and
            // returns an empty list, so new leaks open on the call after that.
            if (shouldReset)
            {
                wereSpawnedCount = 0;
                shouldReset = false;
                return touchingPanels;
            }

            // Leaks are added only when the request differs from the last one. Example: with 3
            // spawned and 1 repaired, a request of 3 opens nothing, while a request of 4 with 2
            // damaged opens 2. A request below DamagedCount opens nothing but is still stored.
            if (wereSpawnedCount != howManyShouldBe)
            {
                int difrence = howManyShouldBe - DamagedCount;
                for (int i = 0; i < difrence; i++)
                {
                    HullDamage randomDamage = unDamaged[Random.Range(0, unDamaged.Count)];
                    randomDamage.ActivateDamage();
                    currentDamaged.Add(randomDamage);
                    unDamaged.Remove(randomDamage);
                    if (randomDamage.TouchingPanel != null)
                    {
                        touchingPanels.Add(randomDamage.TouchingPanel);
                    }
                }
                wereSpawnedCount = howManyShouldBe;
            }
            return touchingPanels;
        }

        public void OnDamageRepaired(HullDamage damage)
        {
            currentDamaged.Remove(damage);
            if (DamagedCount == 0)
            {
                shouldReset = true;
            }
            unDamaged.Add(damage);

            damage.FadeOutDamage();
        }

        public void PrepareForDestroy()
        {
            foreach (var damage in allDamages)
            {
                damage.ForceDeactivate();
            }
        }

        public void StartParticles()
        {
            // The flag makes a repeated start or stop call do nothing.
            if (!particleStarted)
            {
                particleStarted = true;
                foreach (var particle in particles)
                {
                    particle.Play();
                }
            }
        }

        public void StopParticles()
        {
            if (particleStarted)
            {
                particleStarted = false;
                foreach (var particle in particles)
                {
                    particle.Stop();
                }
            }
        }
    }
}
