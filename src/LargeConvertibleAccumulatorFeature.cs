/*
 * Feature subtype with no added members; ConvertibleAccumulatorComponent finds it by type for
 * large accumulators.
 */
using Mirror;
using TechTree.Features;
using UnityEngine;

public class LargeConvertibleAccumulatorFeature : Feature
{
    
}
