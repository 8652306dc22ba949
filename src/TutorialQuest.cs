/*
 * Serializable settings for one tutorial quest: its message keys, name key, interest point and an
 * optional collection quest.
 */
using UnityEngine;

[System.Serializable]
public class TutorialQuest {


	public KeyTranslation StartMissionMesage;
	public KeyTranslation EndMissionMessage;
	public Transform InterestPoint;
	public KeyTranslation QuestName =KeyTranslation.None;
	public QuestCollect collectMission;
}
