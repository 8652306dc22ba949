using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Light
{
	/// <summary>
	/// Represents a profile element for light quality options.
	/// </summary>
	[System.Serializable]
	public class LightProfileElement : BaseQualityOptionProfileElement
	{
		[SerializeField] private int pixelLightCount = default;
		/// <summary>
		/// Left unset, this is LOW, the first member of LightProfile.BuildingLights.
		/// </summary>
		[SerializeField] private LightProfile.BuildingLights buildingLights = default;

		public int PixelLightCount { get => pixelLightCount; }
		public LightProfile.BuildingLights BuildingLights { get => buildingLights; }
	}
}
