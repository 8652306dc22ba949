/*
 * Feature subtype that adds no members; all its behaviour comes from Feature.
 */
using Mirror;
using TechTree.Features;
using UnityEngine;

public class RadioBaseControllFeature : Feature
{
    
}
