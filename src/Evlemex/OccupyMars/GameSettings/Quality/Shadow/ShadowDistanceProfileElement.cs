using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Shadow
{
	/// <summary>
	/// Represents a profile element for shadow distance in the game settings quality options.
	/// </summary>
	[System.Serializable]
	public class ShadowDistanceProfileElement : BaseQualityOptionProfileElement
	{
		/// <summary>
		/// Both values are set per profile in the inspector and stay 0 when left unset.
		/// </summary>
		[SerializeField] private int distance = default;
		[SerializeField] private int nearPlaneOffset = default;

		public int Distance { get => distance; }
		public int NearPlaneOffset { get => nearPlaneOffset; }
	}
}
