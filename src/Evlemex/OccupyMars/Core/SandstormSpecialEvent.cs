/*
 * Runs the sandstorm special event around one loot box, held in spawnedLoot. On acceptance it
 * spawns the box on the ground at the storm and marks it as a mission target. It sends the box's
 * interact event to CompleteEvent and its death to SpecialEventController.FailEvent, and locks its
 * HP. A loaded game instead keeps the box ID and rewires the existing box once the start button is
 * pressed. On failure, EndEvent turns the box into a trigger-only physics body that a coroutine
 * pushes along the storm for a set time before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Core
{
    public class SandstormSpecialEvent : IWeatherSpecialEvent
    {
        private readonly SandstormSpecialEventSettings sandstormSpecialEventSettings;
        private readonly IWeatherEventsController weatherEventsController;
        private readonly MonoBehaviour coroutineRunner;
        private SandstormInventoryBoxView spawnedLoot;
        /// <summary>
        /// Set only on the load path, from the saved ID, and used by SetItem to find the existing
        /// box.
        /// </summary>
        public int BoxID { get; private set; }

        public SandstormSpecialEvent(IWeatherEventsController weatherEventsController, MonoBehaviour coroutineRunner, SandstormSpecialEventSettings sandstormSpecialEventSettings)
        {
            this.weatherEventsController = weatherEventsController;
            this.coroutineRunner = coroutineRunner;
            this.sandstormSpecialEventSettings = sandstormSpecialEventSettings;
        }

        /// <summary>
        /// Returns the new box's ID, which the controller keeps as its ID so a loaded game can look
        /// the same box up again.
        /// </summary>
        public int AcceptEvent(Transform parentSpawn)
        {
            SpawnItem(parentSpawn);
            
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(spawnedLoot.transform, TargetType.Mission);
            spawnedLoot.Monitor2.DoOnInteract.AddListener(CompleteEvent);
            spawnedLoot.SetBuiltState();

            spawnedLoot.pieceVitals.Entity.Death.AddListener(MonoSingleton<WeatherEventSystem>.Instance.SpecialEventController.FailEvent);
            spawnedLoot.pieceVitals.DisableChangingHP = true;

            return spawnedLoot.ID;
        }
        
        public void LoadAcceptEvent(Transform parentSpawn, int boxID)
        {
            BoxID = boxID;
            // The box is looked up later, in SetItem, when DataManager raises OnStartButtonClick.
            DataManager.OnStartButtonClick += SetItem;
        }

        public void CompleteEvent()
        {
            // Unlocks HP and drops the death hook first, so whatever happens to the box afterwards
            // no longer fails the event.
            spawnedLoot.pieceVitals.DisableChangingHP = false;
            spawnedLoot.pieceVitals.Entity.Death.RemoveListener(MonoSingleton<WeatherEventSystem>.Instance.SpecialEventController.FailEvent);
            // The controller's CompleteEvent runs ResetEvent on this object, which needs
            // spawnedLoot still set to remove the mission target; that is why the reference is
            // cleared last.
            MonoSingleton<WeatherEventSystem>.Instance.SpecialEventController.CompleteEvent();
            spawnedLoot.Monitor2.DoOnInteract.RemoveListener(CompleteEvent);
            spawnedLoot = null;
        }
        
        public void EndEvent()
        {
            if(spawnedLoot == null)
            {
                Debug.LogError($"Spawned loot is null");
                return;
            }
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[133]);
            
            spawnedLoot.CreateRigidbody();
            var c = spawnedLoot.gameObject.GetComponentsInChildren<Collider>();
            // Unhooked before the box is torn down, so destroying it does not call FailEvent
            // again.
            spawnedLoot.pieceVitals.Entity.Death.RemoveListener(MonoSingleton<WeatherEventSystem>.Instance.SpecialEventController.FailEvent);
            
            foreach (var col in c)
            {
                col.isTrigger = true;
            }
            
            // Runs on coroutineRunner because this class is not a MonoBehaviour; the coroutine's
            // first steps run at once, so spawnedLoot is still set when the controller calls
            // ResetEvent right after.
            coroutineRunner.StartCoroutine(DestroyBox());
        }
        
        public void ResetEvent()
        {
            if(spawnedLoot != null)
                TargetManager.RemoveTransformTarget(spawnedLoot.transform);
            else
                Debug.LogError($"Spawned loot is null");
        }

        private void SpawnItem(Transform parentSpawn)
        {
            spawnedLoot = Object.Instantiate(sandstormSpecialEventSettings.Box, parentSpawn.position, parentSpawn.rotation);
            spawnedLoot.CreateLoot(true);
            
            // Casts down from 1000 units above the spawn point onto the MAPMAGIC layer only and,
            // on a hit, lifts the box 0.2 above the hit point; with no hit the box stays at the
            // spawn transform's position.
            if (Physics.Raycast(new Vector3(parentSpawn.position.x, parentSpawn.position.y + 1000, parentSpawn.position.z), Vector3.down, out var hit, Mathf.Infinity, 1 << Values.LayerValue.MAPMAGIC))
            {
                spawnedLoot.transform.position = new Vector3(hit.point.x, hit.point.y + 0.2f, hit.point.z);
            }
        }
        
        private void SetItem()
        {
            // Unsubscribes first so the lookup and the hooks run once per load.
            DataManager.OnStartButtonClick -= SetItem;
            spawnedLoot = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(BoxID).GetComponent<SandstormInventoryBoxView>();
            
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(spawnedLoot.transform, TargetType.Mission);
            spawnedLoot.pieceVitals.Entity.Death.AddListener(MonoSingleton<WeatherEventSystem>.Instance.SpecialEventController.FailEvent);
            spawnedLoot.Monitor2.DoOnInteract.AddListener(CompleteEvent);
            spawnedLoot.pieceVitals.DisableChangingHP = true;
        }

        IEnumerator DestroyBox()
        {
            // Strips the building, vitals, monitor and container parts, removing the interact
            // hook, before the flight starts.
            spawnedLoot.DestroyBuildingPiece();
            spawnedLoot.DestroyPieceVitals();
            spawnedLoot.Monitor2.DoOnInteract.RemoveListener(CompleteEvent);
            spawnedLoot.DestroyMonitor();
            spawnedLoot.DestroyContainerData();
            
            float remainingTime = 0;
            
            // Counts elapsed seconds up to TimeToDestroyBox; at the default 6 the force is applied
            // once per frame for about six seconds, along the sandstorm aura's right axis.
            while (remainingTime < sandstormSpecialEventSettings.TimeToDestroyBox)
            {
                remainingTime += Time.deltaTime;
                spawnedLoot.ApplyForce(sandstormSpecialEventSettings.UpwardForce, sandstormSpecialEventSettings.TorqueStrength, weatherEventsController.SandStormAuraPart.transform.right);
                yield return null;
            }
            
            Object.Destroy(spawnedLoot.gameObject);
            spawnedLoot = null;
        }
    }
}
