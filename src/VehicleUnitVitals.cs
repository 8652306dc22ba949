/*
 * Vehicle vitals that read driving ability and battery level from the LightVehicleEnabler found
 * through the reference holder, and raise a single explosion warning with an alert sound when
 * health falls low from intentional damage.
 */
using UnityEngine;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

public class VehicleUnitVitals : UnitVitals, ILightVehicleReference
{
	[SerializeField] private LightVehicleReferencesHolder _lightVehicleReferenceHolder;

	private LightVehicleEnabler _enabler;

	public LightVehicleReferencesHolder LightVehicleReferenceHolder
	{
		get => _lightVehicleReferenceHolder;
		set => _lightVehicleReferenceHolder = value;
	}

	public override void Start()
	{
		base.Start();
		Entity.Health.AddChangeListener(WarningVehicleHPCheck);
	}

	/// <summary>
	/// Fetched from the holder on first use and cached; it is fetched again while the cached value
	/// is null.
	/// </summary>
	private LightVehicleEnabler Enabler
	{
		get
		{
			if (_enabler == null)
				_enabler = LightVehicleReferenceHolder.GetReference<LightVehicleEnabler>();
			return _enabler;
		}
	}

	public bool CanDrive()
	{
		if (Enabler.GetBatteryController() == null)
			throw new System.Exception("baseVehicleEnabler.GetBatteryController() cannot be null");
		return Enabler.GetBatteryController().CanDrive();
	}

	public float GetBatteryLevel()
	{
		if (Enabler.GetBatteryController() == null)
			throw new System.Exception("baseVehicleEnabler.GetBatteryController() cannot be null");
		// Battery level as a fraction of MaxBatteryWorkingTime; for example 300 of 600 gives 0.5.
		return Enabler.GetBatteryController().GetBatteryLevel() / Enabler.GetBatteryController().MaxBatteryWorkingTime;
	}

	public void WarningVehicleHPCheck()
    {
		// Health at or below 200 from any damage type other than Intentional does nothing; once
		// the warning fires, the listener removes itself, so it fires at most once after Start.
		if(Entity.Health.Get() <= 200f && Entity.damageType == EntityEventHandler.DamageType.Intentional)
        {
			MonoSingleton<NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.WarningExplosion), Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert, false);
			MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[16], 0f);
			Entity.Health.RemoveChangeListener(WarningVehicleHPCheck);
        }
    }
}
