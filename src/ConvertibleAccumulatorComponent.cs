/*
 * Applies a convertible-accumulator tech upgrade to a battery once the matching feature is
 * learned. Start uses the serialized accumulator type to pick either the Large or the Small
 * feature from the game controller's feature list. If that feature is already learned, Start
 * applies the upgrade at once; otherwise it subscribes to the feature's unlock event, and
 * OnDestroy removes that subscription. ChangeMaxAccumulatorPower sends the feature's multiplier to
 * the battery rack, or to the vehicle's battery controller when no rack is set.
 * ChangeMaxAccumulatorPowerOnSpawn can run before Start, so it looks the feature up itself when
 * needed, and it shares the alreadyUnlocked flag with the other path.
 */
using Evlemex.OccupyMars.Buildings.BatteryRack;
using TechTree.Features;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ConvertibleAccumulatorComponent : MonoBehaviour
{
    #region FIELDS
    [SerializeField] private BatteryRack batteryRack;
    [SerializeField] private BaseVehicleEnabler baseVehicleEnabler;
    [SerializeField] private AccumulatorType accumulatorType;
    private Feature convertibleAccumulatorFeature;
    /// <summary>
    /// Set by whichever apply path runs first, so the multiplier is applied once, e.g. when the
    /// spawn path runs and the unlock event fires later.
    /// </summary>
    private bool alreadyUnlocked;
    #endregion
    private enum AccumulatorType
    {
        LargeAccumulator,
        SmallAccumulator
    }

    private void Start()
    {
        if (accumulatorType == AccumulatorType.LargeAccumulator)
        {
            convertibleAccumulatorFeature = 
                MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<LargeConvertibleAccumulatorFeature>();
        }
        else
        {
            convertibleAccumulatorFeature =
                MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<SmallConvertibleAccumulatorFeature>();
        }
        
        if (convertibleAccumulatorFeature.WasLearned)
        {
            ChangeMaxAccumulatorPower();
        }
        else
        {
            convertibleAccumulatorFeature.OnFeatureUnlocked += ChangeMaxAccumulatorPower;
        }
    }

    private void OnDestroy()
    {
        // Null if Start never ran and the spawn path was not called either.
        if (convertibleAccumulatorFeature != null)
        {
            convertibleAccumulatorFeature.OnFeatureUnlocked -= ChangeMaxAccumulatorPower;
        }
    }

    private void ChangeMaxAccumulatorPower()
    {
        if (alreadyUnlocked)
        {
            return;
        }
        
        alreadyUnlocked = true;
        
        // Unity's bool test on the rack: an unassigned or destroyed rack sends the upgrade to the
        // vehicle's battery controller instead.
        if (!batteryRack)
        {
            baseVehicleEnabler.GetBatteryController().AccumulatorUpgradeUnlocked(convertibleAccumulatorFeature.CalculateMultiplayer());
            
        }
        else
        {
            batteryRack.AccumulatorUpgradeUnlocked(convertibleAccumulatorFeature.CalculateMultiplayer());
        }
    }

    public void ChangeMaxAccumulatorPowerOnSpawn()
    {
        if (convertibleAccumulatorFeature == null)
        {
            if (accumulatorType == AccumulatorType.LargeAccumulator)
            {
                convertibleAccumulatorFeature = 
                    MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<LargeConvertibleAccumulatorFeature>();
            }
            else
            {
                convertibleAccumulatorFeature =
                    MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<SmallConvertibleAccumulatorFeature>();
            }
        }
        
        // Unlike ChangeMaxAccumulatorPower, this path always goes through baseVehicleEnabler, so
        // that reference must be set even when a rack is assigned.
        if (convertibleAccumulatorFeature.WasLearned && !alreadyUnlocked)
        {
            baseVehicleEnabler.GetBatteryController().AccumulatorUpgradeUnlocked(convertibleAccumulatorFeature.CalculateMultiplayer());
            alreadyUnlocked = true;
        }
    }
}
