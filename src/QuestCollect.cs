/*
 * Runs a collection quest made of several ordered chains of scene objects, where each chain shows
 * one object at a time. Awake hides every target, counts them and adds up any saved progress. The
 * quest starts from the start button (StartGame) or from TutorialController.OnQuestStart carrying
 * this quest's id. Either path unsubscribes both handlers, then restores saved chain positions
 * through Load or begins at position 0 in NewQuest. Each shown object carries a
 * QuestCollectSingleElement whose destruction calls CollectEllement, which moves that chain
 * forward and saves the list of positions under a key built from the quest name.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

[RequireComponent(typeof(QuestComponent))]
public class QuestCollect : MonoBehaviour {

	public TutorialController.QuestName quest;
	#region PublicMembers

	public List<QuestCollectTargets> mainList = new List<QuestCollectTargets>();
	/// <summary>
	/// Position of the currently shown object in each chain, one entry per mainList element. A
	/// value equal to that chain's targetsList.Count means the chain is finished.
	/// </summary>
	public List<int> index = new List<int>();

	#endregion PublicMembers
	#region Privatemembers

	public int collectProgress = 0;
	/// <summary>
	/// Total number of targets across all chains, summed in Awake.
	/// </summary>
	public int countCollection;

	#endregion
	#region Functions
	private void Awake()
	{
		for (int ii = 0; ii < mainList.Count; ii++)
		{
			for (int jj = 0; jj < mainList[ii].targetsList.Count; jj++)
				mainList[ii].targetsList[jj].SetActive(false);
			countCollection += mainList[ii].targetsList.Count;
		}



		// The saved positions also count collected objects, so their sum is the progress; for
		// example, saved [2, 1] gives collectProgress 3.
		if (ES2.Exists("GameData?tag=Quest-" + quest.ToString()))
		{
			List<int> LoadedProgress = ES2.LoadList<int>("GameData?tag=Quest-" + quest.ToString());
			for (int i=0;i< LoadedProgress.Count;i++)
            {
				collectProgress += LoadedProgress[i];
            }
		}
	}

	void Start () {
        
		DataManager.OnStartButtonClick += StartGame;
		TutorialController.Instance.OnQuestStart += NewQuest;
	}

    private void StartGame()
    {
		if (TutorialController.Instance.currID == (int)quest)
		{
			// Dropping both subscriptions means whichever trigger comes first starts the quest
			// only once.
			TutorialController.Instance.OnQuestStart -= NewQuest;
			DataManager.OnStartButtonClick -= StartGame;
			if (ES2.Exists("GameData?tag=Quest-" + quest.ToString()))
			{
				Load(ES2.LoadList<int>("GameData?tag=Quest-" + quest.ToString()));
			}
			else
				NewQuest((int)quest);
		}
	}
    private void OnDestroy()
    {
		TutorialController.Instance.OnQuestStart -= NewQuest;
		DataManager.OnStartButtonClick -= StartGame;
	}
    private void NewQuest(int questID)
	{
		
		if (questID == (int)quest )
		{
			TutorialController.Instance.OnQuestStart -= NewQuest;
			DataManager.OnStartButtonClick -= StartGame;
			if (ES2.Exists("GameData?tag=Quest-" + quest.ToString()))
			{
				Load(ES2.LoadList<int>("GameData?tag=Quest-" + quest.ToString()));
				return;
			}
			// Fresh start: every chain shows its first object, so every targetsList needs at least
			// one entry.
			collectProgress = 0;
			for (int i = 0; i < mainList.Count; i++)
			{
				MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(mainList[i].targetsList[0].transform, TargetType.Mission);
				index.Add(0);
				mainList[i].targetsList[0].AddComponent<QuestCollectSingleElement>().Init(this, i);
				mainList[i].targetsList[0].SetActive(true);

			}

		}


	}

	public void CollectEllement(int id)
	{
		// id is the chain index handed to the element in Init.
		TargetManager.RemoveTransformTarget(mainList[id].targetsList[index[id]].transform);

		mainList[id].targetsList[index[id]].gameObject.SetActive(false);
		// Once the index reaches Count the chain is done and nothing new is shown; a chain of 3
		// ends at index 3.
		index[id]++;
		if (index[id] < mainList[id].targetsList.Count)
		{
			mainList[id].targetsList[index[id]].gameObject.SetActive(true);
			mainList[id].targetsList[index[id]].AddComponent<QuestCollectSingleElement>().Init(this,id);
			MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(mainList[id].targetsList[index[id]].transform, TargetType.Mission);

		}
		// Saving after every collection lets Load restore the exact positions later.
		ES2.Save(index, "GameData?tag=Quest-" + quest.ToString());
		collectProgress++;
		
	}

	private bool CheckIsEnd()
	{
		for(int i=0;i< mainList.Count; i++)
		{
			// True only when every chain's index equals its target count.
			if (index[i] != mainList[i].targetsList.Count)
				return false;
	    }
		return true;
	}

	void Load(List<int> LoadedIndex)
    {
		// The loaded list must have at least mainList.Count entries, because it is indexed by
		// chain below.
		index = LoadedIndex;

		
		for (int ii = 0; ii < mainList.Count; ii++)
		{
			// Objects already collected may have been destroyed, so null entries are skipped.
			for (int jj = 0; jj < mainList[ii].targetsList.Count; jj++)
				if (mainList[ii].targetsList[jj] != null)
				{
					mainList[ii].targetsList[jj].SetActive(false);
				}
		}

		for (int i = 0; i < mainList.Count; i++)
		{
			// Finished chains have nothing left to show.
			if (index[i] >= mainList[i].targetsList.Count)
				continue;
			mainList[i].targetsList[index[i]].gameObject.SetActive(true);
			mainList[i].targetsList[index[i]].AddComponent<QuestCollectSingleElement>().Init(this, i);
			MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(mainList[i].targetsList[index[i]].transform, TargetType.Mission);

		}
	}
	#endregion
}

[System.Serializable]
public class QuestCollectTargets {

	/// <summary>
	/// List order is the order in which the chain's objects are shown and collected.
	/// </summary>
	public List<GameObject> targetsList;
}
