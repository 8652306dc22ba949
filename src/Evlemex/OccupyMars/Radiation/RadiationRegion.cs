/*
 * Fixed-value radiation region that gives callers its value and damage type. On request it adds
 * itself to, or removes itself from, the shared PlayerAndSuitParams region list. Setting the
 * blocking flag makes it report zero radiation.
 */
namespace Evlemex.OccupyMars.Radiation
{
	using UltimateSurvival;
	using UnityEngine;

	public class RadiationRegion : MonoBehaviour, IRadiationRegion
	{
		[SerializeField]
		protected RadiationDamage radiationDamageType = RadiationDamage.BLOCKED_BY_INSIDE_STATE;

		[SerializeField]
		protected float radiationValue = -115;

		[SerializeField]
		protected bool radiationUseBlocked;

		public float GetRadiation()
		{
			if (!radiationUseBlocked)
			{
				return radiationValue;
			}

			return 0;
		}

		public RadiationDamage GetRadiationType()
		{
			return radiationDamageType;
		}

		public void AssignRegion()
		{
			// The guarded add means repeated AssignRegion calls leave a single entry.
			if (!MonoSingleton<PlayerAndSuitParams>.Instance.RadiationRegions.Contains(this))
			{
				MonoSingleton<PlayerAndSuitParams>.Instance.RadiationRegions.Add(this);
			}
		}

		public void UnAssignRegion()
		{
			MonoSingleton<PlayerAndSuitParams>.Instance.RadiationRegions.Remove(this);
		}
	}
}
