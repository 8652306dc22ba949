/*
 * Holds the TextMeshPro label for a mission board; SetMissionText overwrites its whole text.
 */
using I2.Loc;
using Evlemex.OccupyMars.UI.Notification;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialBoard : MonoBehaviour
{
    public TextMeshProUGUI MissionText;

    public void SetMissionText(string missiontext)
    {
        MissionText.text = missiontext;
    }
}
