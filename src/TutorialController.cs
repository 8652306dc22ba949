/*
 * Runs a fixed sequence of tutorial quests, with currID as the index of the active entry in
 * TutorialQuests and its progress kept under the GameData?tag=TutorialProgress key. After a data
 * load, StartGame restores that index, or resets it to 0 for a new campaign game. QuestEnd moves
 * the index forward, saves it and calls StartQuest, which shows the quest message, moves the
 * shared currentTarget marker to the quest's InterestPoint and raises OnQuestStart. Finishing the
 * last quest, or calling SetEnd, destroys the marker, sets the static isTutorialEnded flag and
 * raises onFinishTutorial. The context-menu methods edit the TutorialQuests array by shifting
 * field values between entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using Evlemex.OccupyMars.Utils.Keys;

public class TutorialController : MonoBehaviour, ICutscene
{
	public delegate void OnTutorialEvent();

	public delegate void QuestEvent(int QuestID);

	/// <summary>
	/// StartQuest casts spawnNPCMission to int and compares it with currID, so these numbers act as
	/// quest indices, not as separate identifiers.
	/// </summary>
	public enum QuestName
	{
		BuildSeedingPot = 23,
		BuildMediumPot = 24,
		BuildWorkbench = 25,
		FixBoard = 26,
		BuildChemlab = 27,
		BuildGreenhouse = 28,
		SupplyWaterToGreenhouse = 29,
		SupplyElectricityToGreenhouse = 30,
		BuildSeedMachine = 31,
		HandlingSeedMachine = 32,
		BuildSamplingMachine = 33,
		UsePanelControll = 34,
		Hydrophonics = 35,
		BuildFertilizer = 36,
		BuildField = 37,
		BuildBaseForColonists = 38,
		ExploreMountOlympus = 39
	}

	/// <summary>
	/// Reassigned in every Awake, so the most recently awoken controller is the one reached through
	/// Instance.
	/// </summary>
	public static TutorialController Instance;

	public static bool isTutorialEnded;

	public QuestEvent OnQuestStart;

	public TutorialQuest[] TutorialQuests;

	/// <summary>
	/// After the last quest, QuestEnd saves TutorialQuests.Length here. SetEnd saves 100 and sets
	/// 40 in memory, and StartQuest does nothing once the value is 100 or more.
	/// </summary>
	public int currID;

	public GameObject MalyZnacznik;

	public List<PieceParameters> npcBuildingsCapsule = new List<PieceParameters>();

	public List<PieceParameters> npcBuildingsGreenHouse = new List<PieceParameters>();

	/// <summary>
	/// Live copy of MalyZnacznik that StartQuest moves to each quest's InterestPoint. It is null
	/// until StartGame or StartQuest creates it.
	/// </summary>
	private GameObject currentTarget;

	private CutscenesDirector cutscenes;

	[Space(10f)]
	[Header("NPC")]
	public GameObject[] npcPrefab;

	public QuestName spawnNPCMission;

	public int npcCapsuleCounter;

	public int npcGreenHouseCounter;

	private bool ispopended;

	public int indexOperation;

	[HideInInspector]
	public event OnTutorialEvent onFinishTutorial;

	/// <summary>
	/// The counter and the list change together only when increment and decrement calls are paired
	/// for the same piece. Remove drops only the first matching entry.
	/// </summary>
	public void incrementNpcCapsuleCounter(PieceParameters piece)
	{
		npcCapsuleCounter++;
		npcBuildingsCapsule.Add(piece);
		checkNpcCounter();
	}

	public void decrementNpcCapsuleCounter(PieceParameters piece)
	{
		npcCapsuleCounter--;
		npcBuildingsCapsule.Remove(piece);
	}

	public void incrementNpcGreenHouseCounter(PieceParameters piece)
	{
		npcGreenHouseCounter++;
		npcBuildingsGreenHouse.Add(piece);
		checkNpcCounter();
	}

	public void decrementNpcGreenHouseCounter(PieceParameters piece)
	{
		npcGreenHouseCounter--;
		npcBuildingsGreenHouse.Remove(piece);
	}

	public void checkNpcCounter()
	{
	}

	public void Awake()
	{
		Instance = this;
		// StartGame runs only after DataManager reports loaded data. It removes its own
		// subscription, so it runs once per Awake.
		DataManager.OnLoadData += StartGame;
		cutscenes = UltimateSurvivalMod.GameControllerSecond.CutscenesDirectors;
	}

	private void OnDestroy()
	{
		// Also unsubscribed here, in case the object is destroyed before any load event fires.
		DataManager.OnLoadData -= StartGame;
	}

	private void StartGame()
	{
		try
		{
			DataManager.OnLoadData -= StartGame;
			// Without PreapearTouchscreenForTutorial the tutorial state is left untouched, and the
			// hotbar is not assigned to cutscenes either.
			if (!(PreapearTouchscreenForTutorial.Instance != null))
			{
				return;
			}
			// A value of 1 marks a continued game: progress is restored from storage instead of
			// being reset.
			if (DataManager.Instance.PlayerPrefsManager.GetNewGameStartedTag() == 1)
			{
				if (ES2.Exists("GameData?tag=TutorialProgress"))
				{
					currID = ES2.Load<int>("GameData?tag=TutorialProgress");
					// For example, with 17 quests a stored 17, or SetEnd's 100, means finished,
					// and 0 to 16 resumes that quest.
					if (currID < TutorialQuests.Length)
					{
						isTutorialEnded = false;
						// At index 0 no marker is made here; StartQuest makes it when the index
						// reaches 1.
						if (currID != 0)
						{
							currentTarget = UnityEngine.Object.Instantiate(MalyZnacznik);
							currentTarget.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
						}
					}
					else
					{
						Object.Destroy(currentTarget);
						currentTarget = null;
						isTutorialEnded = true;
					}
				}
				else
				{
					// Continued game with no stored progress: currID and isTutorialEnded keep
					// their current values.
					Debug.Log("Nie ma wpisu ");
				}
			}
			else if (DataManager.Instance.GetMode() == GameMode.Campaign)
			{
				// New campaign game: progress restarts at 0, the black screen is shown, and any
				// stored CollectSupplies quest entry is deleted.
				ES2.Save(0, "GameData?tag=TutorialProgress");
				isTutorialEnded = false;
				cutscenes._BlackScreen.SetActive(value: true);
				if (ES2.Exists("GameData?tag=Quest-CollectSupplies"))
				{
					ES2.Delete("GameData?tag=Quest-CollectSupplies");
				}
			}
			cutscenes._hotbar = UltimateSurvival.MonoSingleton<UltimateSurvival.GUISystem.GUIController>.Instance.gameObject.GetComponentInChildren<UltimateSurvival.GUISystem.Hotbar>();
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	[ContextMenu("Start first cutscene")]
	public void StartTutorial()
	{
		// Only writes 0 to storage; it neither changes currID nor starts a quest.
		ES2.Save(0, "GameData?tag=TutorialProgress");
	}

	public void SkipTutorial()
	{
		cutscenes._BlackScreen.SetActive(value: false);
	}

	private void StopSandstorm()
	{
		UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.Core.WeatherEventSystem>.Instance.StopWeather();
	}

	public void StartQuest()
	{
		// 100 or more is the value SetEnd stores, so a finished tutorial never restarts its
		// quests.
		if (currID >= 100)
		{
			return;
		}
		// The message is skipped during the first second of play, and whenever InfoPanelManager is
		// absent.
		if ((bool)InfoPanelManager.Instance && Time.time > 1f)
		{
			UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.ShowMessage(Language.Get(TutorialQuests[currID].StartMissionMesage), Values.NotificationValue.MEDOUM_PRIORITY, true, InfoPanelManager.MType.Info);
		}
		if (currID > 0 && TutorialQuests[currID - 1].InterestPoint != null)
		{
			TargetManager.RemoveTransformTarget(TutorialQuests[currID - 1].InterestPoint);
		}
		if (TutorialQuests[currID].InterestPoint != null)
		{
			// Only index 1 creates the marker; at any other index currentTarget must already exist
			// for the next lines to work.
			if (currID == 1)
			{
				currentTarget = Object.Instantiate(MalyZnacznik);
			}
			UltimateSurvival.MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(TutorialQuests[currID].InterestPoint, TargetType.Mission);
			currentTarget.transform.position = TutorialQuests[currID].InterestPoint.position;
			currentTarget.SetActive(value: true);
		}
		if (OnQuestStart != null)
		{
			OnQuestStart(currID);
		}
		// For example, with BuildBaseForColonists selected, the rocket landing cutscene starts
		// when currID becomes 38.
		if (currID == (int)spawnNPCMission)
		{
			Cinematics.Cutscene.CutsceneRocketLanding.instance.Init();
		}
	}

	[ContextMenu("EndQuest")]
	public void QuestEnd()
	{
		// The message counts from 1, so finishing index 0 reports "Mission 1 completed".
		UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnMissionCompleted($"Mission {currID + 1} completed");
		UltimateSurvivalMod.GameControllerSecond.ForceEnableCrroshair = false;
		if (currID < TutorialQuests.Length - 1)
		{
			currID++;
			UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[3]);
			ES2.Save(currID, "GameData?tag=TutorialProgress");
			StartQuest();
			return;
		}
		// Stores Length (one past the last index), which StartGame reads as a finished tutorial.
		ES2.Save(currID + 1, "GameData?tag=TutorialProgress");
		UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.PlayerStats), Values.NotificationValue.MEDOUM_PRIORITY, true, InfoPanelManager.MType.Info);
		Object.Destroy(currentTarget);
		currentTarget = null;
		isTutorialEnded = true;
		if (OnQuestStart != null)
		{
			// Listeners get Length, an index past the last quest, as the sign that no quest
			// remains.
			OnQuestStart(TutorialQuests.Length);
		}
		if (this.onFinishTutorial != null)
		{
			this.onFinishTutorial();
		}
	}

	[ContextMenu("pp")]
	public void dooo()
	{
		UltimateSurvivalMod.GameControllerSecond.ForceEnableCrroshair = true;
		InfoPanelManager.Instance.skipTutorial.SetActive(true);
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.Confined;
	}

	public void PopupEnd(bool endquest)
	{
		// ispopended is never cleared here, so this runs once per controller and later calls do
		// nothing.
		if (!ispopended)
		{
			ispopended = true;
			UltimateSurvivalMod.GameControllerSecond.ForceEnableCrroshair = false;
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.Locked;
			InfoPanelManager.Instance.skipTutorial.SetActive(false);
			// GetComponentInParent also checks this object, so a CanvasGroup here or on any
			// ancestor stops blocking raycasts.
			GetComponentInParent<CanvasGroup>().blocksRaycasts = false;
			Debug.Log("Wykonuję się");
			if (endquest)
			{
				QuestEnd();
			}
		}
	}

	public void SetInterestPoint(int quest, Transform _target)
	{
		// quest must be a valid index into TutorialQuests.
		TutorialQuests[quest].InterestPoint = _target;
	}

	[ContextMenu("Finish tutorial")]
	public void SetEnd()
	{
		ES2.Save(100, "GameData?tag=TutorialProgress");
		UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.PlayerStats), Values.NotificationValue.MEDOUM_PRIORITY, true, InfoPanelManager.MType.Info);
		// Written through Instance, which may be a different controller than this one.
		Instance.currID = 40;
		Object.Destroy(currentTarget);
		currentTarget = null;
		isTutorialEnded = true;
		if (this.onFinishTutorial != null)
		{
			this.onFinishTutorial();
		}
	}

	[ContextMenu("Insert last quest at position")]
	public void insertLastQuestAtPosition()
	{
		// Moves the last quest's four fields to indexOperation and shifts entries indexOperation
		// to Length-2 up by one. For example, [A,B,C,D,E] with indexOperation 2 becomes
		// [A,B,E,C,D]. Other TutorialQuest fields stay where they are.
		KeyTranslation questName = TutorialQuests[TutorialQuests.Length - 1].QuestName;
		KeyTranslation startMissionMesage = TutorialQuests[TutorialQuests.Length - 1].StartMissionMesage;
		KeyTranslation endMissionMessage = TutorialQuests[TutorialQuests.Length - 1].EndMissionMessage;
		Transform interestPoint = TutorialQuests[TutorialQuests.Length - 1].InterestPoint;
		for (int questIndex = TutorialQuests.Length - 1; questIndex > indexOperation; questIndex--)
		{
			TutorialQuests[questIndex].QuestName = TutorialQuests[questIndex - 1].QuestName;
			TutorialQuests[questIndex].StartMissionMesage = TutorialQuests[questIndex - 1].StartMissionMesage;
			TutorialQuests[questIndex].EndMissionMessage = TutorialQuests[questIndex - 1].EndMissionMessage;
			TutorialQuests[questIndex].InterestPoint = TutorialQuests[questIndex - 1].InterestPoint;
		}
		TutorialQuests[indexOperation].QuestName = questName;
		TutorialQuests[indexOperation].StartMissionMesage = startMissionMesage;
		TutorialQuests[indexOperation].EndMissionMessage = endMissionMessage;
		TutorialQuests[indexOperation].InterestPoint = interestPoint;
	}

	public void OnCutsceneFinished()
	{
	}

	[ContextMenu("Remove at position")]
	public void RemoveAtPos()
	{
		// Shifts entries left over indexOperation without shrinking the array, so the last entry
		// keeps its values. For example, [A,B,C,D,E] with indexOperation 1 becomes [A,C,D,E,E].
		for (int i = indexOperation; i < TutorialQuests.Length - 1; i++)
		{
			TutorialQuests[i].QuestName = TutorialQuests[i + 1].QuestName;
			TutorialQuests[i].StartMissionMesage = TutorialQuests[i + 1].StartMissionMesage;
			TutorialQuests[i].EndMissionMessage = TutorialQuests[i + 1].EndMissionMessage;
			TutorialQuests[i].InterestPoint = TutorialQuests[i + 1].InterestPoint;
		}
	}
}
