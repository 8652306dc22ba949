/*
 * Runs the chemistry lab workbench. Start, which ActivateTable re-runs on each opening, builds
 * fresh input, grab and interaction helpers. It picks the inventory or reaction view, can lock
 * interactables for the tutorial, and collects holder spots. Update feeds input and the grab
 * position each frame. A repair slot item marked UseOnChemlab becomes a phial on the table, and a
 * grabbed object can go back to the inventory. ManageHolders enables holder spots by the phial's
 * substance type. Finished reactions are broadcast through the static OnReactionFinish event.
 */
using System.Collections.Generic;
using cakeslice;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace WBench
{
	public class ChemlabTable : BaseTable
	{
		public enum ReactionType
		{
			Electrolysis,
			Sabatier,
			Alcohol
		}

		public delegate void ReactionEvent(ReactionType reactionType);

		[Header("Controllers")]
		public ChemlabGrabController grabController;

		public WorkbenchTutorialController tutorialController;

		[Header("Camera")]
		public Camera zoomCamera;

		public BaseInteractableWorkbench currentRaycastedObject;

		[Header("UI")]
		public ChemlabUIController uiController;

		public ItemCanvas infoCanvas;

		public Slot repairSlot;

		public Texture crosshairTexture;

		public DragableSprite dragSprite;

		[Header("Holders and positions")]
		private List<HolderSpot> holders;

		public List<HolderSpot> activatedHolders;

		public LeftOverPositions leftOverPositions;

		[Header("Utils")]
		public List<BaseInteractableWorkbench> interactables;

		public ChemlabEnable chemlabEnabler;

		public ChemlabDataStorage dataStorage;

		public List<Outline> everyOutline;

		public bool testScenario;

		public bool launchTutorial;

		private bool tutorialLaunchedAlready;

		private ItemDatabase database;

		private float deltaTime;

		/// <summary>
		/// With a 17 pixel texture, an offset of -8 puts the crosshair from 8 pixels before to 9
		/// after the screen centre.
		/// </summary>
		private int xPixels = -8;

		private int yPixels = -8;

		/// <summary>
		/// Static, so subscribers receive reactions from every chemlab table.
		/// </summary>
		public static event ReactionEvent OnReactionFinish;

		public void ReactionFinish(ReactionType reaction)
		{
			if (ChemlabTable.OnReactionFinish != null)
			{
				ChemlabTable.OnReactionFinish(reaction);
			}
		}

		public override void Start()
		{
			base.Start();
			// New helper objects are created on each activation, replacing those from the previous
			// opening.
			inputController = new ChemlabInputController();
			grabController = new ChemlabGrabController();
			interactionReceiver = new ChemlabInteractionReceiver();
			dataStorage = GetComponent<ChemlabDataStorage>();
			if (!testScenario)
			{
				uiController.ShowInventoryView();
			}
			else
			{
				uiController.ShowReactionView();
			}
			DeactivateOutlines();
			// The tutorial turns off grabbing, hit outlines and interaction on every interactable.
			// OnTutorialFinished turns them back on.
			if (launchTutorial)
			{
				foreach (BaseInteractableWorkbench interactable in interactables)
				{
					interactable.canGrab = false;
					interactable.createOutlineAtHit = false;
					interactable.canInteract = false;
				}
				uiController.ShowReactionView();
				tutorialController.Init(this);
			}
			// The interaction receiver is initialised before the input controller that is given
			// it.
			interactionReceiver.Init(this);
			inputController.Init(cam, interactionReceiver, zoomCamera, base.transform.position, this);
			grabController.Init(this);
			(inputController as ChemlabInputController).controller = this;
			infoCanvas.PreInit(cam);
			InitializeHolders();
			// Passing null leaves every managed holder non-interactable and the activated list
			// empty.
			ManageHolders(null);
			if (!testScenario)
			{
				// In test scenarios no database is fetched, and AddItemToInventory then takes its
				// not-found branch.
				database = MonoSingleton<InventoryController>.Instance.Database;
			}
		}

		public override void Update()
		{
			base.Update();
			inputController.UpdateInput(grabController.isGrabbed);
			grabController.UpdatePosition(cubeToFollow.transform);
			if (launchTutorial)
			{
				tutorialController.UpdateTutorial();
			}
			if (dragSprite.isActiveAndEnabled)
			{
				dragSprite.UpdateDragablePosition(cam.transform, cubeToFollow.transform);
			}
			// Smooths the unscaled frame time, moving 10% toward each new frame. From 0.02 with a
			// 0.03 frame it becomes 0.021.
			deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		}

		private void OnGUI()
		{
			GUI.DrawTexture(new Rect(Screen.width / 2 + xPixels, Screen.height / 2 + yPixels, 17f, 17f), crosshairTexture);
		}

		public override void OnTutorialFinished()
		{
			base.OnTutorialFinished();
			launchTutorial = false;
			foreach (BaseInteractableWorkbench interactable in interactables)
			{
				interactable.canInteract = true;
				interactable.createOutlineAtHit = true;
				interactable.canGrab = true;
			}
		}

		public void CheckItemFromInventory()
		{
			Debug.Log("ChemlabTable :: CheckItemFromInventory");
			if (repairSlot.CurrentItem != null && repairSlot.CurrentItem.HasProperty("UseOnChemlab"))
			{
				PhialChemlab phialChemlab = Object.Instantiate(dataStorage.EmptyPhialPrefab, base.transform.position, dataStorage.EmptyPhialPrefab.transform.rotation);
				phialChemlab.Init();
				phialChemlab.transform.parent = base.transform;
				// Picks the product whose SubstanceName equals the slot item's name. If none
				// matches, Find returns null.
				phialChemlab.SetPhialContent(dataStorage.AvaliableProductsData.Find((PhialData c) => c.SubstanceName == repairSlot.CurrentItem.ItemData.Name), true);
				// The new phial is placed on the table and added to interactables, so outline and
				// tutorial loops include it.
				grabController.LeftItemOnTable(phialChemlab.interactable);
				RemoveItemFromInventory();
				interactables.Add(phialChemlab.interactable);
			}
		}

		private void RemoveItemFromInventory()
		{
			// Removes one item of that name. The slot is cleared whether or not the removal
			// succeeded.
			MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems(repairSlot.CurrentItem.Name, 1, out var removedAmount);
			if (removedAmount == 1)
			{
				Debug.Log($"Item <color=red>{repairSlot.CurrentItem.Name}</color> removed from inventory");
			}
			repairSlot.ItemHolder.SetItem(null);
		}

		public void TryAddToInventory()
		{
			if (grabController.currentGrabbedObject != null)
			{
				AddItemToInventory(grabController.currentGrabbedObject);
				// The object is added to the inventory first, then untracked and destroyed, and
				// the grab state is reset to Free.
				interactables.Remove(grabController.currentGrabbedObject);
				Object.Destroy(grabController.currentGrabbedObject.gameObject);
				grabController.currentGrabbedObject = null;
				grabController.status = ChemlabEnums.GrabReadinessStatus.Free;
			}
		}

		private void AddItemToInventory(BaseInteractableWorkbench itemToAdd)
		{
			Debug.Log(itemToAdd.name);
			// Looks up the database item by the object's name, so that name must match an item
			// name exactly.
			if ((bool)database && database.FindItemByName(itemToAdd.name, out var item))
			{
				SavableItem newItem = new SavableItem(item, 1, null);
				Debug.Log(newItem.Name);
				Debug.Log(MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(newItem));
				repairSlot.ItemHolder.SetItem(null);
			}
			else
			{
				Debug.Log("NotFound");
			}
		}

		public override void DragUiElem(DragableUIWorkbench uiDrag)
		{
			dragSprite.gameObject.SetActive(value: true);
			dragSprite.ActivateDragable(uiDrag.GetImage().sprite, uiDrag.CurrentSlot.CurrentItem.TranslationName);
		}

		public override void DropUiElem(DragableUIWorkbench uiDrag)
		{
			dragSprite.gameObject.SetActive(value: false);
		}

		public void InitializeHolders()
		{
			holders = new List<HolderSpot>();
			GetComponentsInChildren(holders);
			foreach (HolderSpot holder in holders)
			{
				holder.controller = this;
			}
			// FindAll builds a separate list, so removing from holders inside this loop is
			// allowed. Holders dedicated to Any are left out of substance-based management.
			foreach (HolderSpot item in holders.FindAll((HolderSpot c) => c.DedicatedSubstances.Contains(ChemlabEnums.TypeOfSubstance.Any)))
			{
				holders.Remove(item);
			}
			activatedHolders = new List<HolderSpot>();
		}

		public void ManageHolders(PhialChemlab phial)
		{
			activatedHolders.Clear();
			foreach (HolderSpot holder in holders)
			{
				holder.MakeSpotInteractable(false);
			}
			if (phial == null)
			{
				return;
			}
			// Enables only holders whose dedicated substances include the phial's substance type.
			List<HolderSpot> list = holders.FindAll((HolderSpot c) => c.DedicatedSubstances.Contains(phial.currentPhialData.SubstanceType));
			activatedHolders.AddRange(list);
			foreach (HolderSpot item in activatedHolders)
			{
				item.MakeSpotInteractable(true);
			}
		}

		public void ReactivateHolders()
		{
			// Enables every managed holder regardless of substance.
			foreach (HolderSpot holder in holders)
			{
				holder.MakeSpotInteractable(true);
			}
		}

		public override void ActivateTable()
		{
			base.ActivateTable();
			cam.gameObject.SetActive(value: true);
			// Re-runs Start, so every opening resets views, helpers and holder state.
			Start();
		}

		public override void DeactivateTable()
		{
			base.DeactivateTable();
			DeactivateOutlines();
			MovmentInfo.Instance.SetProperTip(InfoTyme.MOVEMENT);
			cam.gameObject.SetActive(value: false);
			interactionReceiver.OnItemReset();
		}

		public void DeactivateOutlines()
		{
			foreach (BaseInteractableWorkbench interactable in interactables)
			{
				if (interactable.outline != null)
				{
					interactable.outline.enabled = false;
				}
			}
		}

		/// <summary>
		/// Editor context command that rebuilds the list from children, replacing any entries added
		/// at runtime.
		/// </summary>
		[ContextMenu("Init")]
		public void InitializeInteractables()
		{
			interactables.Clear();
			GetComponentsInChildren(interactables);
		}
	}
}
