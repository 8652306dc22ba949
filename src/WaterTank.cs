/*
 * Holds one public integer setting, maxWater, with no behavior.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class WaterTank : MonoBehaviour
{
    public int maxWater;
}
