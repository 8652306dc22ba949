/*
 * Marks a cave as a radiation region while the local player is inside it, and darkens the lighting
 * the deeper the player goes. Entrance events drive the inside flag. Entering assigns the region,
 * switches the weather and reflections into their inside mode, puts on the dust mask and starts
 * priority music. Leaving reverses these steps. While inside, Update maps the distance to the
 * nearest entrance onto a 0..1 value that blends the reflection probes, Aura densities and sun
 * intensity. The inside flag is saved through ES2 when DataManager saves, and it is replayed on
 * load.
 */
using System;
using Aura2API;
using Pyramid.Common.Helpers;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.Networking;
using Evlemex.OccupyMars.Radiation;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Terrain.Caves
{
    public class CaveComplex : RadiationRegion
    { 
        /// <summary>
        /// Forms part of the ES2 key in Save and Load, so instances that share a value read and
        /// write the same entry.
        /// </summary>
        [SerializeField] private string saveId = "CaveComplex";

        [SerializeField] private MusicPlayer musicPlayer;
        [SerializeField] private GameObject minimap;
        
        [SerializeField] private Entrance[] entrances;
        
        /// <summary>
        /// At or below this distance from an entrance the modifier is 1, the full outside lighting.
        /// At lightChangeEndDistance and beyond it is 0, the darkest values.
        /// </summary>
        [SerializeField] private float lightChangeStartDistance;
        [SerializeField] private float lightChangeEndDistance;
        [SerializeField] private ChunkReflectionOlympus[] chunkReflections;
        [SerializeField] private ReflectionProbe[] reflectionProbes;
        

        private bool isPlayerInside;
        /// <summary>
        /// Starts at 0 and is compared in UpdateEnvironment, so that values are written only when
        /// the modifier changes.
        /// </summary>
        private float lastEnvironmentModifier;

        private GameControllerSecond gameController;
        private AuraVolume auraLayer;
        private AuraVolume auraGlobal;
        private AuraVolumeTimeChanger auraVolumeTimeChanger;
        private UniStorm.UniStormSystem unistorm;

        /// <summary>
        /// Set when the lookups in Start throw. Update then does nothing, and entrance events may
        /// never have been hooked, because InitializeEntrances sits inside the same try.
        /// </summary>
        private bool findError = false;
        private void Start()
        {
            gameController = GameControllerSecond.Instance;

            // Ties the minimap to the Pipboy base panel, so it shows while that map is loaded and
            // hides when it is unloaded.
            if (gameController && gameController.PipboyGUI)
            {
                gameController.PipboyGUI.BasePanel.OnMapLoaded += EnableMinimap;
                gameController.PipboyGUI.BasePanel.OnMapUnloaded += DisableMinimap;
            }

            try
            {
                // All four references come through the world camera's ReferenceHolder. If any
                // lookup throws, the rest are skipped and findError is set.
                var referenceHolder = GameController.WorldCamera.GetComponent<ReferenceHolder>();
                auraLayer = referenceHolder.auraLayerVol.GetComponent<AuraVolume>();
                auraGlobal = referenceHolder.auraGlobalVol.GetComponent<AuraVolume>();
                auraVolumeTimeChanger = referenceHolder.auraLayerVol.GetComponent<AuraVolumeTimeChanger>();
                unistorm = GameControllerSecond.unistorm;

                InitializeEntrances();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                Debug.Log("Camera is null");
                findError = true;
            }
            
        }

        private void OnDestroy()
        {
            // Removes the entrance handlers and then un-assigns the region, so a destroyed cave
            // leaves no region assigned.
            DeInitializeEntrances();
            UnAssignRegion();
        }

        private void InitializeEntrances()
        {
            foreach (var entrance in entrances)
            {
                entrance.PlayerEntered += OnPlayerEntered;
                entrance.PlayerLeft += OnPlayerLeft;
            }
        }

        private void DeInitializeEntrances()
        {
            foreach (var entrance in entrances)
            {
                entrance.PlayerEntered -= OnPlayerEntered;
                entrance.PlayerLeft -= OnPlayerLeft;
            }
        }

        private void OnEnable()
        {
            // Saving and loading are hooked only while the component is enabled.
            DataManager.OnSaveData += Save;
            DataManager.OnLoadFinish += Load;
            
            // On the first enable this runs before Start, so gameController is still null and the
            // map events are hooked by Start; later re-enables hook them here.
            if (gameController && gameController.PipboyGUI)
            {
                gameController.PipboyGUI.BasePanel.OnMapLoaded += EnableMinimap;
                gameController.PipboyGUI.BasePanel.OnMapUnloaded += DisableMinimap;
            }
        }

        private void OnDisable()
        {
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadFinish -= Load;
            
            if (gameController && gameController.PipboyGUI)
            {
                gameController.PipboyGUI.BasePanel.OnMapLoaded -= EnableMinimap;
                gameController.PipboyGUI.BasePanel.OnMapUnloaded -= DisableMinimap;
            }
        }

        private void Save()
        {
            try
            {
                // Only the inside flag is stored. Lighting is rebuilt from it and from the player
                // position after loading.
                var s = new CaveComplexES2(isPlayerInside);
                // Load builds the same key string, so a change to it must be made in both places.
                ES2.Save(s, "EnviroData?tag=WB" + saveId);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception caught: {ex.Message}");
                Debug.LogError($"Stack Trace: {ex.StackTrace}");
            }
        }

        private void Load()
        {
            // With no saved entry, loading leaves the current state untouched.
            if (!ES2.Exists("EnviroData?tag=WB" + saveId))
            {
                return;
            }

            try
            {
                var save = ES2.Load<CaveComplexES2>("EnviroData?tag=WB" + saveId);
                // Only the inside case is replayed. A saved outside state does not call
                // OnPlayerLeft, so the in-memory state is kept.
                if (save.IsPlayerInside)
                {
                    OnPlayerEntered();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception caught: {ex.Message}");
                Debug.LogError($"Stack Trace: {ex.StackTrace}");
            }
            
        }
        private void EnableMinimap()
        {
            minimap.SetActive(true);
        }
        
        private void DisableMinimap()
        {
            minimap.SetActive(false);
        }
        
        
        /// <summary>
        /// The modifier starts at 1, the outside values. Update then blends toward the darker
        /// values as the player moves away from the entrances.
        /// </summary>
        private void OnPlayerEntered()
        {
            isPlayerInside = true;
            AssignRegion();
            SetInsideEnvironmentActive(true);
            PlayerDayCycle.Instance.enableDustMask();
            SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, musicPlayer);
            SetEnvironmentValues(1f);
        }

        private void OnPlayerLeft()
        {
            isPlayerInside = false;
            UnAssignRegion();
            SetInsideEnvironmentActive(false);
            PlayerDayCycle.Instance.disableDustMask();
            musicPlayer.MusicFinished();
            // Update stops once isPlayerInside is false, so the full outside values are set here
            // and not left at the last blended value.
            SetEnvironmentValues(1f);
        }

        private void SetInsideEnvironmentActive(bool value)
        {
            foreach (var chunkReflection in chunkReflections)
            {
                chunkReflection.olympRewrite = value;
            }

            auraVolumeTimeChanger.olympusManipulator = value;
            unistorm.olympRewrite = value;
            unistorm.olympState = value;
            // Copies the live sun intensity into the override field before SetEnvironmentValues
            // replaces it.
            unistorm.sunIntensityOverwritenOlymp = unistorm.m_SunLight.intensity; 
            GameControllerSecond.Instance.WeatherSafe = value;
        }

        private void Update()
        {
            if (findError) 
            {
                return;
            }
            
            if (!isPlayerInside) 
            {
                return;
            }
            
            UpdateEnvironment();
        }

        private void UpdateEnvironment()
        {
            // Example: with start 5 and end 15, a distance of 10 gives 1 − (10 − 5) / 10 = 0.5. A
            // distance of 4 clamps to 1, and a distance of 20 clamps to 0.
            float environmentModifier = Mathf.Clamp01(1 - (GetDistanceToNearestEntrance() - lightChangeStartDistance) / (lightChangeEndDistance - lightChangeStartDistance));
            //Don't set env if there's no change
            if (Math.Abs(environmentModifier - lastEnvironmentModifier) < float.Epsilon)
            {
                return;
            }
            SetEnvironmentValues(environmentModifier);
        }

        private float GetDistanceToNearestEntrance()
        {
            Vector3 playerPosition = GameController.LocalPlayer.transform.position;
            // Squared distances are compared so that only one square root is taken at the end.
            // With no entrances the result is Infinity, and with end greater than start the
            // modifier clamps to 0.
            float sqrMinDistance = Mathf.Infinity;
            foreach (var entrance in entrances)
            {
                float sqrDistance = (playerPosition - entrance.transform.position).sqrMagnitude;
                if (sqrDistance < sqrMinDistance)
                {
                    sqrMinDistance = sqrDistance;
                }
            }
            return Mathf.Sqrt(sqrMinDistance);
        }

        private void SetEnvironmentValues(float environmentModifier)
        {
            foreach (var reflectionProbe in reflectionProbes)
            {
                // Lerp from 0 to 1 leaves the intensity equal to the modifier.
                reflectionProbe.intensity = Mathf.Lerp(0, 1, environmentModifier);
            }

            // At a modifier of 1 the layer volume gets the time changer's density, the global
            // volume 0.025 and the sun its original intensity. At 0 both densities are 0 and the
            // sun is 0.001.
            auraLayer.densityInjection.strength = Mathf.Lerp(0, auraVolumeTimeChanger.densityInjection, environmentModifier);
            auraGlobal.densityInjection.strength = Mathf.Lerp(0, 0.025f, environmentModifier);
            
            unistorm.RewriteLerp = environmentModifier;
            unistorm.sunIntensityOverwritenOlymp = Mathf.Lerp(0.001f, unistorm.sunIntensityOryginal, environmentModifier);

            lastEnvironmentModifier = environmentModifier;
        }
    }
}
