using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Shadow
{
	/// <summary>
	/// Represents a profile element for shadow resolution in the game settings quality options.
	/// </summary>
	[System.Serializable]
	public class ShadowResolutionProfileElement : BaseQualityOptionProfileElement
	{
		/// <summary>
		/// Read by the ShadowResolutionProfile lookups; left unset, each field keeps its enum's
		/// default member.
		/// </summary>
		[SerializeField] private ShadowResolution shadowResolution = default;
		[SerializeField] private ShadowmaskMode shadowmaskMode = default;

		public ShadowResolution ShadowResolution { get => shadowResolution; }
		public ShadowmaskMode ShadowmaskMode { get => shadowmaskMode; }
	}
}
