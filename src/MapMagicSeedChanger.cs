/*
 * Replaces the game controller's MapMagic graph random noise with a new one built from the
 * serialized seed.
 */
using UltimateSurvivalMod;
using UltimateSurvival;
using UnityEngine;

public class MapMagicSeedChanger : MonoBehaviour
{
    public int seed;
    private void ButtonAction()
    {
        UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.graph.random = new Den.Tools.Noise(seed, 16384);
    }
}
