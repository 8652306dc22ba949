/*
 * Byte-backed tags for networked value kinds, with Undefined as 0, and random int and float kinds.
 */
using System;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    public enum NetworkValueType : byte
    {
        Undefined,
        Int,
        String,
        Float,
        Vector3,
        Bool,
        RandomInt,
        RandomFloat
    }
}
