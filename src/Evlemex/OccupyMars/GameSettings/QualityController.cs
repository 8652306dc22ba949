/*
 * Scene singleton that reacts to graphics setting changes. On Awake it records the current Unity
 * quality level and subscribes to the quality, always-render-environment and weather events, and
 * it removes those handlers on destroy. The environment flag sets a global shader opacity and
 * switches the shader of every listed material. The render-state methods toggle camera culling
 * bits for layers 22, 25 and 30 depending on where the player is.
 * Values.Graphics.ALWAYS_RENDER_ENVIROMENT is ORed into each layer state, so while it is true
 * these methods never hide those layers.
 */
using Evlemex.OccupyMars.Core;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings
{
    public class QualityController : MonoSingleton<QualityController>
    {
        [SerializeField]
        protected List<MaterialShaderPair> materialShaderPairs;

        /// <summary>
        /// Holds the last level received from Awake or from the quality event.
        /// </summary>
        protected int currentQuality;

        public enum WeatherQualityLevel
        {
            LOW,
            SIMPLE,
            NORMAL,
            GOOD,
            FANTASTIC
        }

        private void Awake()
        {
            // A second instance pushes the current level to the existing one and removes itself at
            // once. It returns before subscribing, so the handlers are not added twice.
            if (IsInstanceExist() && Instance != this)
            {
                Instance.OnQualityChanged(QualitySettings.GetQualityLevel());
                DestroyImmediate(this);
                return;
            }
            OnQualityChanged(QualitySettings.GetQualityLevel());
            AssignEvents();
        }

        private void AssignEvents()
        {
            GameEvents.Instance.OnQualityChanged += new UnityEngine.Events.UnityAction<int>(OnQualityChanged);

            Graphics.OnAlwaysRenderEnviromentChanged += OnAlwaysRenderEnviromentChanged;
            Graphics.OnWeatherQualityLevelChanged += OnWeatherQualityLevelChanged;
        }
        private void OnAlwaysRenderEnviromentChanged(bool value)
        {
            // true gives WindowsOpacity 0 and false gives 1. The float is global, so every shader
            // that reads that property sees it.
            int showInside = value ? 0 : 1;
            Shader.SetGlobalFloat("WindowsOpacity", showInside);

            foreach (MaterialShaderPair pair in materialShaderPairs)
            {
                pair.SetHighQuality(value);
            }

            // After the shader swap, a player who is already inside gets the environment layers
            // hidden, unless the always-render flag keeps them on.
            if(GameControllerSecond.Instance != null && GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                SetEnviromentRenderState(false);
            }
        }

        private void OnWeatherQualityLevelChanged(WeatherQualityLevel value)
        {
            // When no WeatherEventSystem instance exists, the change is dropped.
            if (WeatherEventSystem.Instance)
            {
                WeatherEventSystem.Instance.QualityChange(value);
            }
        }

        /// <summary>
        /// This function sets rendering mask state.
        /// </summary>
        private void SetRenderingMaskState(int maskId, bool show)
        {
            if (GameController.WorldCamera)
            {
                if (show)
                {
                    // Example: maskId 22 sets bit 1<<22 = 4194304, and the else branch clears the
                    // same bit. Without a world camera nothing changes.
                    GameController.WorldCamera.cullingMask |= (1 << maskId);
                }
                else
                {
                    GameController.WorldCamera.cullingMask &= ~(1 << maskId);
                }
            }
        }
        /// <summary>
        /// This function sets mask id for the given GO.
        /// </summary>
        public void SetObjectsLayer(GameObject go, int maskId)
        {
            go.layer = maskId;
        }
        /// <summary>
        /// This function sets the rendering mask state for the enviroment masks, depending on where the player is.
        /// </summary>
        public void SetEnviromentRenderStateWithPlayerInsideCondition(bool show)
        {
            // Without the second game controller the player's location is unknown, so nothing
            // changes.
            if (GameControllerSecond.Instance == null)
            {
                return;
            }
            //If character is inside.
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                //Render mask base on performance choose.
                SetRenderingMaskState(22, show || Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
                SetRenderingMaskState(25, show || Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
                SetRenderingMaskState(30, show || Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            }
            //Player is outside.
            else if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
            {
                // When the player is outside the layers are always shown, whatever show says.
                // Other player states leave the mask as it is.
                SetEnviromentRenderState(true);
            }
        }
        /// <summary>
        /// This function sets the rendering mask state for the enviroment masks.
        /// </summary>
        public void SetEnviromentRenderState(bool show)
        {
            //Render mask base on performance choose.
            SetRenderingMaskState(22, show || Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            SetRenderingMaskState(25, show || Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            SetRenderingMaskState(30, show || Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
        }
        public void SwitchObjectsToLayer(List<Renderer> renderers, int maskId)
        {
            // A null list and null entries in it are skipped silently.
            if (renderers == null)
            {
                return;
            }
            foreach (Renderer renderer in renderers)
            {
                if (renderer != null)
                {
                    SetObjectsLayer(renderer.gameObject, maskId);
                }
            }
        }
        private void OnQualityChanged(int newQuality)
        {
            currentQuality = newQuality;
        }

        private void OnDestroy()
        {
            UnassignEvents();
        }

        public void UnassignEvents()
        {
            // The handler is wrapped in a new UnityAction. Removal still works because delegates
            // with the same target and method compare equal.
            GameEvents.Instance.OnQualityChanged -= new UnityEngine.Events.UnityAction<int>(OnQualityChanged);

            Graphics.OnAlwaysRenderEnviromentChanged -= OnAlwaysRenderEnviromentChanged;
            Graphics.OnWeatherQualityLevelChanged -= OnWeatherQualityLevelChanged;
        }
    }
}
