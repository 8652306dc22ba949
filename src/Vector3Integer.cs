/*
 * Serializable mutable holder for integer x, y, z values, built empty or from three values.
 */
using System;

[Serializable]
public sealed class Vector3Integer
{
    public int x { get; set; }
    public int y { get; set; }
    public int z { get; set; }

    public Vector3Integer() {}

    public Vector3Integer(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
