/// <summary>
/// Snapshot of the UniStorm clock. The empty constructor allows creation without a UniStorm
/// instance.
/// </summary>
public class DateES2
{
    public int minute;
    public int hour;
    public int day;
    public int month;
    public int year;

    public DateES2()
    {

    }

    public DateES2(UniStorm.UniStormSystem unistorm)
    {
        minute = unistorm.Minute;
        hour = unistorm.Hour;
        day = unistorm.Day;
        month = unistorm.Month;
        year = unistorm.Year;
    }
}
