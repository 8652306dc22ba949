/*
 * Holds unlock flags for electricity upgrades and a battery storage multiplier, and raises an
 * event when each battery bonus is unlocked.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class FeatureElectricity : SerializedMonoBehaviour {
    public delegate void BatteryFeatureEvent();

    public event BatteryFeatureEvent OnBatteryBonusUnlock;
    public bool batteryBonus = false;
    public bool quadBatteryBonus = false;
    private bool isBoardDurabilityUpgradeUnlocked = false;
    public bool IsBoardDurabilityUpgradeUnlocked => isBoardDurabilityUpgradeUnlocked;
    public float BatteryStorageMultiplayer { get { return batteryStorageMultiplayer; } }
    [SerializeField] Dictionary<int, float> industrialEnergyStorageLevels = new Dictionary<int, float>();
    private float batteryStorageMultiplayer = 1;
    [ContextMenu("test")]
    public void UnlockBatteryBonus(int level) {
        batteryBonus = true;
        float result = 100;
        // A level missing from industrialEnergyStorageLevels falls back to 100, so the multiplier
        // is 1; a stored 150 gives 1.5.
        if (industrialEnergyStorageLevels != null && industrialEnergyStorageLevels.TryGetValue(level, out float stored)) result = stored;
        batteryStorageMultiplayer = result/100;
        // The event fires after the multiplier is updated, so listeners read the new value.
        OnBatteryBonusUnlock?.Invoke();
    }
    public event BatteryFeatureEvent OnQuadBatteryBonusUnlock;
    public void UnlockQuadBBatteryBonus() {
        quadBatteryBonus = true;
        OnQuadBatteryBonusUnlock?.Invoke();
    }

    /// <summary>
    /// Unlike the battery unlocks, this raises no event.
    /// </summary>
    public void UnlockBoardDurabilityBonus() {
        isBoardDurabilityUpgradeUnlocked = true;
    }
}
