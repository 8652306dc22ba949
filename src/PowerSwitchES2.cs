/*
 * Plain data holders for a power switch, a power container and a container in/out link. Each has a
 * parameterless constructor and one that sets every field.
 */
using UnityEngine;

public class PowerSwitchES2
{

    /// <summary>
    /// The full constructor stores the caller's array reference, so later changes to that array
    /// show up here. The parameterless constructor leaves it null.
    /// </summary>
    public float[] powerDistribution;

    public PowerSwitchES2()
    {
    }

    public PowerSwitchES2(float[] powerDistribution)
    {
        this.powerDistribution = powerDistribution;
    }


}

/// <summary>
/// Adds capacity, current charge and output value to the switch's distribution array.
/// </summary>
public class PowerContainerES2 : PowerSwitchES2
{

    public float maxPower;
    public float currPower;
    public float valuePowerOut;

    public PowerContainerES2() : base()
    {
    }

    public PowerContainerES2(float[] powerDistribution, float maxPower, float currPower, float valuePowerOut) : base(powerDistribution)
    {
        this.maxPower = maxPower;
        this.currPower = currPower;
        this.valuePowerOut = valuePowerOut;
    }

}

/// <summary>
/// Not derived from the switch types; it links a container ID and a socket ID to a distribution
/// value and an inOrOut flag.
/// </summary>
public class PowerContainerInOutES2
{

    public string containerID;
    public float distribution;
    public int inOrOut;
    public int socketId;

    public PowerContainerInOutES2()
    {
    }


    public PowerContainerInOutES2(string containerID, float distribution, int inOrOut, int socketId)
    {
        this.containerID = containerID;
        this.distribution = distribution;
        this.inOrOut = inOrOut;
        this.socketId = socketId;
    }


}
