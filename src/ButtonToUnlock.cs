/*
 * A serializable record linking a named tutorial quest to a list of UI build buttons.
 */
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public struct ButtonToUnlock
{
    public string name;
    public TutorialController.QuestName questName;
    public List<Button> buildsToUnlock;
}
