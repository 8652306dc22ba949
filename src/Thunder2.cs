/*
 * A lightning bolt that SetTarget places a given height above a target and FixedUpdate moves
 * straight onto it; its root object is destroyed after a timeout whether or not it hits. On
 * trigger contact it picks an effect by what was hit and, for a player caught outdoors, deals
 * damage and updates achievements.
 */
using System;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class Thunder2 : MonoBehaviour
{
	public void SetTarget(Vector3 _target, float _height = 50f)
	{
		this.StartPoint.position = new Vector3(_target.x, _target.y + _height, _target.z);
		base.transform.position = this.StartPoint.position;
		this.targetPos = _target;
		// With default height 50 and speed 100 the bolt arrives in about 0.5 s, within the 1 s
		// timeout.
		base.Invoke("Disable", this.timeToDisableWithoutHitting);
	}

	private void Disable()
	{
		UnityEngine.Object.Destroy(base.transform.root.gameObject);
	}

    private void OnTriggerEnter(Collider other)
	{
		Debug.Log("Uderzyłem w " + other.transform.name + " par " + transform.parent);

		PlayerEventHandler player = other.transform.root.GetComponent<PlayerEventHandler>();

		UnitVitals unit_vitals = other.transform.GetComponentInParent<UnitVitals>();
		// A UnitVitals with no PlayerEventHandler on the root is treated as a building; without
		// thunderEffects the method returns before scheduling the short destroy.
		if (unit_vitals && player == null)
		{
            // BUILDING BUILD HIT
            if (unit_vitals.thunderEffects == null) { return; }

			ParticleSystem.ShapeModule shape = UnityEngine.Object.Instantiate<GameObject>(this.HitBuildingEffect, other.transform.position, Quaternion.identity).GetComponent<ParticleSystem>().shape;

			shape.shapeType = ParticleSystemShapeType.MeshRenderer;
			// The spawned particles then emit from the building's mesh surface.
			shape.meshRenderer = unit_vitals.thunderEffects;
		}
		else if (player != null )
		{
            GameControllerSecond GC = GameControllerSecond.Instance;
			// Damage applies only when outside, with no weather protection, and outside the area
			// controller's area.
			if (GC.PlayerState1 == UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside && !GC.WeatherSafe && !GC.InsideAreaController.PlayerInArea())
			{
				player.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-25f), EntityEventHandler.DamageType.Electrocution, true);
				UnityEngine.Object.Instantiate<GameObject>(this.HitPlayerEffect, other.transform.position, Quaternion.identity);

                // THUNDERSTRUCK
                GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_THUNDERSTRUCK);

                if (player.Health.Get() <= 0) GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.Thunder);
            }
		}
        else
        {
            UnityEngine.Object.Instantiate<GameObject>(this.HitPlayerEffect, other.transform.position, Quaternion.identity);
        }
		base.Invoke("Disable", this.timeToDisableAfterHitting);
	}

	private void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the bolt moves speedOfBolt
		// units per second.
		float step = this.speedOfBolt * Time.deltaTime;
		base.transform.position = Vector3.MoveTowards(base.transform.position, this.targetPos, step);
	}

	public Transform StartPoint;

	public GameObject HitBuildingEffect;

	public GameObject HitPlayerEffect;

	[SerializeField]
	private float speedOfBolt = 100f;

	[SerializeField]
	private float timeToDisableWithoutHitting = 1f;

	[SerializeField]
	private float timeToDisableAfterHitting = 0.1f;

	private Vector3 targetPos;
}
