/*
 * A serializable pair of a device id and a distribution value, with an Easy Save ES2Type for it.
 * Write stores the two fields in a fixed order, and Read fills a new or existing instance by
 * reading them back in that same order.
 */
using System;
using UnityEngine;

[Serializable]
public class ConnectingWithDeviceES2
{
    public string deviceID;
    public float distribution;

    /// <summary>
    /// Read at 651 needs this parameterless constructor to create an empty instance to fill.
    /// </summary>
    public ConnectingWithDeviceES2() { }
    public ConnectingWithDeviceES2(string deviceID, float distribution)
    {
        this.deviceID = deviceID;
        this.distribution = distribution;
    }
}

public class ES2UserType_ConnectingWithDeviceES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ConnectingWithDeviceES2 connectingWithDeviceES = (ConnectingWithDeviceES2)obj;
		// This field order must match the reads at 659 and 660.
		writer.Write<string>(connectingWithDeviceES.deviceID);
		writer.Write<float>(connectingWithDeviceES.distribution);
	}

	public override object Read(ES2Reader reader)
	{
		ConnectingWithDeviceES2 connectingWithDeviceES2_V = new ConnectingWithDeviceES2();
		// Creating the object is kept separate from filling it, so the overload below can also
		// load into an existing instance.
		this.Read(reader, connectingWithDeviceES2_V);
		return connectingWithDeviceES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ConnectingWithDeviceES2 connectingWithDeviceES = (ConnectingWithDeviceES2)c;
		connectingWithDeviceES.deviceID = reader.Read<string>();
		connectingWithDeviceES.distribution = reader.Read<float>();
	}

	public ES2UserType_ConnectingWithDeviceES2()
		: base(typeof(ConnectingWithDeviceES2))
	{
	}
}
