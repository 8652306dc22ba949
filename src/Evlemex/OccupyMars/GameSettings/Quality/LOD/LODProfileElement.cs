using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.LOD
{
	/// <summary>
	/// Represents a profile element for LOD quality options.
	/// </summary>
	[System.Serializable]
	public class LODProfileElement : BaseQualityOptionProfileElement
	{
		/// <summary>
		/// Bias is fractional, so it is a float, while the pixel error stays an int.
		/// </summary>
		[SerializeField] private float bias = default;
		[SerializeField] private int terrainPixelError = default;

		public float Bias { get => bias; }
		public int TerrainPixelError { get => terrainPixelError; }
	}
}
