namespace Evlemex.OccupyMars.GameSettings.Quality.Light
{
	/// <summary>
	/// This class represents a profile for light quality options.
	/// </summary>
	[System.Serializable]
	public class LightProfile : BaseQualityOptionProfile<LightProfileElement>
	{
		/// <summary>
		/// Represents the different options for building lights.
		/// </summary>
		public enum BuildingLights
		{
			/// <summary>
			/// Unity stores enum fields as their numeric value, so reordering or inserting members
			/// changes which option saved profile elements select.
			/// </summary>
			LOW,
			ULTRA
		}

		/// <summary>
		/// Retrieves the pixel light count for the specified profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The pixel light count.</returns>
		public int GetPixelLightCountByProfileId(int id)
		{
			foreach (LightProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.PixelLightCount;
				}
			}

			foreach (LightProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.PixelLightCount;
				}
			}

			// 0 when neither the requested id nor defaultProfileId is found.
			return 0;
		}

		/// <summary>
		/// Retrieves the building lights for the specified profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The building lights.</returns>
		public BuildingLights GetBuildingLightsByProfileId(int id)
		{
			foreach (LightProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.BuildingLights;
				}
			}

			foreach (LightProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.BuildingLights;
				}
			}

			// LOW is the fallback when neither the requested nor the default id exists.
			return BuildingLights.LOW;
		}
	}
}
