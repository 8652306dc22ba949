/*
 * Holds the wind manager's ratios, weather flags and interval counter, and writes and reads them
 * with ES2 in one fixed order.
 */
using UnityEngine;

[System.Serializable]
public class WindManagerES2 : SaveObject
{
    public float windRatio;
    public float initialWindRatio;
    public float heavyWindRatio;
    public bool windyWeatherIncoming;
    public bool slowDownWindAfterWindyWeather;
    /// <summary>
    /// The only int field; the serializer reads it last with Read&lt;int&gt;.
    /// </summary>
    public int tenMinutesIntervals;
}

public class ES2UserType_WindManagerES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        WindManagerES2 data = (WindManagerES2)obj;
        writer.Write(data.windRatio);
        writer.Write(data.initialWindRatio);
        writer.Write(data.heavyWindRatio);
        writer.Write(data.windyWeatherIncoming);
        writer.Write(data.slowDownWindAfterWindyWeather);
        writer.Write(data.tenMinutesIntervals);
    }
    public override object Read(ES2Reader reader)
    {
        WindManagerES2 data = new WindManagerES2();
        Read(reader, data);
        return data;
    }
    /// <summary>
    /// Three floats, two bools and one int, read in the order Write stores them; a change to either
    /// side must be made to both.
    /// </summary>
    public override void Read(ES2Reader reader, object c)
    {
        WindManagerES2 data = (WindManagerES2)c;

        data.windRatio = reader.Read<float>();
        data.initialWindRatio = reader.Read<float>();
        data.heavyWindRatio = reader.Read<float>();
        data.windyWeatherIncoming = reader.Read<bool>();
        data.slowDownWindAfterWindyWeather = reader.Read<bool>();
        data.tenMinutesIntervals = reader.Read<int>();
    }

    public ES2UserType_WindManagerES2() : base(typeof(WindManagerES2))
    {
    }
}
