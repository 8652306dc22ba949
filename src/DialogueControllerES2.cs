/*
 * Snapshot of a DialogueController's next conversation index and trigger flag, stored by a custom
 * ES2 type as an int followed by a bool.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class DialogueControllerES2
{
    public int indexToSave;
    public bool hasActiveTrigger;

    /// <summary>
    /// Read(reader) below uses this to create an empty instance before filling it.
    /// </summary>
    public DialogueControllerES2()
    {

    }

    public DialogueControllerES2(DialogueController dialogue)
    {
        indexToSave = dialogue.dialogue_index;
        hasActiveTrigger = dialogue.hasAnActiveTrigger;
    }
}

public class ES2UserType_DialogueControllerES2 : ES2Type
{
	/// <summary>
	/// This order is the stored format: Read must take the int then the bool, so a new field
	/// belongs at the same position in both.
	/// </summary>
	public override void Write(object obj, ES2Writer writer)
	{
		DialogueControllerES2 dialogueControllerES = (DialogueControllerES2)obj;
		writer.Write<int>(dialogueControllerES.indexToSave);
		writer.Write<bool>(dialogueControllerES.hasActiveTrigger);
	}

	public override object Read(ES2Reader reader)
	{
		DialogueControllerES2 dialogueControllerES2_V = new DialogueControllerES2();
		this.Read(reader, dialogueControllerES2_V);
		return dialogueControllerES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DialogueControllerES2 dialogueControllerES = (DialogueControllerES2)c;
		dialogueControllerES.indexToSave = reader.Read<int>();
		dialogueControllerES.hasActiveTrigger = reader.Read<bool>();
	}

	public ES2UserType_DialogueControllerES2()
		: base(typeof(DialogueControllerES2))
	{
	}
}
