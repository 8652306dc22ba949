/*
 * Trigger zone inside a building that turns its lights and emissive materials on when the player
 * enters and off when the player leaves. Only one of two light sets is used, low or ultra, picked
 * from the light profile and swapped if the profile changes while the lights are on. Entering and
 * leaving also update the area's door state, the dust mask and OnChangeState listeners; exitFloor
 * ties that door state to the outside door.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.GameSettings.Quality.Light;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.Building
{
    public class ITSInteriorLightEnabler : PlayerTriggerArea
    {
        [SerializeField] List<MeshRenderer> emissionMeshOnStart = new List<MeshRenderer>();
        [SerializeField] GameObject lowLightsParent;
        [SerializeField] GameObject ultraLightsParent;
        [SerializeField] bool exitFloor;
        [SerializeField] bool onlyEnableEmission;
        [SerializeField] UnityEvent OnEnter;
        [SerializeField] UnityEvent OnExit;
        List<Material> emissionMaterial = new List<Material>();
        ITSInsideArea currentArea;

        public triggerChangeState OnChangeState { get; set; }
        bool lowLights = true;
        void Start()
        {
            // Throws InvalidCastException if the area is another kind of InsideArea; currentArea
            // is needed for OutsideDoorOpened.
            currentArea = (ITSInsideArea)CurrentInsideArea;
            // Runs while lowLights still holds its default true, so this hides the low set before
            // the profile is read; the emission list is still empty here.
            DisableLights();
            lowLights = CheckLightQuality(GameSettings.Values.Graphics.LIGHT_PROFILE);
            foreach (MeshRenderer meshRenderer in emissionMeshOnStart)
            {
                Material material = null;
                List<Material> materials = new List<Material>();
                meshRenderer.GetMaterials(materials);
                for (int i = 0; i < materials.Count; i++)
                {
                    // Keeps only the first material per renderer whose name contains
                    // BuildingEmiss; renderers without one add nothing.
                    if (materials[i].name.Contains("BuildingEmiss"))
                    {
                        material = materials[i];
                        break;
                    }
                }
                if (material != null)
                {
                    emissionMaterial.Add(material);
                }
            }
            // Needed even after DisableLights, because that call ran with no materials yet and
            // skips emission when onlyEnableEmission is set.
            DisableEmission();
        }

        void OnEnable()
        {
            GameSettings.Graphics.OnLightProfileChanged += OnQualityChanged;
        }

        void OnDisable()
        {
            GameSettings.Graphics.OnLightProfileChanged -= OnQualityChanged;
        }

        protected override void OnCounterChangeFrom0()
        {
            base.OnCounterChangeFrom0();
            if (OnEnter != null)
                OnEnter.Invoke();

            // A normal floor tells the area its door is closed; an exit floor passes on the
            // outside door's actual state.
            if (!exitFloor)
                CurrentInsideArea.onDoorOpenClose(false);
            else
                CurrentInsideArea.onDoorOpenClose(currentArea.OutsideDoorOpened());

            if (OnChangeState != null)
                OnChangeState();
            EnableLights();
            MonoSingleton<PlayerDayCycle>.Instance.enableDustMask();
        }

        protected override void OnCounterSetTo0()
        {
            if (OnExit != null)
                OnExit.Invoke();
            // A normal floor removes itself from the controller's trigger list directly; an exit
            // floor runs the base handler only while the outside door is open.
            if (!exitFloor)
            {
                MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerTriggersAreas.Remove(this);
            }
            else if (currentArea.OutsideDoorOpened())
                base.OnCounterSetTo0();
            if (OnChangeState != null)
                OnChangeState();
            DisableLights();
            MonoSingleton<PlayerDayCycle>.Instance.disableDustMask();
        }
        void EnableLights()
        {
            if (lowLights)
                lowLightsParent.SetActive(true);
            else
                ultraLightsParent.SetActive(true);
            EnableEmission();
        }

        public delegate void triggerChangeState();
        void DisableLights()
        {
            if (lowLights)
                lowLightsParent.SetActive(false);
            else
                ultraLightsParent.SetActive(false);
            // With onlyEnableEmission set, emission stays on after the lights go off.
            if (onlyEnableEmission)
                return;
            DisableEmission();
        }

        public void EnableEmission()
        {
            foreach (Material material in emissionMaterial)
            {
                material.SetColor("_emissColor", Color.white);
            }
        }

        public void DisableEmission()
        {
            foreach (Material material in emissionMaterial)
            {
                material.SetColor("_emissColor", Color.black);
            }
        }

        private void OnQualityChanged(int qId)
        {
            // Does nothing without an ultra set. The sets are swapped only when the opposite set
            // is active, meaning the lights are on; otherwise only the flag changes for the next
            // EnableLights. Example: lit on ultra, switching to a low profile hides ultra and
            // shows low.
            if (ultraLightsParent != null)
            {
                if (CheckLightQuality(qId))
                {
                    if (ultraLightsParent.activeSelf)
                    {
                        ultraLightsParent.SetActive(false);
                        lowLightsParent.SetActive(true);
                    }
                    lowLights = true;
                }
                else
                {
                    if (lowLightsParent.activeSelf)
                    {
                        ultraLightsParent.SetActive(true);
                        lowLightsParent.SetActive(false);
                    }
                    lowLights = false;
                }
            }
        }

        /// <summary>
        /// True when the profile maps building lights to LOW.
        /// </summary>
        private bool CheckLightQuality(int id)
        {
            return MonoSingleton<GameControllerSecond>.Instance.QualityProfileDatabase.LightProfileSettingsFile
                .GetBuildingLightsByProfileId(id) == LightProfile.BuildingLights.LOW;
        }
    }
}
