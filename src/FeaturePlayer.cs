/*
 * Applies suit and player upgrades to the PlayerOxygenUsage and PlayerAndSuitParams singletons,
 * reading per-level amounts from serialized dictionaries keyed by level.
 */
using System.Collections.Generic;
using Dreamteck.Splines;
using Sirenix.OdinInspector;
using UltimateSurvival;
using UnityEngine;

public class FeaturePlayer : SerializedMonoBehaviour
{
    #region FIELDS
    [SerializeField] private Dictionary<int, float> lowerOxygenFeatureLevel = new Dictionary<int, float>();
    [SerializeField] private Dictionary<int, float> moreEffectiveSuitBatteryFeatureLevel = new Dictionary<int, float>();

    [SerializeField] private float newBatteryUsage = 100f;
    #endregion
    public void UnlockLowerOxygenUsage(int level)
    {
        float maxOxygenIncrease = 0;

        // A level missing from the dictionary, or a null dictionary, leaves the increase at 0.
        lowerOxygenFeatureLevel?.TryGetValue(level, out maxOxygenIncrease);
        
        MonoSingleton<PlayerOxygenUsage>.Instance.IncreaseMaxOxygen(maxOxygenIncrease);
    }

    public void UnlockMoreEffectiveSuitBattery(int level)
    {
        float percentageAmounPlus = 0;
        float amountInWatts = 0;
        
        moreEffectiveSuitBatteryFeatureLevel?.TryGetValue(level, out percentageAmounPlus);
        
        // The value is a percent of the current max energy: 20 at this level with maxEnergy 500
        // gives 500 × 0.2 = 100 watts.
        amountInWatts =  MonoSingleton<PlayerAndSuitParams>.Instance.maxEnergy * (percentageAmounPlus / 100);
        
        MonoSingleton<PlayerAndSuitParams>.Instance.IncreaseMaxEnergy(amountInWatts);
    }

    public void UnlockSuitEnergySaver()
    {
        // Turns the percent into a factor: the default 100 gives 1.0, and 50 gives 0.5.
        MonoSingleton<PlayerAndSuitParams>.Instance.ChangeBatteryUsageMultiplayer(newBatteryUsage / 100f);
    }

    public void UnlockNigthVision()
    {
        MonoSingleton<PlayerAndSuitParams>.Instance.NightVisionUnlocked = true;
    }
}
