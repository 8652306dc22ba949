/*
 * Scene setup driven by inspector flags. Start can move the player to a spawn transform, and for
 * each shredder it can spawn a Kilopower 15 units along z from that shredder's spawn position and
 * cable the two together. It can also start coroutines that fill the shredders' containers after
 * 0.5 s and place the rover and its trailer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UnityEngine;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

public class TestSetup : MonoBehaviour
{
	/// <summary>
	/// Name is looked up in the item database, and ShredderID is an index into shredders.
	/// IsSpawnItem chooses between adding the item itself and adding its recipe ingredients, each
	/// scaled by Amount.
	/// </summary>
	[Serializable]
	public struct ItemRef
	{
		public string Name;

		public int Amount;

		public int ShredderID;

		public bool IsSpawnItem;
	}

	[Header("Spawn player on")]
	public bool isSpawnOnPosition;

	public Transform spawnPosition;

	[Header("Spawn shredder on")]
	public bool isSpawnBigShredders;

	public bool isSpawnKilopowers;

	public List<ShredderBase> shredders;

	public List<Transform> shredderSpawnPositions;

	[Header("Add items to shredders")]
	public bool isAddItems;

	[SerializeField]
	public List<ItemRef> itemsForShredders;

	public bool isSpawnRover;

	public Transform roverSpawnPosition;

	private void Start()
	{
		if (isSpawnOnPosition)
		{
			GameController.LocalPlayer.transform.position = spawnPosition.position;
			GameController.LocalPlayer.transform.rotation = spawnPosition.rotation;
		}
		if (isSpawnKilopowers)
		{
			// The loop runs over shredders but reads shredderSpawnPositions at the same index, so
			// there must be at least as many positions as shredders.
			for (int i = 0; i < shredders.Count; i++)
			{
				Transform transform = shredderSpawnPositions[i].transform;
				BuildingPiece source = SpawnConstruction("Kilopower", transform, new Vector3(0f, 0f, 15f));
				CableConnectorCreator cableConnectorCreator = new CableConnectorCreator();
				// Joins the shredder's "PowerHub" to the Kilopower's "PowerHub (2)", using hub
				// index 0 on each side.
				cableConnectorCreator.createCable(SubstanceType.Power, new CableConnectorCreator.ConnectedHubs(shredders[i].GetComponent<BuildingPiece>(), "PowerHub", 0), new CableConnectorCreator.ConnectedHubs(source, "PowerHub (2)", 0), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), Quaternion.identity);
			}
		}
		if (isAddItems)
		{
			StartCoroutine(DelayedAddItems(0.5f));
		}
		if (isSpawnRover)
		{
			StartCoroutine(SpawnRoverAndTipper());
		}
	}

	private IEnumerator SpawnRoverAndTipper()
	{
		MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.position = roverSpawnPosition.position;
		Vector3 position = roverSpawnPosition.position;
		// The trailer is placed 10 units along z from the rover's spawn point.
		position.z += 10f;
		MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.position = position;
		CameraBlend.instance.Init(false, null, 2.21f);
		// One frame later, the trailer copies the rover root's rotation. The rover's x tilt is
		// then zeroed while its yaw and roll are kept.
		yield return null;
		MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.rotation = MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.transform.rotation;
		MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.eulerAngles = new Vector3(0f, MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.eulerAngles.y, MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.eulerAngles.z);
	}

	private IEnumerator DelayedAddItems(float delay)
	{
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < shredders.Count; i++)
		{
			// Every shredder index is visited and receives the items whose ShredderID matches it.
			if (i >= shredders.Count)
			{
				break;
			}
			ShredderBase shredderBase = shredders[i];
			ItemContainer itemContainer = null;
			// A BigShredder fills its printer panel container, and any other shredder is cast to
			// SmallShredder and fills its child panel's CrusherInventory.
			if (shredderBase is BigShredder bigShredder)
			{
				itemContainer = bigShredder.shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter;
			}
			else
			{
				SmallShredderPanel smallShredderPanel = (shredderBase as SmallShredder).GetComponentInChildren<SmallShredderPanel>();
				if (smallShredderPanel != null)
				{
					itemContainer = smallShredderPanel.CrusherInventory;
				}
			}
			List<ItemRef> shredderItems = new List<ItemRef>();
			foreach (ItemRef itemsForShredder in itemsForShredders)
			{
				// Items with ShredderID 1 go to shredders[1]. An ID outside the list's range is
				// never added.
				if (itemsForShredder.ShredderID == i)
				{
					shredderItems.Add(itemsForShredder);
				}
			}
			foreach (ItemRef item in shredderItems)
			{
				GameController.ItemDatabase.FindItemByName(item.Name, out var itemData);
				if (item.IsSpawnItem)
				{
					itemContainer.TryAddItem(itemData, item.Amount, out var _);
					continue;
				}
				foreach (RequiredItem requiredItem in itemData.Recipe.RequiredItems)
				{
					// Ingredient amounts scale with Amount: a recipe needing 2 of an ingredient
					// with Amount 3 adds 6.
					itemContainer.TryAddItem(requiredItem.Name, requiredItem.Amount * item.Amount, out var _);
				}
			}
		}
	}

	private BuildingPiece SpawnConstruction(string prefabName, Transform spawnTransform, Vector3 offset)
	{
		// Loads the prefab from "Buildings/" plus its name and builds it at the transform's
		// position plus a world-space offset, using the transform's euler angles.
		return BuildingHelpers.buildObjectFromAnotherScript(Resources.Load("Buildings/" + prefabName) as GameObject, spawnTransform.position + offset, spawnTransform.eulerAngles);
	}
}
