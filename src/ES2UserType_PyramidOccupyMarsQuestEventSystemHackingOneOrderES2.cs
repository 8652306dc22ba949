/// <summary>
/// Saves and loads a OneOrderES2 through ES2 as its single int list, order. The hacking minigame
/// stores its correct, temporary and guessed orders with this type.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemHackingOneOrderES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2 data = (Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2)obj;
writer.Write(data.order);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2 data = new Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2 data = (Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2)c;
// ReadList builds the list from the stream and assigns it, replacing any list order already held.
data.order = reader.ReadList<int>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemHackingOneOrderES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2)){}
}
