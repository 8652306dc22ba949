/*
 * Runs the workbench station where the player repairs, upgrades and assembles boards. Start
 * creates the input, grab and interaction helpers, initializes every sub-controller with this
 * table and picks the repair or inventory view. ActivateTable swaps the world camera for the table
 * camera and calls Start again, so each activation gets fresh helpers. Update drives input,
 * grabbing, movement, slots, the tutorial and board rotation each frame. DeactivateTable undoes
 * activation and swaps the cameras back after a delay. Boards are BaseVariant objects looked up by
 * name, and LoadTableSetting restores a saved board and tool package.
 */
using UnityEngine;
using System.Collections.Generic;
using cakeslice;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvivalMod;
using System.Collections;

namespace WBench
{
	public class WorkbenchTable : BaseTable
	{
		private Camera worldCamera;
		/// <summary>
		/// Resolved lazily from the player's RaycastManagerFromObj on the first read while the
		/// backing field is null.
		/// </summary>
		public Camera WorldCamera
		{
			get
			{
				if (worldCamera == null)
				{
					WorldCamera = GameControllerSecond.Instance.PlayerDayCycle.gameObject.GetComponent<RaycastManagerFromObj>().m_WorldCamera;
				}
				return worldCamera;
			}
			set => worldCamera = value;
		}
		[Header("Controllers")]
		public WorkbenchMovementController movementController;
		public WorkbenchGrabController grabController;
		public WorkbenchUIController uIController;
		public WorkbenchTutorialController tutorialController;
		public UpgraderController upgradeController;
		public RepairController repairController;
		public AssemblyController assemblyController;
		public WorkbenchSlotController slotController;
		[Space]
		[Header("Camera")]
		public ItemCanvas infoCanvas;
		public GameObject root;
		public JoyLook joyLook;
		public GameObject monitorArm;
		public Camera ZoomCamera;
		[Space]
		[Header("UI")]
		public Texture crosshairTexture;
		/// <summary>
		/// Pixel offset of the crosshair's top-left corner from the screen centre, used by OnGUI.
		/// </summary>
		private int xPixels = -8;
		private int yPixels = -8;
		public DragableSprite dragSprite;
		public NotificationWorkbench workbenchNotification;
		[Space]
		[Header("Dynamic variables, set during playtime")]
		public ToolInteractableWorkbench currentToolInUse;
		public BaseInteractableWorkbench currentRaycastedObject;
		public ToolInteractableWorkbench handTool;
		public BaseVariant currentVariant;
		public RotationWorkbench boardRotation;
		public List<GameObject> dummyPartsToDestroy;
		public bool canClose = true;
		public Transform plytka;
		private Vector3 basePosition;
		private int basetQuality;
		[Space]
		[Header("Boards - Lists to create dictionary")]
		public List<BaseVariant> availableVariants;
		public List<string> variantsNames;
		public Dictionary<string, BaseVariant> variantsDict;
		[Space]
		[Header("Objects on workbench, initialized by WorkbenchInitializator script")]
		public List<Outline> everyOutline;
		public List<BaseInteractableWorkbench> everyInteractable;
		public bool testScenario;
        public bool launchTutorial;
		public bool tutorialLaunchedAlready;
        public GameObject wrongplace;
        public override void Start()
		{
			// Because ActivateTable calls Start, these helpers and dummyPartsToDestroy are
			// replaced on each activation and their earlier contents are dropped.
			grabController = new WorkbenchGrabController();
			inputController = new WorkbenchInputController();
			if (uIController == null)
			{
				uIController = GetComponentInChildren<WorkbenchUIController>();
			}
			interactionReceiver = new WorkbenchInteractionReceiver();
			dummyPartsToDestroy = new List<GameObject>();
			WorldCamera = PlayerDayCycle.Instance.gameObject.GetComponent<RaycastManagerFromObj>().m_WorldCamera;
			cam.gameObject.SetActive(true);
			movementController.Init(this, root, joyLook);
			// inputController is handed interactionReceiver, which is why the receiver is created
			// above, before this call.
			inputController.Init(cam, interactionReceiver, ZoomCamera, plytka.position, this);
			interactionReceiver.Init(this);
			grabController.Init(this);
			infoCanvas.PreInit(cam);
			uIController.Init(this);
			slotController.Init(this);
			upgradeController.Init(this);
			repairController.Init(this);
			assemblyController.Init(this);
			// Null entries are skipped, so the list may hold missing outlines.
			foreach (Outline outline in everyOutline)
			{
				if (outline != null)
				{
					outline.enabled = false;
				}
			}
			foreach (BaseInteractableWorkbench baseInteractableWorkbench in everyInteractable)
			{
				baseInteractableWorkbench.controller = this;
			}
			// Test mode loads the first available variant at durability 0 and shows a test
			// notification, skipping the inventory and tutorial checks.
			if (testScenario)
			{
				currentVariant = availableVariants[0];
				currentVariant.gameObject.SetActive(true);
				currentVariant.Init(this, cam, 0f);
				boardRotation = currentVariant.GetComponent<RotationWorkbench>();
				uIController.ShowRepairView();
				workbenchNotification.Init(currentVariant.transform, "Test////", 1f, WorkbenchEnums.NotificationType.Information);
			}
            else
            {
				// At tutorial step 26, with no board loaded and no tutorial running, one BoardAntB
				// is taken from the main inventory, and the hotbar is asked for count minus fail
				// more. This only sets launchTutorial; it does not start the LaunchTutorial
				// coroutine.
				if (TutorialController.Instance.currID == 26 && currentVariant == null && !tutorialLaunchedAlready)
				{
					if (MonoSingleton<InventoryController>.Instance.mainInventory.GetItemCount("BoardAntB") > 0 || GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount("BoardAntB") > 0)
					{
						int count = 1;
						int fail = 0;
						MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems("BoardAntB", count, out fail);
						if (fail < count)
						{
							GameControllerSecond.hotbar.m_HotbarContainer.RemoveItems("BoardAntB", count - fail, out fail);
						}
					}
					launchTutorial = true;
				}
				// Built from scratch on every Start, since CreateVariantsDict always begins with a
				// new dictionary.
				CreateVariantsDict();
				if (currentVariant != null)
				{
					uIController.ShowRepairView();
				}
				else
				{
					uIController.ShowInventoryView();
				}
				// A running tutorial forces the repair view, whatever the branch above chose.
				if (tutorialLaunchedAlready)
				{
					uIController.ShowRepairView();
				}
			}
		}

