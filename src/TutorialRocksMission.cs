/*
 * A scene component that ends named campaign quests in the rock-mining part of the campaign. When
 * the campaign initialises, Init attaches handlers for equipping the HandDrill or WaterDetector,
 * for CrainManipulation use and for player state changes. Each handler is attached according to
 * the result of CheckCanSetEnd for its quest. Its trigger ends 6 DriveToRocks and 8 MineSomeRocks
 * and gathers rock destroyers. Their state is saved to ES2 under a fixed key and restored on later
 * loads. Static counters track what was put in the bucket.
 */
using ES2Types;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

public class TutorialRocksMission : MonoBehaviour
{
	[SerializeField]
	private Mission fillBucketMission;

	[SerializeField]
	private Mission UseCraineMission;

	[SerializeField]
	private RoverInCampaign CampaigneRover;


	[SerializeField]
	private List<RockDestroyer3> prefabsToSpawn;

	[SerializeField]
	private List<RockStats> splitRock;

	[SerializeField]
	private List<RockDestroyer3> destroyersList;

	[SerializeField]
	private bool initialisation;

	[SerializeField]
	private Transform targetForHammer;

	[SerializeField]
	private Transform pickupHammer;

	/// <summary>
	/// Static, so the counts are shared by every instance and stay set until ResetBucket.
	/// </summary>
	private static int rocksInBucket = 0;
	private static int elementsInBucket = 0;

	private void Start()
	{
		QuestController.Instance.OnCampaignInit += Init;
	}

