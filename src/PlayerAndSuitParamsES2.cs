/*
 * Copies the player's vitals, suit energy and flashlight state, radiation, oxygen, auto-change
 * unlocks, night vision, hotbar selection and game state into plain public fields, so they can be
 * held and restored apart from the live objects.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

public class PlayerAndSuitParamsES2
{
	public float stamina;
	public float hunger;
	public float thirst;
	public float hp;
	public bool isCrouch;
	public float suitEnergy;
	public float radiation;

	public float suitMaxEnergy;

	public bool flashLightEnabled;

	public int hotbarItemEq;

	public int playerState;

	public float oxygen;

	public bool autoChangeBatteryUnlocked;

	public float maxOxygen;

	public bool autoChangeOxygenUnlocked;

	public bool autoChangeWaterUnlocked;

	public float thirstDeplationMultiplayer;

	public bool nightVisionEnabled;

	/// <summary>
	/// Leaves every field at its default of zero or false.
	/// </summary>
	public PlayerAndSuitParamsES2 ()
	{
	}

	/// <summary>
	/// Reads each value once at construction time, so later changes to the player or suit do not
	/// reach this object. The player object must carry a PlayerVitals component, because its water
	/// unlock and thirst multiplier are read from it without a null check.
	/// </summary>
	public PlayerAndSuitParamsES2 (PlayerEventHandler player, PlayerAndSuitParams suitParams){
		stamina = player.Stamina.Get ();
		hunger = player.Hunger.Get ();
		thirst = player.Thirst.Get ();
		hp = player.Health.Get ();
		isCrouch = player.Crouch.Active;
		suitMaxEnergy = suitParams.maxEnergy;
		suitEnergy = suitParams.energy.Get ();
		flashLightEnabled = suitParams.flashlight.gameObject.activeSelf;
		radiation = suitParams.radiation.Get();
		hotbarItemEq = GameControllerSecond.hotbar.getIndexOfSelected();
		// The player state enum is stored as its integer value.
		playerState = (int)GameControllerSecond.Instance.PlayerState1;
		oxygen = UltimateSurvival.MonoSingleton<PlayerOxygenUsage>.Instance.GetCurrentOxygenValue ();
		autoChangeBatteryUnlocked = suitParams.AutoChangeUnlocked;
		maxOxygen = UltimateSurvival.MonoSingleton<PlayerOxygenUsage>.Instance.GetMaxOxygenValue ();
		autoChangeOxygenUnlocked = UltimateSurvival.MonoSingleton<PlayerOxygenUsage>.Instance.AutoChangeUnlocked;
		nightVisionEnabled = suitParams.NightVisionIsActive;
		var vitalsComponent = player.GetComponent<UltimateSurvival.PlayerVitals>();
		autoChangeWaterUnlocked = vitalsComponent.AutoChangeWaterUnlocked;
		thirstDeplationMultiplayer = vitalsComponent.ThirstDeplationMultiplayer;
	}


	
}
