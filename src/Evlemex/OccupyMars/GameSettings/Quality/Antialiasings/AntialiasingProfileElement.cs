/*
 * Serializable data row pairing an antialiasing setter mode with an integer quality-setting
 * antialiasing value, which AntialiasingProfile looks up by profile ID.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Antialiasings
{
	/// <summary>
	/// Represents a profile element for antialiasing quality options.
	/// </summary>
	[System.Serializable]
	public class AntialiasingProfileElement : BaseQualityOptionProfileElement
	{
		[SerializeField] private AntialiasingSetter.AntialiasingSetterMode antialiasingSetterMode = default;
		/// <summary>
		/// Returned as-is by GetQualitySettingAntialiasingByProfileId.
		/// </summary>
		[SerializeField] private int qualitySettingAntialiasing = default;

		public AntialiasingSetter.AntialiasingSetterMode AntialiasingSetterMode { get => antialiasingSetterMode; }
		public int QualitySettingAntialiasing { get => qualitySettingAntialiasing; }
	}
}
