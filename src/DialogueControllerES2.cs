/// <summary>
/// Saved form of DialogueController: the conversation index and whether its trigger was active.
/// </summary>
public class DialogueControllerES2
{
    public int indexToSave;
    public bool hasActiveTrigger;

    public DialogueControllerES2()
    {

    }

    public DialogueControllerES2(DialogueController dialogue)
    {
        indexToSave = dialogue.dialogue_index;
        hasActiveTrigger = dialogue.hasAnActiveTrigger;
    }
}