		public override void Update()
		{
			// isGrabbed is read before this frame's input is handled; the grabbed object then
			// follows cubeToFollow.
			inputController.UpdateInput(grabController.isGrabbed);
			grabController.UpdatePosition(cubeToFollow.transform);
			movementController.UpdatePlayerPosition(root, cam);
			slotController.UpdateController();
			// Tutorial steps advance only while a tutorial is running, and board rotation updates
			// only while a board is loaded.
			if (tutorialController != null && tutorialLaunchedAlready)
			{
				tutorialController.UpdateTutorial();
			}
			if (boardRotation != null)
			{
				boardRotation.UpdateRotation();
			}
			if (dragSprite.isActiveAndEnabled)
			{
				dragSprite.UpdateDragablePosition(cam.transform, cubeToFollow.transform);
			}
		}
		public void BreakCurrentBoard()
		{
			if (currentVariant != null)
			{
				// FindAll returns a new list, so AddToBroken can change repairedParts without
				// disturbing this loop.
				foreach (PathPart patchpart in currentVariant.repairedParts.FindAll((BasePart c) => c.TypeOfPart == WorkbenchEnums.PartType.Path))
				{
					patchpart.BreakPart();
					currentVariant.AddToBroken(patchpart);
				}
				// The foreach casts each remaining element to VariantPart.
				foreach (VariantPart variantpart in currentVariant.repairedParts)
				{
					variantpart.BreakPart();
				}
				List<BasePart> parts = currentVariant.repairedParts;
				int count = parts.Count;
				// count is read once before the loop, and index 0 is passed on each of the count
				// passes.
				for (int i = 0; i < count; i++)
				{
					currentVariant.AddToBroken(currentVariant.repairedParts[0]);
				}
			}
		}
		private void OnGUI()
		{
			// Draws a 21 by 21 green crosshair; with the -8 offsets its corner sits 8 pixels left
			// of and above the screen centre.
			GUI.DrawTexture(new Rect(Screen.width / 2 + xPixels, Screen.height / 2 + yPixels, 21f, 21f), crosshairTexture, ScaleMode.ScaleToFit, true, 0f, Color.green, 40f, 40f);
		}
        /// <summary>
        /// Shows the wrongplace object for 1.5 seconds; callers must run it with StartCoroutine.
        /// </summary>
        public IEnumerator WrongPlace()
        {
            wrongplace.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            wrongplace.SetActive(false);
        }
        #region Tutorial
        public void FailRepair()
		{
			// Cancels without returning the board to a slot, so the variant is reset and hidden;
			// nothing happens while a tutorial is running.
			OnBoardRepairCanceled(false);
		}
		public void BreakPath()
		{
			// Breaks only the first Path part found.
			BasePart path = currentVariant.repairedParts.Find((BasePart c) => c.TypeOfPart == WorkbenchEnums.PartType.Path);
			path.BreakPart();
			currentVariant.AddToBroken(path);
		}
		public IEnumerator LaunchTutorial()
		{
			currentVariant = availableVariants[0];
			currentVariant.gameObject.SetActive(true);
			// Durability 64 here matches the scale in LoadTableSetting, where a saved durability
			// of 1 becomes 64.
			currentVariant.Init(this, cam, 64f);
			boardRotation = currentVariant.GetComponent<RotationWorkbench>();
			// Every broken part is first marked repaired and moved to repairedParts, so the
			// tutorial starts with only the two parts chosen below broken.
			foreach (BasePart item in currentVariant.brokenParts)
			{
				item.isBroken = false;
			}
			currentVariant.repairedParts.AddRange(currentVariant.brokenParts);
			currentVariant.brokenParts.Clear();
			// Indices 0 and 7 of repairedParts are broken for the tutorial, so the board needs at
			// least eight parts there.
			VariantPart Beak = currentVariant.repairedParts[0] as VariantPart;
			Beak.BreakPart();
			currentVariant.AddToBroken(Beak);
			VariantPart ptaszekk = currentVariant.repairedParts[7] as VariantPart;
			ptaszekk.BreakPart();
			currentVariant.AddToBroken(ptaszekk);

			uIController.ShowRepairView();
			tutorialController.Init(this);
			tutorialLaunchedAlready = true;
			// Waits one frame before turning off outline-on-hit for every interactable.
			yield return null;
			foreach (BaseInteractableWorkbench baseInteractableWorkbench in everyInteractable)
			{
				baseInteractableWorkbench.createOutlineAtHit = false;
			}
		}

