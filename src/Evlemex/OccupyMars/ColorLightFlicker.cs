/*
 * Blinks every Light on this object and its children between an inactive and an active colour, and
 * can do the same to the emission colour of the second material of the listed renderers. Each
 * ConstantFlickering run waits flickerSpeed seconds, Flick toggles the colours, then starts the
 * next run, so each component has at most one timed run at a time. The static stopLight flag is
 * shared by all instances and holds new runs while lights join through
 * BaseDangerEffects.EnablingLights. A joining light waits for the main flicker, takes its on/off
 * phase and dequeues its entry; the dequeue that empties the queue releases the flag.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.Building;
using UnityEngine;

namespace  Evlemex.OccupyMars
{
    public class ColorLightFlicker : MonoBehaviour
    {
        [SerializeField] private float flickerSpeed = 0.1f;
        [SerializeField] private Color inActiveColor;
        [SerializeField] private Color activeColor;
        [SerializeField] private bool changeMaterial;
        [SerializeField]private List<Renderer> materials = new List<Renderer>();
        private List<Light> lights = new List<Light>();
        private List<Color> lightsColors = new List<Color>();
        private bool turnedOn = true;
        private bool isFlicering;
        /// <summary>
        /// True while this instance's run is held by stopLight, and false once its timed wait
        /// begins. Joiners wait for this on the main flicker.
        /// </summary>
        private bool canFlick;
        /// <summary>
        /// Static and shared by every instance; while it is true, runs entering ConstantFlickering
        /// pause before timing.
        /// </summary>
        private static bool stopLight;
        private Coroutine flickCoroutine;
        /// <summary>
        /// True while this instance still owes one dequeue from EnablingLights. This ensures the
        /// entry is removed exactly once, either by WaitToFlick or by OnDisable.
        /// </summary>
        private bool joinQueued;

        public bool IsFlickering => isFlicering;
        public bool TurnedOn => turnedOn;
        public bool CanFlick => canFlick;

        void Start()
        {
            lights = new List<Light>(GetComponents<Light>());
            lights.AddRange(GetComponentsInChildren<Light>());
            canFlick = true;
            foreach (Light light in lights)
            {
                lightsColors.Add(light.color);
            }
        }

        void OnDisable()
        {
            // A light disabled mid-join still removes its entry, so the queue count can reach zero
            // and release stopLight.
            if (joinQueued)
            {
                joinQueued = false;
                BaseDangerEffects.EnablingLights.Dequeue();
                if (BaseDangerEffects.EnablingLights.Count == 0)
                {
                    stopLight = false;
                }
            }
            stopFlickering();
        }

        /// <summary>
        /// Join path: this sets stopLight so running cycles pause. It then waits until
        /// mainFlicker's run is paused, or this light has been stopped, before starting in step
        /// with it.
        /// </summary>
        public void StartFlickering(ColorLightFlicker mainFlicker)
        {
            isFlicering = true;
            joinQueued = true;
            StartCoroutine(WaitToFlick(mainFlicker));
        }

        public void StartFlickering()
        {
            isFlicering = true;
            // Clearing stopLight resumes every paused instance. A call while a run is already
            // pending starts nothing new.
            stopLight = false;
            if (flickCoroutine == null)
            {
                flickCoroutine = StartCoroutine(ConstantFlickering());
            }
        }

        public void stopFlickering()
        {
            isFlicering = false;
            if (flickCoroutine != null)
            {
                StopCoroutine(flickCoroutine);
            }
            flickCoroutine = null;
            // Leaves turnedOn true, so the next Flick switches to the active colour first.
            turnedOn = true;
            foreach (Light light in lights)
            {
                light.color = inActiveColor;
            }
            if(changeMaterial)
            {
                foreach (Renderer material in materials)
                {
                    material.materials[1].SetColor("_emissColor", inActiveColor);
                }
            }   
        }

        IEnumerator WaitToFlick(ColorLightFlicker mainFlicker)
        {
            stopLight = true;
            yield return new WaitUntil(() => mainFlicker.CanFlick || !isFlicering);
            if (isFlicering)
            {
                turnedOn = mainFlicker.TurnedOn;
                flickCoroutine = StartCoroutine(ConstantFlickering());
                joinQueued = false;
                BaseDangerEffects.EnablingLights.Dequeue();
                if (BaseDangerEffects.EnablingLights.Count == 0)
                {
                    yield return new WaitForFixedUpdate();
                    stopLight = false;
                }
            }
            else
            {
                joinQueued = false;
                BaseDangerEffects.EnablingLights.Dequeue();
                if (BaseDangerEffects.EnablingLights.Count == 0)
                {
                    stopLight = false;
                }
            }
        }
        /// <summary>
        /// Example: a flickerSpeed of 0.1 toggles about every 0.1 s, giving a full on/off period of
        /// 0.2 s. The handle is cleared before Flick so Flick can store the next run.
        /// </summary>
        IEnumerator ConstantFlickering()
        {
            if(stopLight)
            {
                canFlick = true;
                yield return new WaitUntil(() => !stopLight);
            }
            canFlick = false;
            yield return new WaitForSeconds(flickerSpeed);
            flickCoroutine = null;
            Flick();
        }

        void Flick()
        {
            // A run that ends after stopFlickering changes nothing and schedules nothing.
            if (!isFlicering)
                return;
            if (turnedOn)
            {
                foreach (Light light in lights)
                {
                    light.color = activeColor;
                }
                if(changeMaterial)
                {
                    foreach (Renderer material in materials)
                    {
                        material.materials[1].SetColor("_emissColor", activeColor);
                    }
                }
                turnedOn = false;
            }
            else
            {
                foreach (Light light in lights)
                {
                    light.color = inActiveColor;
                }
                if (changeMaterial)
                {
                    foreach (Renderer material in materials)
                    {
                        material.materials[1].SetColor("_emissColor", inActiveColor);
                    }
                }
                turnedOn = true;
            }
            if (isFlicering)
            {
                flickCoroutine = StartCoroutine(ConstantFlickering());
            }          
        }
    }
}
