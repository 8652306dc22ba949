/*
 * Dynamite stick that goes off when used, or when another explosion centred close enough reaches
 * it. It detaches and plays its explosion effect, then removes itself. In campaign mode removal
 * waits one second, so a player killed by the blast counts toward a death-by-dynamite achievement.
 */
using System.Collections;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.Explosions;

namespace Evlemex.OccupyMars.Tools.Detonating
{
	public class Dynamite : DetonatingItem, IExplosionEffect
    {
		#region Constants
		private const int EXPLOSION_AUDIO_INDEX = 0;
		#endregion

		[Space]
		#region Inspector
		[SerializeField] private ExplosionEffect expEff;
		[SerializeField] private Collider onExpCollider;
		#endregion

		#region Properties
		/// <summary>
		/// Any dynamite may be toggled; the single-item stack check lives in the detonator.
		/// </summary>
		public override bool Interactable
        {
			get
            {
				return true;
            }
        }
		#endregion

		#region Private methods
		/// <summary>
		/// The coroutine runs on this component, so the object must live until the wait ends; the
		/// coroutine then destroys the object itself.
		/// </summary>
		protected IEnumerator CheckPlayerHP(PlayerEventHandler handler)
		{
			yield return new WaitForSeconds(1);
			if (handler.Health.Get() <= 0)
			{
				UltimateSurvivalMod.GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.DynamiteExplosion);
			}
			Destroy(gameObject);
		}

		protected override void OnUse()
        {
			onExpCollider.enabled = false;
			Destroy(onExpCollider.gameObject);

			PickableItemsManager.Remove(pickup);
			// Detached so the effect outlives the Destroy of this object below; its rotation is
			// reset to world-aligned.
			this.expEff.transform.SetNullParent();
			this.expEff.transform.localEulerAngles = Vector3.zero;
			SoundManager.Instance.PlayClip(SoundManager.Instance.envSounds, SoundManager.Instance.clips[EXPLOSION_AUDIO_INDEX]);
			this.expEff.ExplosionInstantatior = FPManager.Instance;
			expEff.gameObject.SetActive(true);
			// Outside campaign there is no achievement check, so the stick is destroyed
			// immediately.
			if (DataManager.Instance.GetMode() == GameMode.Campaign)
				StartCoroutine(CheckPlayerHP(GameController.LocalPlayer));
			else
				Destroy(gameObject);
		}
		#endregion

		#region IExplosionEffect implementation
		/// <summary>
		/// Chain reaction: only blasts centred within half their radius set this stick off, e.g.
		/// radius 8 triggers within 4 units; the detonated check prevents a second trigger.
		/// </summary>
		public void OnExplosion(ExplosionEffect exp, Collider hit)
		{
			if (detonated)
				return;
			if (Vector3.Distance(exp.transform.position, transform.position) < exp.radius * 0.5f)
				Use();
		} 
		#endregion
	}
}
