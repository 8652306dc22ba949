/// <summary>
/// Tutorial progress ids compared with TutorialController.currID. DetailListOpened is the board
/// repair step, the id of TutorialController.QuestName.FixBoard (26).
/// </summary>
public enum TutorialEventId
{
    DetailListOpened = 26
}
