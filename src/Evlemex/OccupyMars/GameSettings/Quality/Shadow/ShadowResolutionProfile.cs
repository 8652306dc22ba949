using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Shadow
{
	/// <summary>
	/// This class represents a profile for shadow resolution quality options.
	/// </summary>
	[System.Serializable]
	public class ShadowResolutionProfile : BaseQualityOptionProfile<ShadowResolutionProfileElement>
	{
		/// <summary>
		/// Gets the shadow resolution by profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The shadow resolution.</returns>
		public ShadowResolution GetShadowResolutionByProfileId(int id)
		{
			// Lookup order: the first element whose Id matches wins, then the element with
			// defaultProfileId, then a hard-coded fallback.
			foreach (ShadowResolutionProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.ShadowResolution;
				}
			}

			// Runs only when no element has the requested id, so an unknown id gets the default
			// profile's value.
			foreach (ShadowResolutionProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.ShadowResolution;
				}
			}

			return ShadowResolution.Low;
		}

		/// <summary>
		/// Gets the shadowmask mode by profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The shadowmask mode.</returns>
		public ShadowmaskMode GetShadowmaskModeByProfileId(int id)
		{
			foreach (ShadowResolutionProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.ShadowmaskMode;
				}
			}

			foreach (ShadowResolutionProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.ShadowmaskMode;
				}
			}

			// Reached only when neither the requested nor the default id is present in elements.
			return ShadowmaskMode.Shadowmask;
		}
	}
}