	private void Init()
	{
		// Handlers are attached when CheckCanSetEnd returns false for the quest. The handlers
		// themselves end the quest only when it returns true.
		if (!QuestController.Instance.CheckCanSetEnd("7 EquipHammer"))
		{
			GameController.LocalPlayer.EquippedItem.AddChangeListener(TakeHammer);
			SetTargetForHammer();
		}
		CrainManipulation.Instance.AddTriggerToIgnor(GetComponent<SphereCollider>());
		if (!QuestController.Instance.CheckCanSetEnd("9 UseCraine"))
		{
			CrainManipulation.Instance.OnCrainUseChange += CheckCrainMission;
			GameControllerSecond.OnPlayerStateChange += playerStateChange;
		}
		if (!QuestController.Instance.CheckCanSetEnd("15 UseSpectralDetector"))
		{
			GameController.LocalPlayer.EquippedItem.AddChangeListener(TakeSpectralDetector);
		}
		if (!QuestController.Instance.CheckCanSetEnd("10 PutRockInTrailer"))
		{
			// With no saved list yet, initialisation opens a 0.3 s window in which OnTriggerStay
			// collects destroyers, after which Settup saves them. Returning here skips the restore
			// below.
			if (!ES2.Exists("EnviroData?tag=CampaigneRocks"))
			{
				initialisation = true;
				Invoke("Settup", 0.30f);
				return;
			}
			List<RockES2> savedRocks = ES2.LoadList<RockES2>("EnviroData?tag=CampaigneRocks");
			for (int i = 0; i < savedRocks.Count; i++)
			{
				// Each rock has its own key built from its position. A saved HP below zero makes
				// the key get deleted and a prefab with the matching rockName spawn in its place.
				string rockKey = "EnviroData?tag=" + StandardCords.GetSaveString(savedRocks[i].position) + "ROCK";
				if (ES2.Exists(rockKey) && ES2.Load<RockES2>(rockKey).HP < 0f)
				{
					for (int j = 0; j < prefabsToSpawn.Count; j++)
					{
						if (prefabsToSpawn[j].rockName == savedRocks[i].rockname)
						{
							ES2.Delete(rockKey);
							// UnityEngine.Object is written out because System is also imported.
							RockDestroyer3 rd = UnityEngine.Object.Instantiate(prefabsToSpawn[j].gameObject).GetComponent<RockDestroyer3>();
							StartCoroutine(SetAfterSpawn(rd, savedRocks[i]));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Waits one frame, then copies identity, position, rotation, HP and resources from the saved
	/// entry onto the spawned rock.
	/// </summary>
	private IEnumerator SetAfterSpawn(RockDestroyer3 rd, RockES2 data)
	{
		yield return null;
		rd.rockspawnID = data._name;
		rd.transform.position = StandardCords.GetRelativePosition(data.position);
		rd.transform.rotation = data.rotation;
		rd.HP = data.HP;
		rd.maxHP = data.maxHP;
		rd.rockName = data.rockname;
		rd.resources = (RockResources)data.resources;
	}

	private void Settup()
	{
		initialisation = false;
		CreateData();
	}

	/// <summary>
	/// Writes every collected destroyer as one list under the key Init checks, so later loads take
	/// the restore path.
	/// </summary>
	private void CreateData()
	{
		List<RockES2> rocks = new List<RockES2>();
		for (int i = 0; i < destroyersList.Count; i++)
		{
			rocks.Add(new RockES2(destroyersList[i], destroyersList[i].transform));
		}
		ES2.Save(rocks, "EnviroData?tag=CampaigneRocks");
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// Player entry ends 6 DriveToRocks only when CheckCanSetEnd allows it, then starts
			// listening for the hammer.
			if (!QuestController.Instance.CheckCanSetEnd("6 DriveToRocks"))
			{
				return;
			}
			QuestController.Instance.QuestEnd("6 DriveToRocks");
			GameController.LocalPlayer.EquippedItem.AddChangeListener(TakeHammer);
			CrainManipulation.Instance.AddTriggerToIgnor(GetComponent<SphereCollider>());
		}
		else
		{
			if (!QuestController.Instance.CheckCanSetEnd("8 MineSomeRocks"))
			{
				return;
			}
			if (other.GetComponent<RockStats>())
			{
				QuestController.Instance.QuestEnd("8 MineSomeRocks");
			}
			if (other.GetComponent<RockDestroyer3>())
			{
				destroyersList.Add(other.GetComponent<RockDestroyer3>());
			}
		}
	}

	private void OnTriggerStay(Collider other)
	{
		// Collects destroyers only while initialisation is set. Both the collider's parent and the
		// collider itself are checked, since the destroyer may sit on either.
		if (!initialisation)
		{
			return;
		}
		if (other.transform.parent && other.transform.parent.GetComponent<RockDestroyer3>())
		{
			TryAddDestroyerToList(other.transform.parent.GetComponent<RockDestroyer3>());
		}
		if (other.GetComponent<RockDestroyer3>())
		{
			TryAddDestroyerToList(other.GetComponent<RockDestroyer3>());
		}
	}

	private void TryAddDestroyerToList(RockDestroyer3 DestroyerToAdd)
	{
		// Duplicates are detected by rockspawnID. Two colliders of one rock therefore add it only
		// once.
		if (!destroyersList.Find((RockDestroyer3 s) => s.rockspawnID == DestroyerToAdd.rockspawnID))
		{
			destroyersList.Add(DestroyerToAdd);
		}
	}

	public void SetTargetForHammer()
	{
		if (pickupHammer)
		{
			targetForHammer.position = pickupHammer.position;
		}
	}

	private void TakeHammer()
	{
		// Ends the quest only when the equipped item is named HandDrill, then removes itself so it
		// acts once.
		if (QuestController.Instance.CheckCanSetEnd("7 EquipHammer") && !(GameController.LocalPlayer.EquippedItem.Get() == null) && !(GameController.LocalPlayer.EquippedItem.Get().Name != "HandDrill"))
		{
			QuestController.Instance.QuestEnd("7 EquipHammer");
			GameController.LocalPlayer.EquippedItem.RemoveChangeListener(TakeHammer);
		}
	}

	private void CheckCrainMission(bool crainIsUse)
	{
		if (crainIsUse && QuestController.Instance.CheckCanSetEnd("9 UseCraine"))
		{
			QuestController.Instance.QuestEnd("9 UseCraine");
			CrainManipulation.Instance.OnCrainUseChange -= CheckCrainMission;
		}
	}

	private void TakeSpectralDetector()
	{
		// Same pattern as TakeHammer, for an item named WaterDetector.
		if (QuestController.Instance.CheckCanSetEnd("15 UseSpectralDetector") && !(GameController.LocalPlayer.EquippedItem.Get() == null) && !(GameController.LocalPlayer.EquippedItem.Get().Name != "WaterDetector"))
		{
			QuestController.Instance.QuestEnd("15 UseSpectralDetector");
			GameController.LocalPlayer.EquippedItem.RemoveChangeListener(TakeSpectralDetector);
		}
	}

	public void SetTargetForBucketMission()
	{
		// Targets the first collected destroyer only if it still exists.
		if (destroyersList.Count != 0 && !(destroyersList[0] == null))
		{
			QuestController.Instance.SetTargetMission(fillBucketMission, destroyersList[0].transform);
		}
	}

	private void playerStateChange()
	{
		if (QuestController.Instance && QuestController.Instance.CheckCanSetEnd("9 UseCraine"))
		{
			// In the vehicle, the quest's first target marker is removed and its target cleared.
			// Outside it, the target becomes the rover's refreshed steering target and the quest
			// is selected.
			if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
			{
				TargetManager.RemoveTransformTarget(QuestController.Instance.GetTarget("9 UseCraine").First());
				QuestController.Instance.SetTargetMission("9 UseCraine", null);
			}
			else if (GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle)
			{
				CampaigneRover.RefreshRoverSteeringTarget();
				QuestController.Instance.SetTargetMission("9 UseCraine", CampaigneRover.roverSteeringTarget);
				QuestController.Instance.SetSelectedMission("9 UseCraine");
			}
		}
	}

	/// <summary>
	/// Detaches handlers added in Init and in the trigger; LocalPlayer and QuestController are
	/// checked first.
	/// </summary>
	private void OnDestroy()
	{
		if (GameController.LocalPlayer != null)
		{
			GameController.LocalPlayer.EquippedItem.RemoveChangeListener(TakeHammer);
			GameController.LocalPlayer.EquippedItem.RemoveChangeListener(TakeHammer);
		}
		if (QuestController.Instance)
		{
			QuestController.Instance.OnCampaignInit -= Init;
		}
		CrainManipulation.Instance.OnCrainUseChange -= CheckCrainMission;
		GameControllerSecond.OnPlayerStateChange -= playerStateChange;
	}

	public static int GetElementsInBucket()
	{
		return elementsInBucket;
	}

	/// <summary>
	/// Counts a rock and ends 10 PutRockInTrailer; AddRockToBucket only counts elements.
	/// </summary>
	public static void AddRockToBucket_WithQuestEnd()
	{
		rocksInBucket++;
		QuestController.Instance.QuestEnd("10 PutRockInTrailer");
	}

	public static void AddRockToBucket()
	{
		elementsInBucket++;
	}

	public static void ResetBucket()
	{
		rocksInBucket = 0;
		elementsInBucket = 0;
	}

	/// <summary>
	/// Context-menu entries start the named missions by hand from the Inspector.
	/// </summary>
	[ContextMenu("Start misji na szykanie skał")]
	private void SetFindRock()
	{
		QuestController.Instance.StartMission(QuestController.Instance.GetMission("6 DriveToRocks"));
	}

	[ContextMenu("Start misji weź młot")]
	private void SetTakeHammer()
	{
		// Removes the hammer listener before starting that mission.
		GameController.LocalPlayer.EquippedItem.RemoveChangeListener(TakeHammer);
		QuestController.Instance.StartMission(QuestController.Instance.GetMission("7 EquipHammer"));
	}

	[ContextMenu("Start misji rozłup skały")]
	private void SetMineSomeRock()
	{
		QuestController.Instance.StartMission(QuestController.Instance.GetMission("8 MineSomeRocks"));
	}
}
