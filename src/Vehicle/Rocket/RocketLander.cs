using System.Collections.Generic;
using UnityEngine;

namespace Vehicle.Rocket
{
    /// <summary>
    /// Component that handle vehicles like rocket landing, how fast landing is executed etc.
    /// </summary>
    public class RocketLander : MonoBehaviour
    {
        [SerializeField]
        public List<ParticleSystem> engineParticles;
        [SerializeField]
        public ParticleSystem dustParticles;
        public float particleStartSize;

        /// <summary>
        /// Starts a landing that moves from startPosition to landingPosition over duration seconds.
        /// The duration divides the elapsed time, so it must not be zero.
        /// </summary>
        public void Init(Vector3 startPosition, Vector3 landingPosition, float duration)
        {
            //Get component in childrens to manage all engine particles
            GetComponentsInChildren<ParticleSystem>(engineParticles);
            //Remove dust particles from the list because we want to manage them only sometimes
            engineParticles.Remove(dustParticles);

            startTime = Time.time;
            this.startPosition = startPosition;
            this.landingPosition = landingPosition;
            landingDuration = duration;

            //----------------DUST-------------------------
            //Spawn dust particles in needly position
            dustParticles.transform.position = landingPosition;
            //Remove parent, because we don't want to have this paritcles as child
            dustParticles.transform.parent = null;

            //Activate engines
            ActivateEngines();

            //Finalize
            processLand = true;
        }

        private Vector3 landingPosition, startPosition;

        private float landingDuration, startTime;

        private bool processLand = false;

        public void Update()
        {
            // Pressing L starts a landing from 100 units above the origin down to the origin,
            // lasting 5 seconds.
            if (Input.GetKeyDown(KeyCode.L))
            {
                Init(new Vector3(0, 100, 0), Vector3.zero, 5f);
            }

            ProcessLand();
        }

        public void ProcessLand()
        {
            if (processLand)
            {
                // Progress runs from 0 at start to 1 at touchdown, e.g. 2.5 s into a 5 s landing
                // gives 0.5.
                float timeProgress = (Time.time - startTime) / landingDuration;
                transform.position = Mathfx.Sinerp(startPosition, landingPosition, timeProgress);
                ManagePrticles(timeProgress);

                if (timeProgress >= 1f)
                {
                    processLand = false;

                    // The dust is reattached only after touchdown, so it stays at the landing spot
                    // while the rocket descends.
                    dustParticles.transform.parent = transform;

                    DeactivateEngines();
                }
            }
        }

        public void DeactivateEngines()
        {
            foreach (var engine in engineParticles)
            {
                engine.Stop();
            }
        }

        public void ActivateEngines()
        {
            foreach (var engine in engineParticles)
            {
                var main = engine.main;
                // The start size is applied before Play so the new particles use it.
                main.startSize = particleStartSize;
                engine.Play();
            }
        }

        /// <summary>
        /// Starts the dust once the remaining landing time fits within the dust duration. Remaining
        /// seconds are duration * (1 - progress), so with a 5 s landing and 2 s of dust it starts
        /// at progress 0.6. The isPlaying check keeps it from restarting every frame.
        /// </summary>
        public void ManagePrticles(float timeProgress)
        {
            //Time of landing in seconds times 1 point of progress
            if (landingDuration - timeProgress * landingDuration <= dustParticles.main.duration && !dustParticles.isPlaying)
            {
                dustParticles.Play();
            }
        }
    }
}
