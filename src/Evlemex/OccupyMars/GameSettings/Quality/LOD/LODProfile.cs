namespace Evlemex.OccupyMars.GameSettings.Quality.LOD
{
	/// <summary>
	/// This class represents a profile for LOD (Level of Detail) quality options.
	/// </summary>
	[System.Serializable]
	public class LODProfile : BaseQualityOptionProfile<LODProfileElement>
	{
		/// <summary>
		/// Gets the bias value based on the specified profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The bias value.</returns>
		public float GetBiasByProfileId(int id)
		{
			// The first element with the id wins, so a duplicate id hides any later element that
			// carries it.
			foreach (LODProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.Bias;
				}
			}

			foreach (LODProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.Bias;
				}
			}

			// 0 only when neither the requested nor the default id is present.
			return 0;
		}

		/// <summary>
		/// Gets the terrain pixel error value based on the specified profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The terrain pixel error value.</returns>
		public int GetTerrainPixelErrorByProfileId(int id)
		{
			foreach (LODProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.TerrainPixelError;
				}
			}

			foreach (LODProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.TerrainPixelError;
				}
			}

			// Same search order as GetBiasByProfileId; 0 when neither id is found.
			return 0;
		}
	}
}
