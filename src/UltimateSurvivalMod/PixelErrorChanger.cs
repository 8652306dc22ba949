/*
 * Keeps the MapMagic terrain pixel error in line with the chosen LOD profile. After the first
 * start-button click it subscribes to LOD profile changes and applies the current profile at once,
 * looking the pixel error up in the quality profile database.
 */
using Evlemex.OccupyMars;
using GameSettings = Evlemex.OccupyMars.GameSettings;
using UnityEngine;
using UltimateSurvival;

namespace UltimateSurvivalMod
{
	public class PixelErrorChanger : MonoBehaviour
	{
		private GameControllerSecond GameControllerSecond
		{
			get
			{
				return MonoSingleton<GameControllerSecond>.Instance;
			}
		}

		private void Start()
		{
			DataManager.OnStartButtonClickModeIndependent += this.OnStartButtonClicked;
		}

		private void OnStartButtonClicked()
		{
			// The handler unhooks itself so that only the first click initializes.
			DataManager.OnStartButtonClickModeIndependent -= this.OnStartButtonClicked;
			this.Initialize();
			this.OnLODProfileChanged(GameSettings.Values.Graphics.LOD_PROFILE);
		}

		private void OnLODProfileChanged(int profileIndex)
		{
			this.GameControllerSecond.MapMagicObject.terrainSettings.pixelError = this.GameControllerSecond.QualityProfileDatabase.LODProfileSettingsFile.GetTerrainPixelErrorByProfileId(profileIndex);
			this.GameControllerSecond.MapMagicObject.ApplyTerrainSettings();
		}

		public void Initialize()
		{
			// The flag stops a repeated call from subscribing the handler twice.
			if (this.initialized)
			{
				return;
			}
			GameSettings.Graphics.OnLODProfileChanged += this.OnLODProfileChanged;
			this.initialized = true;
		}

		private void OnDestroy()
		{
			this.Deinitialize();
		}

		public void Deinitialize()
		{
			// This runs before the flag check, so a component destroyed before any click still
			// drops its start-button handler.
			DataManager.OnStartButtonClickModeIndependent -= this.OnStartButtonClicked;
			if (!this.initialized)
			{
				return;
			}
			GameSettings.Graphics.OnLODProfileChanged -= this.OnLODProfileChanged;
			this.initialized = false;
		}

		private bool initialized;
	}
}
