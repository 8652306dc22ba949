/*
 * Player trigger zone that keeps itself in the shared PlayerAndSuitParams radiation-area list
 * while its trigger counter is above zero. For a given position it reports a radiation value and
 * damage type, either constant or falling linearly from the center to zero at the sphere radius.
 */
namespace Evlemex.OccupyMars.Radiation
{
	using Evlemex.OccupyMars.Core;
	using UltimateSurvival;
	using UnityEngine;

	public class RadiationArea : PlayerTriggerArea
	{
		[SerializeField]
		private float radiationValueOnCenter = 50;

		[SerializeField]
		private RadiationDamage radiationDamage = RadiationDamage.BLOCKED_BY_SUIT;

		[SerializeField]
		private bool constantRadiation;

		[SerializeField]
		private SphereCollider sphereCollider;

		protected override void OnCounterChangeFrom0()
		{
			base.OnCounterChangeFrom0();
			// The Contains check keeps the shared list free of duplicate entries for this area.
			if (!MonoSingleton<PlayerAndSuitParams>.Instance.RadiationAreas.Contains(this))
			{
				MonoSingleton<PlayerAndSuitParams>.Instance.RadiationAreas.Add(this);
			}
		}

		protected override void OnCounterSetTo0()
		{
			base.OnCounterSetTo0();
			MonoSingleton<PlayerAndSuitParams>.Instance.RadiationAreas.Remove(this);
		}

		public void ResetPlayerRadiation()
		{
			// The exit handling runs only when the counter shows the player inside.
			if (counter != 0)
			{
				OnPLayerTriggerExit();
			}
		}

		public float CalculateRadiation(Transform checkPostion, out RadiationDamage radiationDamage)
		{
			radiationDamage = this.radiationDamage;

			if (constantRadiation)
			{
				return radiationValueOnCenter;
			}

			// Example: a center value of 50, a radius of 10 and a point 4 away give (1 - 0.4) * 50
			// = 30. At or beyond the radius, the clamp gives 0.
			return Mathf.Clamp((1 - Vector3.Distance(transform.position, checkPostion.position) / sphereCollider.radius) * radiationValueOnCenter, 0f, radiationValueOnCenter);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The singleton is checked before removal because it may already be gone during
			// teardown.
			if (MonoSingleton<PlayerAndSuitParams>.Instance)
			{
				MonoSingleton<PlayerAndSuitParams>.Instance.RadiationAreas.Remove(this);
			}
		}
	}
}
