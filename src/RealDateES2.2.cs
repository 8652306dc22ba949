using System;

/// <summary>
/// Storing date time as an int numbers.
/// </summary>
[Serializable]
public class RealDateES2 {
    /// <summary>
    /// Values from current date and time.
    /// </summary>
    public int second, minute, hour, day, month, year;
}
