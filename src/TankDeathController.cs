/*
 * Readies a single tank's UnitVitals before death. By substance, it chooses the water, methane or
 * oxygen explosion effect, and any other substance uses no replacement. Filling the first
 * explosion slot and setting the death flags both depend on the store holding at least a tenth of
 * capacity. The exploded meshes then take the material of the device's first material-change
 * renderer, and UnitVitals.basicDeathMethod finishes the death.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Explosions;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Special script if the water tank has more than one water explosion prefabs
/// </summary>
public class TankDeathController : MonoBehaviour
{  
    public SingleWaterDevice waterDevice;
    public ExplosionEffect waterExEffect;
    [SerializeField] protected ExplosionEffect oxygenExEffect;
    [SerializeField] protected ExplosionEffect methnaeExEffect;
    [SerializeField] private List<MeshRenderer> explodedMeshes = new List<MeshRenderer>();

    public void basicDeathMethod()
    {
        UnitVitals unitVitals = GetComponent<UnitVitals>();
        
        if(waterDevice.substanceType == SubstanceType.Water)
        {
            CheckStoreAndChangeExposionInvokesAndEffect(unitVitals, waterExEffect);
        }
        else if(waterDevice.substanceType == SubstanceType.Methane)
        {
            CheckStoreAndChangeExposionInvokesAndEffect(unitVitals, methnaeExEffect);
        }
        else if (waterDevice.substanceType == SubstanceType.Oxygen)
        {
            CheckStoreAndChangeExposionInvokesAndEffect(unitVitals, oxygenExEffect);
        }
        else
        {
            CheckStoreAndChangeExposionInvokes(unitVitals);
        }    

        // Skipped when the device lists no renderers, which leaves the exploded meshes' materials
        // as they are.
        if (waterDevice.objsToChangeMat.Count > 0)
        {
            Material material = waterDevice.objsToChangeMat[0].material;
            ChangeMaterialInExplodedMeshes(material);
        }

        unitVitals.basicDeathMethod();
    }
    
    protected void CheckStoreAndChangeExposionInvokesAndEffect(UnitVitals unitVitals, ExplosionEffect expEffect)
    {
        // Example: with maxStoreValue 200, the store needs 20 or more; below that, nothing on
        // UnitVitals changes.
        if (waterDevice.getActualStore() >= 0.1f * waterDevice.maxStoreValue)
        {
            // The effect replaces slot 0 only when the device allows substance or explosion-effect
            // changes; otherwise the configured explosion stays.
            if(waterDevice.canChangeSubstance || waterDevice.canChangeExplosionEff)
            {
                unitVitals.explosionObjects[0] = expEffect;
            }
            unitVitals.naturalDeathOnIntentionalDeath = true;
            unitVitals.explosionOnNaturalDeath = true;
            unitVitals.trashOnIntentionalDeath = true;
        }
    }
    
    protected void CheckStoreAndChangeExposionInvokes(UnitVitals unitVitals)
    {
        if (waterDevice.getActualStore() >= 0.1f * waterDevice.maxStoreValue)
        {
            unitVitals.naturalDeathOnIntentionalDeath = true;
            unitVitals.explosionOnNaturalDeath = true;
            unitVitals.trashOnIntentionalDeath = true;
        }
    }
    
    private void ChangeMaterialInExplodedMeshes(Material material)
    {
        foreach (MeshRenderer explodedMesh in explodedMeshes)
        {
            // Every exploded mesh receives the same Material object.
            explodedMesh.material = material;
        }
    }
}
