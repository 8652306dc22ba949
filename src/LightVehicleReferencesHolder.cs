/*
 * Looks up one component of a requested type among the components listed on a vehicle prefab, so
 * other code can fetch vehicle parts by type. Both public overloads share one scan. The short form
 * throws when nothing matches, while the long form can report a missing match through
 * referenceFound instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LightVehicleReferencesHolder : MonoBehaviour
{
    public List<Component> internalVehicleReferences;

    public T GetReference<T>() where T : ILightVehicleReference
    {
        return GetReferenceCore<T>(false, out _);
    }

    public T GetReference<T>(bool nullExpected, out bool referenceFound) where T : ILightVehicleReference
    {
        return GetReferenceCore<T>(nullExpected, out referenceFound);
    }

    private T GetReferenceCore<T>(bool nullExpected, out bool referenceFound) where T : ILightVehicleReference
    {
        var referenceCount = 0;
        T foundValue = default;

        foreach (var reference in internalVehicleReferences)
        {
            if(!(reference is T)) continue;

            // The double cast through object lets a Component be converted to the generic type
            // parameter.
            foundValue = (T)(object)reference;
            referenceCount++;

            // A second match throws at once, so duplicates fail even when nullExpected is true.
            if (referenceCount > 1)
            {
                throw new Exception($"Having more than one instance of {reference.GetType()} is not allowed in the same light vehicle prefab.");
            }
        }

        referenceFound = referenceCount == 1;
        
        if (referenceCount == 0 && !nullExpected)
        {
            throw new Exception("Instance of " + typeof(T) + " cannot be found in this light vehicle prefab. " +
                                       "You may need to check if LightVehicleReferenceHolder references are updated in prefab mode.");
        }

        return foundValue;
    }
}
