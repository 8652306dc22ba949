public class ConnectingWithDeviceES2
{
    public string deviceID;
    public float distribution;

    /// <summary>
    /// The parameterless constructor lets Easy Save create an instance when loading.
    /// </summary>
    public ConnectingWithDeviceES2() { }
    public ConnectingWithDeviceES2(string deviceID, float distribution)
    {
        this.deviceID = deviceID;
        this.distribution = distribution;
    }
}
