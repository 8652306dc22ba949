using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Antialiasings
{
	/// <summary>
	/// This class represents a profile for antialiasing quality options.
	/// </summary>
	[System.Serializable]
	public class AntialiasingProfile : BaseQualityOptionProfile<AntialiasingProfileElement>
	{
		/// <summary>
		/// Same search order as the other profiles: exact id, then defaultProfileId, then Disable.
		/// </summary>
		public AntialiasingSetter.AntialiasingSetterMode GetAntialiasingSetterModeByProfileId(int id)
		{
			foreach (AntialiasingProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.AntialiasingSetterMode;
				}
			}

			foreach (AntialiasingProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.AntialiasingSetterMode;
				}
			}

			return AntialiasingSetter.AntialiasingSetterMode.Disable;
		}

		/// <summary>
		/// Gets the quality setting antialiasing value by profile ID.
		/// </summary>
		/// <param name="id">The profile ID.</param>
		/// <returns>The quality setting antialiasing value.</returns>
		public int GetQualitySettingAntialiasingByProfileId(int id)
		{
			// The first element with a matching Id wins.
			foreach (AntialiasingProfileElement profileElement in elements)
			{
				if (profileElement.Id == id)
				{
					return profileElement.QualitySettingAntialiasing;
				}
			}

			foreach (AntialiasingProfileElement profileElement in elements)
			{
				if (profileElement.Id == defaultProfileId)
				{
					return profileElement.QualitySettingAntialiasing;
				}
			}

			// 0 when neither the requested nor the default id is present in elements.
			return 0;
		}
	}
}
