/*
 * Stores greenhouse bonus values; each enable method overwrites its field with a fixed value
 * instead of adding to it.
 */
using UnityEngine;

public class FeatureGreenhouse : MonoBehaviour
{
    public float witheringBonus = 1f;
    public float seedMachineBonus = 0;
    public void enableSeedMachineBonus() {
        seedMachineBonus = 0.20f;
    }
    public void enableWitheringBonus() {
        witheringBonus = 0.85f;
    }

}
