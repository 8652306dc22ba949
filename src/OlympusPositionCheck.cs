/*
 * At start, shifts this object by the position of the singleton's MapMagicObject, making its
 * placement relative to it.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;



    public class OlympusPositionCheck : MonoBehaviour
    {
        private void Start()
        {
            transform.position += MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.position;
        }
    }