		public override void OnTutorialFinished()
		{
			// Both flags are cleared first because OnBoardRepairCanceled returns early while
			// tutorialLaunchedAlready is true.
			launchTutorial = false;
			tutorialLaunchedAlready = false;
			OnBoardRepairCanceled(true);
			MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems("Blueprint", 1);
			MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems("BoardAntB", 1);
			foreach (BaseInteractableWorkbench baseInteractableWorkbench in everyInteractable)
			{
				baseInteractableWorkbench.canInteract = true;
				baseInteractableWorkbench.createOutlineAtHit = true;
			}
			GetComponent<WorkbenchEnable>().DisableWorkbench();
		}

		public void OnRepairFinished()
		{
			// When the tutorial is at step 26, the quest is ended and interactables are re-enabled
			// with outline colour 0.
			if (TutorialController.Instance.currID == 26)
            {
				TutorialController.Instance.QuestEnd();

				tutorialLaunchedAlready = false;
				foreach (BaseInteractableWorkbench baseInteractableWorkbench in everyInteractable)
				{
					baseInteractableWorkbench.canInteract = true;
					baseInteractableWorkbench.createOutlineAtHit = true;
					baseInteractableWorkbench.outline.color = 0;
				}

				Debug.Log("<color=red>WorkbenchTable :: OnRepairFinished () - Tutorial mission done</color>");
			}
            // The list is not cleared here; the next Start replaces it.
            foreach (GameObject gameObject in dummyPartsToDestroy)
            {
                Destroy(gameObject);
            }
        }
        #endregion

