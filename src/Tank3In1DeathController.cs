/*
 * Prepares a three-substance tank's UnitVitals before its death runs. Each store at or above a
 * tenth of its capacity turns on natural death, explosion and trash for intentional death. Each
 * store below that drops its explosion entry: methane at index 0, water at 1 and oxygen at 2.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;

/// <summary>
/// Special script for 3 tank in 1
/// </summary>
public class Tank3In1DeathController : MonoBehaviour
{
    public SingleWaterDevice methaneWaterDevice;
    public SingleWaterDevice waterWaterDevice;
    public SingleWaterDevice oxygenWaterDevice;

    public void basicDeathMethod()
    {
        UnitVitals unitVitals = GetComponent<UnitVitals>();
        
        // Entries are removed from index 2 down to 0, so each removal leaves the lower indices
        // unchanged. For example, with oxygen and water both low, indices 2 and then 1 are removed
        // and methane stays at 0.
        if(oxygenWaterDevice.getActualStore() >= 0.1f * oxygenWaterDevice.maxStoreValue)
        {
            unitVitals.naturalDeathOnIntentionalDeath = true;
            unitVitals.explosionOnNaturalDeath = true;
            unitVitals.trashOnIntentionalDeath = true;
        }
        else
        {
            unitVitals.explosionObjects.RemoveAt(2);
        }
        
        if(waterWaterDevice.getActualStore() >= 0.1f * waterWaterDevice.maxStoreValue)
        {
            unitVitals.naturalDeathOnIntentionalDeath = true;
            unitVitals.explosionOnNaturalDeath = true;
            unitVitals.trashOnIntentionalDeath = true;
        }
        else
        {
            unitVitals.explosionObjects.RemoveAt(1);
        }
        
        if(methaneWaterDevice.getActualStore() >= 0.1f * methaneWaterDevice.maxStoreValue)
        {
            unitVitals.naturalDeathOnIntentionalDeath = true;
            unitVitals.explosionOnNaturalDeath = true;
            unitVitals.trashOnIntentionalDeath = true;
        }
        else
        {
            unitVitals.explosionObjects.RemoveAt(0);
        }
        
        unitVitals.basicDeathMethod();
    }
}
