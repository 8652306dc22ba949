/*
 * Picks the post-processing profile and Aura volumetric quality that match
 * Values.Graphics.POSTPROCESSING_QUALITY, and turns depth of field on while the Pipboy is open.
 * Awake applies the profile and switches depth of field off in all three profiles. Start then
 * subscribes to the open and close events, so the enable and disable handlers act on whichever
 * profile is current.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Aura2API;

namespace Evlemex.OccupyMars.GameSettings
{
	public class PostProcessingQuality : MonoBehaviour
	{
		PostProcessVolume postProcessVolume;

		[SerializeField] private PostProcessProfile lowProfile;
		[SerializeField] private PostProcessProfile normalProfile;
		[SerializeField] private PostProcessProfile fantasticProfile;

		[SerializeField] AuraQualitySettings low;
		[SerializeField] AuraQualitySettings normal;
		[SerializeField] AuraQualitySettings fantastic;

		private void Awake()
		{
			if (postProcessVolume == null)
			{
				postProcessVolume = GetComponent<PostProcessVolume>();
			}    
			SetProfile();

			DisableAllDepthOfField();
		}

		private void Start()
		{
			UltimateSurvivalMod.GameControllerSecond.PipboyOpen += EnableDepthOfField;
			UltimateSurvivalMod.GameControllerSecond.PipboyClose += DisableDepthOfField;
		}

		public void RefreshProfile()
		{
			SetProfile();
		}

		/// <summary>
		/// Quality 0, 1 and 2 select the low, normal and fantastic pairs. Any other value leaves
		/// the profile and the Aura settings as they are. The Aura settings are loaded only when a
		/// world camera exists, and they come from its AuraCamera component.
		/// </summary>
		private void SetProfile()
		{
			if (postProcessVolume == null)
			{
				postProcessVolume = GetComponent<PostProcessVolume>();
			}
			switch (Values.Graphics.POSTPROCESSING_QUALITY)
			{
				case 0:
					postProcessVolume.profile = lowProfile;
					if (UltimateSurvival.GameController.WorldCamera)
					{
						UltimateSurvival.GameController.WorldCamera.GetComponent<AuraCamera>().frustumSettings.LoadQualitySettings(low);
					}
					break;
				case 1:
					postProcessVolume.profile = normalProfile;
					if (UltimateSurvival.GameController.WorldCamera)
					{
						UltimateSurvival.GameController.WorldCamera.GetComponent<AuraCamera>().frustumSettings.LoadQualitySettings(normal);
					}
					break;
				case 2:
					postProcessVolume.profile = fantasticProfile;
					if (UltimateSurvival.GameController.WorldCamera)
					{
						UltimateSurvival.GameController.WorldCamera.GetComponent<AuraCamera>().frustumSettings.LoadQualitySettings(fantastic);
					}
					break;
			}
		}

        /// <summary>
        /// This only affects the profile that is active now. A profile selected later keeps the
        /// depth-of-field state it already had.
        /// </summary>
        private void EnableDepthOfField()
        {
            postProcessVolume.profile.GetSetting<DepthOfField>().active = true;
        }

		private void DisableDepthOfField()
        {
            postProcessVolume.profile.GetSetting<DepthOfField>().active = false;
        }

		/// <summary>
		/// Switches depth of field off in all three profiles, so whichever one SetProfile picks
		/// starts with it disabled. This changes the referenced profile objects themselves.
		/// </summary>
		private void DisableAllDepthOfField()
        {
			lowProfile.GetSetting<DepthOfField>().active = false;
            normalProfile.GetSetting<DepthOfField>().active = false;
			fantasticProfile.GetSetting<DepthOfField>().active = false;
        }
    }
}
