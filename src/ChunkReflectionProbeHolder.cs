/*
 * Holds a chunk's reflection probe; ChunkReflection adds this to its grandparent object.
 */
using UnityEngine;

public class ChunkReflectionProbeHolder : MonoBehaviour
{
    public ReflectionProbe RefProbe;
}
