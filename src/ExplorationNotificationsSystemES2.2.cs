using System;
using System.Collections.Generic;

[Serializable]
public class ExplorationNotificationsSystemES2
{
	/// <summary>
	/// Auto-property with no initializer, so it stays null until something assigns it.
	/// </summary>
	public List<int> unlockedNames
	{
		get;
		set;
	}
}

public class ES2UserType_ExplorationNotificationsSystemES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ExplorationNotificationsSystemES2 explorationNotificationsSystemES = (ExplorationNotificationsSystemES2)obj;
		writer.Write<int>(explorationNotificationsSystemES.unlockedNames);
	}

	public override object Read(ES2Reader reader)
	{
		ExplorationNotificationsSystemES2 explorationNotificationsSystemES2_V = new ExplorationNotificationsSystemES2();
		this.Read(reader, explorationNotificationsSystemES2_V);
		return explorationNotificationsSystemES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		((ExplorationNotificationsSystemES2)c).unlockedNames = reader.ReadList<int>();
	}

	public ES2UserType_ExplorationNotificationsSystemES2()
		: base(typeof(ExplorationNotificationsSystemES2))
	{
	}
}
