/*
 * Holds the airlock's audio sources, which animator state behaviours pick by index.
 */
using UnityEngine;

public class AirLockSoundObjects : MonoBehaviour
{
    public AudioSource[] audioSourceObject;
}
