/// <summary>
/// Tutorial progress ids compared with TutorialController.currID. DetailListOpened is the board
/// repair step, the same id as TutorialController.QuestName.FixBoard.
/// </summary>
public enum TutorialEventId
{
    DetailListOpened = TutorialController.QuestName.FixBoard
}