        public override void DeactivateTable()
		{
			// The robots and the monitor arm are reattached before base.DeactivateTable runs; the
			// camera swap itself waits 0.7 s in TurnOffCam.
			upgradeController.animationController.ResetParent();
			repairController.animationController.ResetParent();
			monitorArm.transform.parent = transform;
			if (MonoSingleton<HPCirclePanel>.Instance != null)
			{
				MonoSingleton<HPCirclePanel>.Instance.hide();
			}
			base.DeactivateTable();
			StartCoroutine(TurnOffCam());
			interactionReceiver.OnItemReset();
			if (currentVariant)
			{
				currentVariant.pathMask.SetActive(false);
			}
			foreach (Outline outline in everyOutline)
			{
				if (outline != null)
				{
					outline.enabled = false;
				}
			}
			MovmentInfo.Instance.SetProperTip(InfoTyme.MOVEMENT);
		}
		private IEnumerator TurnOffCam()
		{
			// The death listener is removed only after this delay; OnPlayedDeath also removes it
			// directly.
			yield return new WaitForSeconds(0.7f);
			GameController.LocalPlayer.Death.RemoveListener(OnPlayedDeath);
			this.WorldCamera.gameObject.SetActive(true);
			cam.gameObject.SetActive(false);
			GameControllerSecond.helmetGUI.ShowHUDAfterWorkbenchUse();
		}
		private void OnPlayedDeath()
		{
			// Deactivates the table and swaps the cameras at once instead of after the TurnOffCam
			// delay, then shows the end view and sets canClose to false.
			DeactivateTable();
			GameController.LocalPlayer.Death.RemoveListener(OnPlayedDeath);
			this.WorldCamera.gameObject.SetActive(true);
			cam.gameObject.SetActive(false);
			GameControllerSecond.isInWorkingStation = false;
			MonoSingleton<EndGameView>.Instance.ShowView("Environment");
			GameControllerSecond.isInWorkingStation = false;
			canClose = false;
		}
		public override void ActivateTable()
		{
			// This listener is removed again by TurnOffCam or OnPlayedDeath.
			GameController.LocalPlayer.Death.AddListener(OnPlayedDeath);
			cam.gameObject.SetActive(true);
			if (WorldCamera == null)
			{
				WorldCamera = PlayerDayCycle.Instance.gameObject.GetComponent<RaycastManagerFromObj>().m_WorldCamera;
			}
			WorldCamera.gameObject.SetActive(false);
			GameControllerSecond.helmetGUI.HideHUDForWorkbench(cam);
			base.ActivateTable();
			if (currentVariant != null)
			{
				currentVariant.pathMask.SetActive(true);
			}
			// The monitor arm is detached from the table and given zero world rotation while the
			// table is in use.
			monitorArm.transform.parent = null;
			monitorArm.transform.rotation = Quaternion.Euler(Vector3.zero);
			upgradeController.animationController.UnRootRobot();
			repairController.animationController.UnRootRobot();
			MovmentInfo.Instance.SetProperTip(InfoTyme.WORKBENCH);
			// Start runs again at the end, so controllers, views and the tutorial check are
			// rebuilt for this session.
			Start();
		}
		public void PrepareForDestroy()
		{
			// Making the arm a child of the table again means it is destroyed along with the
			// table.
			monitorArm.transform.parent = transform;
			upgradeController.animationController.ResetParent();
			repairController.animationController.ResetParent();
		}
		public void AddPartToRelocated(VariantPart part)
		{
			currentVariant.AddToRelocated(part);
		}
		public void RemovePartFromRelocated(VariantPart part)
		{
			currentVariant.RemovePartFromRelocated(part);
		}
		public void CreateVariantsDict()
		{
			// Names and variants pair by index, so variantsNames needs at least as many entries; a
			// repeated name throws from Dictionary.Add.
			variantsDict = new Dictionary<string, BaseVariant>();
			for (int i = 0; i < availableVariants.Count; i++)
			{
				variantsDict.Add(variantsNames[i], availableVariants[i]);
			}
		}
		public void ShowNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
		{
			workbenchNotification.gameObject.SetActive(true);
			workbenchNotification.Init(pos, message, duration, notificationType);
		}
		public void LoadTableSetting(string boardName, float durability, int[] brokenParts, float upgradeDuration, string toolType, int level, float repairDuration = 0f, string repairToolType = null, int repairLevel = 0, float assemblyDuration = 0f, string assemblyToolType = null, int assemblyLevel = 0)
		{
			// A duration of -1 with a real tool type marks a last package. Last packages take
			// priority over packages still in progress, and upgrade comes before repair before
			// assembly, so at most one controller is restored. Example: toolType "None" with
			// repairToolType set and repairDuration 12 reaches the repair controller's
			// ContinueAfterLoad.
			bool hasUpgradeLastPackage = toolType != "None" && toolType != null && Mathf.Approximately(upgradeDuration, -1f);
			bool hasRepairLastPackage = repairToolType != "None" && repairToolType != null && Mathf.Approximately(repairDuration, -1f);
			bool hasAssemblyLastPackage = assemblyToolType != "None" && assemblyToolType != null && Mathf.Approximately(assemblyDuration, -1f);

			if (hasUpgradeLastPackage) 
			{ 
				upgradeController.SetLastPackageOnLoad(toolType, level);
			}
			else if (hasRepairLastPackage)
			{
				repairController.SetLastPackageOnLoad(repairToolType, repairLevel);
			}
			else if (hasAssemblyLastPackage)
			{
				assemblyController.SetLastPackageOnLoad(assemblyToolType, assemblyLevel);
			}
			else if (toolType != "None" && toolType != null && !Mathf.Approximately(upgradeDuration, -1f))
			{
				upgradeController.ContinueAfterLoad(upgradeDuration, toolType, level);
			}
			else if (repairToolType != "None" && repairToolType != null && !Mathf.Approximately(repairDuration, -1f))
			{
				repairController.ContinueAfterLoad(repairDuration, repairToolType, repairLevel);
			}
			else if (assemblyToolType != null && assemblyToolType != "None" && !Mathf.Approximately(assemblyDuration, -1f))
			{
				assemblyController.ContinueAfterLoad(assemblyDuration, assemblyToolType, assemblyLevel);
			}
			// The package state above is restored even when no board name was saved.
			if (string.IsNullOrEmpty(boardName))
			{
				return;
			}
			// The dictionary is built here when Start has not built it yet. An unknown name
			// returns without showing a board.
			if (variantsDict == null)
			{
				CreateVariantsDict();
			}
			if (variantsDict.ContainsKey(boardName))
			{
				currentVariant = variantsDict[boardName];
			}
			else
			{
				return;
			}
			currentVariant.gameObject.SetActive(true);
			currentVariant.pathMask.SetActive(false);
			boardRotation = currentVariant.GetComponent<RotationWorkbench>();
			// The saved durability is scaled by 64, so 0.5 becomes 32; the path mask stays off
			// until ActivateTable turns it on.
			currentVariant.Init(this, cam, durability * 64f);
			uIController.ShowRepairView();
		}
		public void OnBoardRepairCanceled(bool returnBoard = true)
		{
			// A running tutorial keeps its board, so a cancel does nothing.
			if (tutorialLaunchedAlready)
			{
				return;
			}
			ClearBoardUIPartsImage();
			if (returnBoard)
			{
				slotController.AddOrRemoveBoard(true);
			}
			else
			{
				currentVariant.ResetSetting();
				currentVariant.gameObject.SetActive(false);
			}
			currentVariant = null;
			slotController.ClearRepairView();
			uIController.ShowInventoryView();
		}
		private void ClearBoardUIPartsImage()
		{
			uIController.repairView.currentDisplayedParts.Clear();
			// Starts at child 1 so the first child stays. Destroy is deferred to the end of the
			// frame, so childCount does not shrink inside the loop.
			for (int i = 1; i < uIController.repairView.BoardImage.transform.childCount; i++)
			{
				Destroy(uIController.repairView.BoardImage.transform.GetChild(i).gameObject);
			}
		}
		public UltimateSurvival.GUISystem.Slot GetInitialSlot()
		{
			// Returns the slot of the object being dragged, or null when nothing is being dragged.
			if (!(inputController.currentDraggedObject == null))
			{
				return inputController.currentDraggedObject.CurrentSlot;
			}
			return null;
		}
		public override void DragUiElem(DragableUIWorkbench uiDrag)
		{
			dragSprite.gameObject.SetActive(true);
			dragSprite.ActivateDragable(uiDrag.GetImage().sprite, uiDrag.CurrentSlot.CurrentItem.TranslationName);
		}
		public override void DropUiElem(DragableUIWorkbench uiDrag)
		{
			dragSprite.gameObject.SetActive(false);
		}
		/// <summary>
		/// The inspector menu label is GetOutlines. GetComponentsInChildren with no arguments skips
		/// inactive objects, which everyOutline does not.
		/// </summary>
		[ContextMenu("GetOutlines")]
		public void TurnOffOutlines()
		{
			foreach (Outline outline in GetComponentsInChildren<Outline>())
			{
				if (outline != null)
				{
					outline.enabled = false;
				}
			}
		}
	}
}
