/*
 * Looks up a raycast budget by profile ID in the serialized elements, falling back to the default
 * profile's entry and then to 0.
 */
namespace Evlemex.OccupyMars.GameSettings.Quality.Particle
{
	/// <summary>
	/// This class represents a profile for particle quality options.
	/// </summary>
	[System.Serializable]
	public class ParticleProfile : BaseQualityOptionProfile<ParticleProfileElement>
	{
		public int GetRaycastBudgetByProfileId(int id)
		{
			foreach (ParticleProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.RaycastBudget;
				}
			}

			// Reached only when no element has the requested id; the first element matching
			// defaultProfileId wins.
			foreach (ParticleProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.RaycastBudget;
				}
			}

			return 0;
		}
	}
}
