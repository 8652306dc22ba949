using System;

/// <summary>
/// Storing date time as an int numbers.
/// Holds a date as separate whole-second fields for saving. Milliseconds and DateTimeKind are lost.
/// </summary>
[Serializable]
public class RealDateES2
{
    /// <summary>
    /// Values from current date and time.
    /// </summary>
    public int second;
    public int minute;
    public int hour;
    public int day;
    public int month;
    public int year;

    public RealDateES2()
    {
    }

    public RealDateES2(DateTime timeNow)
    {
        second = timeNow.Second;
        minute = timeNow.Minute;
        hour = timeNow.Hour;
        day = timeNow.Day;
        month = timeNow.Month;
        year = timeNow.Year;
    }


    /// <summary>
    /// Throws if the fields do not form a valid date, for example a default instance with month 0.
    /// </summary>
    public DateTime CreateDateTime()
    {
        return new DateTime(year, month, day, hour, minute, second);
    }
}
