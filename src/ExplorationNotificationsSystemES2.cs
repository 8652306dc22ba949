/*
 * Keeps unlocked Signs values as a list of ints so ES2 can save them, and registers an ES2 type
 * that writes and reads that one list. The constructor that takes Signs casts each enum value to
 * its int. Read builds an empty instance with the parameterless constructor, then replaces its
 * list with the one read from the stream.
 */
using Evlemex.OccupyMars.QuestEventSystem;
using System.Collections.Generic;
using System;

/// <summary>
/// tutaj jest przetrzymywana wewnętrzna lista signEventów dziennika
/// </summary>
[Serializable]
public class ExplorationNotificationsSystemES2
{
    /// <summary>
    /// Stored as ints rather than Signs, so the ES2 writer only handles a list of primitives.
    /// </summary>
    public List<int> unlockedNames = new List<int>();
    public ExplorationNotificationsSystemES2() { }
    public ExplorationNotificationsSystemES2(List<Signs> unlockedNames)
    {
        foreach (Signs item in unlockedNames)
        {
            this.unlockedNames.Add((int)item);
        }
    }
}

public class ES2UserType_ExplorationNotificationsSystemES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ExplorationNotificationsSystemES2 explorationNotificationsSystemES = (ExplorationNotificationsSystemES2)obj;
		// Only this list is written, so Read must read back exactly one int list to stay in step.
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
