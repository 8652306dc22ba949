/*
 * Gives keyboard shortcuts that act on whatever the local player's raycast currently hits, or on
 * the player itself. They finish buildings, grow plants, damage targets, fill water devices,
 * buckets and miners, change cable light modes and restore the player's vitals. F7 on its own
 * sleeps or restarts the player, while every other shortcut also requires the back-quote key to be
 * held. Explosions take two steps: F9 queues an inactive explosion at the player and grows its
 * radius while held, and F10 activates the oldest queued one.
 */
using System.Collections.Generic;
using DevConsole;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.MinerSpotSytem;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.Scripts.Environment.GraphicCablesSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.DevConsole
{
    class RaycastCheats : MonoBehaviour
    {
        [SerializeField]
        private ExplosionEffect explosion;

        /// <summary>
        /// Set when F9 creates an explosion and cleared when the queue is found empty, so holding
        /// F9 grows a radius only after a fresh press.
        /// </summary>
        private bool startCreatingExplosion = false;
        private float explosionsPower;

        void Update()
        {
            // Pressing F7 puts the player to sleep and frees the cursor, and releasing it restarts
            // the player.
            if (Input.GetKeyDown(KeyCode.F7))
            {
                GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else if (Input.GetKeyUp(KeyCode.F7))
            {
                GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
            }
            // Everything below runs only while the back-quote key is held.
            if (!Input.GetKey(KeyCode.BackQuote))
                return;

            if (Input.GetKeyUp(KeyCode.F1))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    BuildStepByStep buildS = data.GameObject.GetComponentInParent<BuildStepByStep>();
                    // Only unfinished builds are forced to their maximum progress and then checked
                    // for completion.
                    if (buildS && buildS.Progres < buildS.CompletMax)
                    {
                        buildS.setToMax();
                        buildS.CheckIfFinished(false);
                    }
                    // The plant must be on the hit object itself, not on a parent, and is grown
                    // whether or not a build was found.
                    Plant plant = data.GameObject.GetComponent<Plant>();
                    if (plant)
                    {
                        plant.CheatGrow();
                    }
                }
            }

            if (Input.GetKeyUp(KeyCode.Delete))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    GenericVitals genericVitals = data.GameObject.GetComponentInParent<GenericVitals>();
                    if (genericVitals)
                    {
                        // Uses the parent GenericVitals, so hitting any child collider of an
                        // entity damages the whole entity.
                        genericVitals.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000), EntityEventHandler.DamageType.Natural, true);
                    }
                }
            }

            if (Input.GetKeyUp(KeyCode.F2))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    SingleWaterDevice singlewater = data.GameObject.GetComponentInParent<SingleWaterDevice>();
                    if (singlewater)
                    {
                        singlewater.storeValue.Set(singlewater.maxStoreValue);
                    }
                }
            }
            if (Input.GetKeyUp(KeyCode.F3))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    // Includes inactive children, so a disabled shredder panel is still found. The
                    // miner gets 100 resources only when no panel exists.
                    ShredderPrinterPanel panel = data.GameObject.GetComponentInChildren<ShredderPrinterPanel>(true);
                    if (panel)
                    {
                        panel.addresTest();
                    }
                    else
                    {
                        //Add minerals to miner
                        MinerBase minerBase = data.GameObject.GetComponentInParent<MinerBase>();
                        if (minerBase)
                        {
                            minerBase.MinedResources += 100;
                        }
                    }
                }
            }
            if (Input.GetKeyUp(KeyCode.F4))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    // The bucket is searched among all children of the hit object's parent, so
                    // hitting a sibling of the bucket also fills it.
                    RoverBucket panel = data.GameObject.transform.parent.GetComponentInChildren<RoverBucket>();
                    if (panel)
                    {
                        panel.FillBucket();
                    }
                    else
                    {
                        MinerBase minerBase = data.GameObject.GetComponentInParent<MinerBase>();
                        if (minerBase)
                        {
                            // Empties both the miner's count and, when present, its spot's
                            // remaining resources.
                            minerBase.MinedResources = 0;
                            if (minerBase.SpotNotMono != null)
                                minerBase.SpotNotMono.CurrentResourcesCount = 0;
                        }
                    }
                }
            }
            // Skips the press frame, so growth starts on the next frame, and each held frame adds
            // 0.167 to the newest queued explosion. Held for 60 frames after a press, the radius
            // goes from 10 to about 20.
            if (Input.GetKey(KeyCode.F9) && !Input.GetKeyDown(KeyCode.F9) && startCreatingExplosion)
            {
                explosionsPower += 0.167f;
                if (waitingExplosions.Count > 0)
                    waitingExplosions[waitingExplosions.Count - 1].radius = explosionsPower;
                else
                    startCreatingExplosion = false;
            }
            else if (Input.GetKeyDown(KeyCode.F9) && explosion != null)
            {
                // The clone starts inactive, half a unit above the player, with radius 10, and
                // waits in the queue until F10.
                var clone = Instantiate(explosion);
                clone.transform.position = GameController.LocalPlayer.transform.position + Vector3.up / 2;
                clone.gameObject.SetActive(false);
                explosionsPower = 10;
                clone.radius = explosionsPower;
                waitingExplosions.Add(clone);
                startCreatingExplosion = true;
            }
            if (Input.GetKeyUp(KeyCode.F10) && waitingExplosions.Count > 0)
            {
                // Activates the oldest queued explosion and drops it from the queue, so explosions
                // are released first in, first out.
                waitingExplosions[0].gameObject.SetActive(true);
                waitingExplosions.RemoveAt(0);
            }
            if (Input.GetKeyUp(KeyCode.F11))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    // Only cable drag points are handled, and the mode change goes to the cable
                    // system on the dragged cable.
                    var draggeable = data.GameObject.GetComponent<IDragCable>();
                    if (draggeable != null)
                    {
                        var cableSystem = draggeable.Cable.GetComponent<ChristmasCableSystem>();
                        if (cableSystem)
                        {
                            // Advances to the next light mode and wraps around: with 3 modes, mode
                            // 2 becomes 0.
                            cableSystem.changeMode((cableSystem.actualLightMode + 1) % cableSystem.lightModes.Length);
                        }
                    }
                }
            }
            if (Input.GetKeyUp(KeyCode.F12))
            {
                RaycastData data = GameController.LocalPlayer.RaycastData.Get();
                if (data != null && data.GameObject != null)
                {
                    var draggeable = data.GameObject.GetComponent<IDragCable>();
                    if (draggeable != null)
                    {
                        var cableSystem = draggeable.Cable.GetComponent<ChristmasCableSystem>();
                        if (cableSystem)
                        {
                            cableSystem.automaticChangeMode = !cableSystem.automaticChangeMode;
                        }
                    }
                }
            }
            if (Input.GetKeyUp(KeyCode.P))
            {
                // Oxygen, thirst, hunger and health each rise by 10, while suit energy is set to
                // 10 rather than increased.
                MonoSingleton<PlayerOxygenUsage>.Instance.AddOxygetToItem(10f);
                PlayerEventHandler player = GameController.LocalPlayer;
                player.Thirst.Set(player.Thirst.Get() + 10);
                player.Hunger.Set(player.Hunger.Get() + 10);
                player.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(10), EntityEventHandler.DamageType.Intentional, true);
                player.GetComponent<PlayerAndSuitParams>().energy.Set(10);
            }
        }

        /// <summary>
        /// Explosions created by F9 and not yet activated. Index 0 is the oldest, and the last
        /// entry is the one whose radius grows.
        /// </summary>
        private List<ExplosionEffect> waitingExplosions = new List<ExplosionEffect>();
    }

}
