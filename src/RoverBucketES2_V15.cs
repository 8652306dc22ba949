/*
 * Save record for a rover bucket; its constructor captures the id, the total and a copy of each
 * per-resource amount, which Load_V15 later reads back.
 */
using GD.MinMaxSlider;
using Evlemex.OccupyMars.SemiTrailer;
using UnityEngine;
using UnityEngine.Networking;

public class RoverBucketES2_V15 : IRoverBucketES2
{
    public int id;
    public int actualRb;
    public int[] mass;

    public RoverBucketES2_V15() { }

    public RoverBucketES2_V15(int id, RoverBucket bucket)
    {
        this.id = id;
        this.actualRb = bucket.ActualRB;
        mass = new int[bucket.CurrAmmount.Length];
        for (int i = 0; i < mass.Length; i++)
        {
            mass[i] = bucket.CurrAmmount[i];
        }
    }

    public int GetID()
    {
        return id;
    }
}
