/*
 * Applies damage when a trigger on the rover overlaps something that has vitals. OnTriggerEnter
 * resolves the target's GenericVitals, trying a search-source component before a directly attached
 * one. onRoverHit then scales the damage by the rigidbody's velocity at the other collider's
 * position. Players are damaged by that speed divided by healthModifier, ragdolled and credited
 * with achievements; other entities lose that speed times 20 when it is above 4.
 */
using PELLANOR.VehiclePhysics2;
using Evlemex.OccupyMars.Rover;
using UltimateSurvival;
using UnityEngine;

public class RoverDrivingCollider : MonoBehaviour
{
	[SerializeField]
	private Rigidbody rigidbody;

	[SerializeField]
	private VehicleController vehicleController;

	[SerializeField]
	private float forceModifier = 12f;

	[SerializeField]
	private float healthModifier = 1f;

	private void Awake()
	{
		if (vehicleController == null)
		{
			// If this field is not assigned, the controller is taken from the rigidbody's object;
			// onRoverHit dereferences it without a null check.
			vehicleController = rigidbody.GetComponent<VehicleController>();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (TryGetVitals(other, out var vitals))
		{
			onRoverHit(other, vitals);
		}
	}

	private bool TryGetVitals(Collider other, out GenericVitals vitals)
	{
		vitals = null;
		// While DataManager.isLoadData is set, overlaps deal no damage.
		if (DataManager.isLoadData)
		{
			return false;
		}
		// An active ignore marker blocks the hit even when vitals exist.
		if (other.TryGetComponent<RoverDrivingColliderIgnore>(out var ignore) && ignore.IsActive)
		{
			return false;
		}
		if (other.TryGetComponent<RoverDrivingColliderVitalsSearchSource>(out var searchSource) && searchSource.TrySearchForVitals(out vitals))
		{
			return true;
		}
		if (other.TryGetComponent<GenericVitals>(out vitals))
		{
			return true;
		}
		return false;
	}

	public void onRoverHit(Collider collider, GenericVitals genericVitals)
	{
		if (!genericVitals)
		{
			return;
		}
		// A rover whose controller is not awake deals no damage.
		if (!vehicleController.IsAwake)
		{
			return;
		}
		float magnitude = rigidbody.GetPointVelocity(collider.transform.position).magnitude;
		// Point velocity includes spin, so a turning rover can register a hit without moving
		// forward.
		if (magnitude == 0f)
		{
			return;
		}
		if (genericVitals.GetComponent<PlayerVitals>() != null)
		{
			if (MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger())
			{
				return;
			}
			// A squared speed of 0.04 equals 0.2 units per second of linear velocity; below that,
			// players are not harmed.
			if (rigidbody.velocity.sqrMagnitude > 0.04f)
			{
				Debug.Log(string.Format("{0} PLAYER HIT, RB sqr magnitude: {1}, magni: {2}", gameObject.name, rigidbody.velocity.sqrMagnitude, magnitude));
				// Example: a point speed of 5 with healthModifier 1 removes 5 health.
				genericVitals.Entity.ChangeHealth.Try(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-magnitude / healthModifier, null, default(Vector3), default(Vector3), 0f), EntityEventHandler.DamageType.Natural, true);
				Vector3 hitPoint = collider.transform.TransformPoint(collider.transform.position);
				MonoSingleton<PlayerRagdollController>.Instance.OnCrashRagdoll(rigidbody.GetRelativePointVelocity(hitPoint.normalized / forceModifier));
				UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_DRIVERS_LICENSE);
				if (genericVitals.Entity.Health.Get() <= 0f)
				{
					UltimateSurvivalMod.GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.rideRover);
				}
			}
		}
		else if (magnitude > 4f)
		{
			if (collider.name.StartsWith("Wheel") || collider.name.StartsWith("Rim"))
			{
				return;
			}
			// Example: a point speed of 5 removes 100 health.
			genericVitals.Entity.ChangeHealth.Try(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-magnitude * 20f, null, default(Vector3), default(Vector3), 0f), EntityEventHandler.DamageType.Natural, true);
		}
	}
}
