/*
 * Feature subtype with no added members; ConvertibleAccumulatorComponent finds it by type for
 * small accumulators.
 */
using Mirror;
using TechTree.Features;
using UnityEngine;

public class SmallConvertibleAccumulatorFeature : Feature
{
    
}
