/*
 * Plain data holder that pairs an array of cable point positions with a length value.
 */
using UnityEngine;

public class CableSystemES2_V1 { 
    public Vector3[] positions;
    public float length;

    public CableSystemES2_V1()
    {
    }

    public CableSystemES2_V1(Vector3[] positions, float length)
    {
        this.positions = positions;
        this.length = length;
    }
}
