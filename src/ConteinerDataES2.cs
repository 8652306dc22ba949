/*
 * A serializable holder for a container's name, with an Easy Save ES2Type that writes and reads
 * that single string.
 */
using System;

[Serializable]
public class ConteinerDataES2
{
    public string contenerName;

    public ConteinerDataES2() { }

    public ConteinerDataES2(string name)
    {
        contenerName = name;
    }
}

public class ES2UserType_ConteinerDataES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ConteinerDataES2 conteinerDataES = (ConteinerDataES2)obj;
		writer.Write<string>(conteinerDataES.contenerName);
	}

	public override object Read(ES2Reader reader)
	{
		// An empty instance is created and filled by the overload below.
		ConteinerDataES2 conteinerDataES2_V = new ConteinerDataES2();
		this.Read(reader, conteinerDataES2_V);
		return conteinerDataES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		((ConteinerDataES2)c).contenerName = reader.Read<string>();
	}

	public ES2UserType_ConteinerDataES2()
		: base(typeof(ConteinerDataES2))
	{
	}
}
