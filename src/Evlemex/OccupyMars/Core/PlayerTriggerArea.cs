/*
 * Counts the CharacterController colliders overlapping a trigger and turns the first entry and the
 * last exit into enter and exit reports for its InsideArea. Those reports go to the shared
 * InsideAreaController, in whose PlayerTriggersAreas the trigger registers itself while occupied.
 * The exit time is recorded in unscaled time, so callers can ask whether the player was inside
 * recently. PlayerTriggerAreaObjectEnabler hooks the same transitions to switch game objects or
 * Animation components on and off.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;

using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Core
{
    public class PlayerTriggerArea : MonoBehaviour
    {
        [SerializeField]
        InsideArea currentInsideArea;

        public InsideArea CurrentInsideArea { get => currentInsideArea; set => currentInsideArea = value; }

        protected int counter;
        /// <summary>
        /// Stays negative until the first exit, which WasPlayerInTrigger reads as never having
        /// left.
        /// </summary>
        protected float leftTriggerTimestamp = -1;

        /// <summary>
        /// Sprawdza, czy Player nadal się w triggerze znajduje
        /// </summary>
        /// <returns></returns>
        public bool IsPlayerInTrigger()
        {
            return counter > 0;
        }


        /// <summary>
        /// Czy Player w czasie od <paramref name="howManySecondsAgo"/> wchodził w trigger
        /// </summary>        
        /// <param name="howManySecondsAgo">Czas wstecz przeszukowania</param>
        /// <returns>True - był, False - nie był</returns>
        public bool WasPlayerInTrigger(float howManySecondsAgo = 0f)
        {
            if (IsPlayerInTrigger())
            {
                return true;
            }

            if (leftTriggerTimestamp < 0)
            {
                return false;
            }

            // Example: left at 10.0 s and asked at 12.5 s with 3 s returns true; with the default
            // of 0 it is true only while inside or in the same frame as the exit.
            return (Time.unscaledTime - leftTriggerTimestamp) <= howManySecondsAgo;
        }

        protected void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<CharacterController>())
            {
                OnPLayerTriggerEnter();
            }
        }

        protected void OnTriggerExit(Collider other)
        {
            if (other.GetComponent<CharacterController>())
            {
                OnPLayerTriggerExit();
            }
        }

        protected virtual void OnPLayerTriggerEnter()
        {
            counter++;
            if (counter == 1)
            {
                OnCounterChangeFrom0();
            }
        }
        protected virtual void OnPLayerTriggerExit()
        {
            // Ignores unmatched exits, such as one arriving after ResetCounter set the count to
            // zero, so the count never goes negative.
            if (counter <= 0) return;
            counter--;
            if (counter == 0)
            {
                OnCounterSetTo0();
            }
        }

        protected virtual void OnCounterSetTo0()
        {
            // Removal must come before PlayerExitArea; otherwise the controller would still find
            // this trigger pointing at the area and keep it current.
            GameControllerSecond.Instance.InsideAreaController.PlayerTriggersAreas.Remove(this);

            GameControllerSecond.Instance.InsideAreaController.PlayerExitArea(currentInsideArea);
            leftTriggerTimestamp = Time.unscaledTime;
        }

        protected virtual void OnCounterChangeFrom0()
        {
            // Area entry is reported first, and the Contains check keeps the trigger from being
            // listed twice.
            GameControllerSecond.Instance.InsideAreaController.PlayerEnterArea(currentInsideArea);
            if (!GameControllerSecond.Instance.InsideAreaController.PlayerTriggersAreas.Contains(this))
            {
                GameControllerSecond.Instance.InsideAreaController.PlayerTriggersAreas.Add(this);
            }
        }

        public void ResetCounter()
        {
            // Only a trigger that was occupied gets a new exit time; the reset skips
            // OnCounterSetTo0, so neither the controller's exit path nor subclass deactivation
            // runs.
            if (counter > 0)
            {
                leftTriggerTimestamp = Time.unscaledTime;
            }
            counter = 0;
        }

        protected virtual void OnDestroy()
        {
            // Removal is skipped when the GameControllerSecond singleton instance evaluates false.
            if(MonoSingleton<GameControllerSecond>.Instance)
            {
                GameControllerSecond.Instance.InsideAreaController.PlayerTriggersAreas.Remove(this);
            }
        }
    }

    public class PlayerTriggerAreaObjectEnabler : PlayerTriggerArea
    {
        public enum Mode
        {
            SINGLE_GAMEOBJECT,
            MULTI_GAMEOBJECT,
            ANIMATION,
        }

        [SerializeField]
        protected Mode mode;

        [SerializeField]
        protected GameObject objectToEnable;

        [SerializeField]
        protected List<GameObject> objectToEnableMulti = new List<GameObject>();

        [SerializeField]
        protected List<Animation> animations = new List<Animation>();

        protected override void OnCounterSetTo0()
        {
            // The base runs first so the controller's area state is updated before objects or
            // animations are switched off; animations are only disabled here, not stopped.
            base.OnCounterSetTo0();
            switch (mode)
            {
                case Mode.SINGLE_GAMEOBJECT:
                    objectToEnable.SetActive(false);
                    break;
                case Mode.MULTI_GAMEOBJECT:

                    foreach (var item in objectToEnableMulti)
                    {
                        item.SetActive(false);
                    }

                    break;
                case Mode.ANIMATION:

                    foreach (var item in animations)
                    {
                        item.enabled = false;
                    }

                    break;
            }
        }

        protected override void OnCounterChangeFrom0()
        {
            // Mirrors the exit path: on entry the same objects are activated, and in ANIMATION
            // mode each component is enabled and told to play.
            base.OnCounterChangeFrom0();
            switch (mode)
            {
                case Mode.SINGLE_GAMEOBJECT:
                    objectToEnable.SetActive(true);
                    break;
                case Mode.MULTI_GAMEOBJECT:

                    foreach (var item in objectToEnableMulti)
                    {
                        item.SetActive(true);
                    }

                    break;
                case Mode.ANIMATION:

                    foreach (var item in animations)
                    {
                        item.enabled = true;
                        item.Play();
                    }

                    break;
            }
        }
    }
}
