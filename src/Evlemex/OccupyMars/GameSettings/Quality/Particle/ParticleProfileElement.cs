using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality.Particle
{
	/// <summary>
	/// Represents a profile element for particle quality options.
	/// </summary>
	[System.Serializable]
	public class ParticleProfileElement : BaseQualityOptionProfileElement
	{
		/// <summary>
		/// Left unset, this stays 0, the same as ParticleProfile's last fallback.
		/// </summary>
		[SerializeField] private int raycastBudget = default;

		public int RaycastBudget { get => raycastBudget; }
	}
}
