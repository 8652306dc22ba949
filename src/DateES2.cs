/*
 * Stores the UniStorm clock as five plain ints and saves and loads it through a custom ES2 type
 * that writes them in a fixed order.
 */
using System;

[Serializable]
public class DateES2
{
    public int minute;
    public int hour;
    public int day;
    public int month;
    public int year;

    /// <summary>
    /// Read(reader) below needs this to create an empty instance before filling it.
    /// </summary>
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

public class ES2UserType_DateES2 : ES2Type
{
	/// <summary>
	/// The write order, minute first and year last, is the stored format, so Read must take the
	/// values in the same order and a new field goes at the same position in both.
	/// </summary>
	public override void Write(object obj, ES2Writer writer)
	{
		DateES2 dateES = (DateES2)obj;
		writer.Write<int>(dateES.minute);
		writer.Write<int>(dateES.hour);
		writer.Write<int>(dateES.day);
		writer.Write<int>(dateES.month);
		writer.Write<int>(dateES.year);
	}

	public override object Read(ES2Reader reader)
	{
		DateES2 dateES2_V = new DateES2();
		this.Read(reader, dateES2_V);
		return dateES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DateES2 dateES = (DateES2)c;
		dateES.minute = reader.Read<int>();
		dateES.hour = reader.Read<int>();
		dateES.day = reader.Read<int>();
		dateES.month = reader.Read<int>();
		dateES.year = reader.Read<int>();
	}

	public ES2UserType_DateES2()
		: base(typeof(DateES2))
	{
	}
}
