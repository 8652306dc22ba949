/*
 * Leads the player through the shredder/printer panel one step at a time. progressPanel, from 0 to
 * 10, chooses which buttons PreparePanel greys out and which single button it highlights. Clicking
 * the highlighted button runs OnClickActiveButton, which moves to the next step and rebuilds the
 * panel. PrintingEnd jumps to step 3. SwapEnd ends quest "14 UseCrusherPanel" when allowed and
 * jumps to step 10, which restores the buttons and refills the printing recipes. OpenPanel
 * schedules Check 0.3 s later to work out the step from the three progress flags and the quest
 * state, and ClosePanel cancels it. The flags are stored as a bool array under the
 * ProgressCrusherPanel key.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPrinterRecipes : MonoBehaviour
{
	public ShredderPrinterPanel shredderPanel;

	[Space(10f)]
	[SerializeField]
	private int progressPanel;

	[Header("Shrader panel main buttons")]
	public Button resourcesButton;

	public Button printingButton;

	public Button trailersButton;

	[Header("recipe blueprints buttons")]
	public Button AddButton;

	public Button plusButton;

	public Button minusButton;

	[Header("Manage rover trailers buttons")]
	public Button trailerChoiseButton;

	public Button manageButton;

	public Button arrowButton;

	public Button swapButton;

	[Space(10f)]
	public Color normalCol;

	public Color activeCol;

	public Color deactivCol;

	private TrailerChanger trailerChanger;

	/// <summary>
	/// Set by Check and cleared by ClosePanel. PrintingEnd and SwapEnd rebuild the buttons only
	/// while this is true.
	/// </summary>
	private bool isOpen;

	private bool isWaitForPrint;

	private bool wasPrinted;

	private bool isWaitForSwap;

	/// <summary>
	/// Set by every PreparePanel call and cleared only by UnlockAllPrintingRecipe at step 10.
	/// </summary>
	private bool panelIsLock;

	private List<RecipeSlot> blueprintsButtons = new List<RecipeSlot>();

	/// <summary>
	/// At most one button is highlighted at a time; ActivateButton ignores calls while this is set.
	/// </summary>
	private Button currentActiveButton;

	public bool testMode;

	private void Awake()
	{
		trailerChanger = GetComponent<TrailerChanger>();
	}

	private void Init()
	{
		BetterDebug.Log("Campaign", "TutorialPrinterRecipes::Init");
		// A missing ProgressCrusherPanel entry is taken as a first run, so one Container
		// semi-trailer is added. The flow then starts at step 0, and SwapEnd waits for a trailer
		// change.
		if (!UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.CheckIsEnd("14 UseCrusherPanel"))
		{
			if (!ES2.Exists("GameData?tag=ProgressCrusherPanel"))
			{
				shredderPanel.addNewSemiTrailer(Trailer.SemiTruckType.Container);
			}
			progressPanel = 0;
			PreparePanel();
			trailerChanger.OnTrailerChange += SwapEnd;
		}
		else if (UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission("14 UseCrusherPanel").MissionIsEnded)
		{
			ClearButtons();
		}
	}

	private void SaveGame()
	{
		try
		{
			// The order matters: LoadData reads index 0 as isWaitForPrint, 1 as wasPrinted and 2
			// as isWaitForSwap.
			bool[] values = new bool[3] { isWaitForPrint, wasPrinted, isWaitForSwap };
			ES2.Save(values, "GameData?tag=ProgressCrusherPanel");
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	private void LoadData()
	{
		if (ES2.Exists("GameData?tag=ProgressCrusherPanel"))
		{
			bool[] savedProgress = ES2.LoadArray<bool>("GameData?tag=ProgressCrusherPanel");
			isWaitForPrint = savedProgress[0];
			wasPrinted = savedProgress[1];
			isWaitForSwap = savedProgress[2];
		}
	}

	public void OpenPanel()
	{
		// Until "13 UnloadRocks" is ended the panel only shows the need-mission error. That error
		// is hidden again once the mission is done.
		if ((bool)UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance && !UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission("13 UnloadRocks").MissionIsEnded)
		{
			shredderPanel.ShowErrorNeedMission();
			return;
		}
		if (shredderPanel.GetCurrentErrorPanel() == ShredderPrinterPanel.ErrorPanel.NeedMission)
		{
			shredderPanel.HideError();
		}
		if (testMode)
		{
			shredderPanel.errorPanel.SetActive(value: false);
		}
		// If quest 14 is already ended, all three flags are set, so later Check and PrintingEnd
		// calls see a finished flow.
		if (!wasPrinted && (bool)UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance && UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission("14 UseCrusherPanel").MissionIsEnded)
		{
			ClearButtons();
			isWaitForSwap = (wasPrinted = (isWaitForPrint = true));
		}
		if (progressPanel != 10)
		{
			// Cancelling first means opening the panel again restarts the 0.3 s delay instead of
			// queuing a second Check.
			CancelInvoke("Check");
			Invoke("Check", 0.3f);
		}
		else if (panelIsLock)
		{
			ClearButtons();
			isWaitForSwap = (wasPrinted = (isWaitForPrint = true));
		}
	}

	private void Check()
	{
		// Steps change only while the panel is enabled, no error panel is shown, and the game is a
		// campaign.
		if (shredderPanel.enabled && !shredderPanel.errorPanel.activeSelf && DataManager.Instance.GetMode() == GameMode.Campaign)
		{
			isOpen = true;
			// The later checks override the earlier ones. For example, wasPrinted true gives 3,
			// but an ended quest 14 gives 10. isWaitForPrint without wasPrinted keeps the current
			// step, so the printing wait continues.
			if (!wasPrinted && !isWaitForPrint)
			{
				progressPanel = 0;
			}
			if (wasPrinted)
			{
				progressPanel = 3;
			}
			if (UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.GetMission("14 UseCrusherPanel").MissionIsEnded)
			{
				progressPanel = 10;
			}
			PreparePanel();
		}
	}

	private void PreparePanel()
	{
		panelIsLock = true;
		Button[] buttonsToDeactivate;
		switch (progressPanel)
		{
		case 0:
		{
			// Step 0: the main tabs and the plus/minus buttons are greyed, and the "Well" recipe
			// slot is highlighted.
			buttonsToDeactivate = new Button[5] { resourcesButton, trailersButton, printingButton, plusButton, minusButton };
			DeactivateButtons(buttonsToDeactivate);
			// Every slot whose name contains the text is passed on, but only the first one is
			// highlighted, because currentActiveButton is then set.
			ActiveRecipeSlot("Well");
			break;
		}
		case 1:
			ClearBlueprintsButtons();
			// With no Iron waiting for the printer, nothing is highlighted, and step 1 holds until
			// PreparePanel runs again.
			if (shredderPanel.printerPanelInventoryDropDown.ContainerToPrinter.GetItemCount("Iron") != 0)
			{
				ActivateButton(AddButton);
			}
			break;
		case 2:
			buttonsToDeactivate = new Button[1] { AddButton };
			DeactivateButtons(buttonsToDeactivate);
			DeactiveRecipeSlot();
			// Step 2 locks Add and the recipes; only PrintingEnd moves the flow on from here, to
			// step 3.
			isWaitForPrint = true;
			break;
		case 3:
			buttonsToDeactivate = new Button[6] { trailerChoiseButton, manageButton, swapButton, arrowButton, resourcesButton, printingButton };
			DeactivateButtons(buttonsToDeactivate);
			// Steps 3 to 8 highlight, in order: trailers tab, trailer choice, manage, arrow,
			// trailers tab again, swap. Each step greys the button from the step before.
			ActivateButton(trailersButton);
			break;
		case 4:
			buttonsToDeactivate = new Button[1] { trailersButton };
			DeactivateButtons(buttonsToDeactivate);
			ActivateButton(trailerChoiseButton);
			break;
		case 5:
			buttonsToDeactivate = new Button[1] { trailerChoiseButton };
			DeactivateButtons(buttonsToDeactivate);
			ActivateButton(manageButton);
			break;
		case 6:
			buttonsToDeactivate = new Button[1] { manageButton };
			DeactivateButtons(buttonsToDeactivate);
			ActivateButton(arrowButton);
			break;
		case 7:
			buttonsToDeactivate = new Button[1] { arrowButton };
			DeactivateButtons(buttonsToDeactivate);
			ActivateButton(trailersButton);
			break;
		case 8:
			buttonsToDeactivate = new Button[1] { trailersButton };
			DeactivateButtons(buttonsToDeactivate);
			ActivateButton(swapButton);
			// From here on the trailer change handled by SwapEnd completes the flow.
			isWaitForSwap = true;
			break;
		case 9:
		{
			buttonsToDeactivate = new Button[1] { swapButton };
			DeactivateButtons(buttonsToDeactivate);
			break;
		}
		case 10:
			isWaitForSwap = (wasPrinted = (isWaitForPrint = true));
			ClearButtons();
			UnlockAllPrintingRecipe();
			break;
		}
	}

	private void OnClickActiveButton()
	{
		progressPanel++;
		// The listener is removed before the rebuild, so a second click on the same button cannot
		// advance another step.
		currentActiveButton.onClick.RemoveListener(OnClickActiveButton);
		currentActiveButton = null;
		PreparePanel();
	}

	public void PrintingEnd()
	{
		// Ignored unless step 2 has started the printing wait. When it counts, the flow jumps to
		// step 3 whatever the current step is.
		if (isWaitForPrint)
		{
			wasPrinted = true;
			progressPanel = 3;
			if (isOpen)
			{
				PreparePanel();
			}
		}
	}

	public void SwapEnd(Trailer.SemiTruckType type)
	{
		// Removing its own subscription first means only the first trailer change counts.
		trailerChanger.OnTrailerChange -= SwapEnd;
		if (UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.CheckCanSetEnd("14 UseCrusherPanel"))
		{
			UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.QuestEnd("14 UseCrusherPanel");
		}
		// Step 10 is set even when CheckCanSetEnd refuses to end the quest.
		progressPanel = 10;
		if (isOpen)
		{
			PreparePanel();
		}
	}

	private void ActivateButton(Button button)
	{
		if (!(currentActiveButton != null))
		{
			// The button, its Text and every child Image (including the button's own) get
			// activeCol, and the click listener is added so a click advances the step.
			button.interactable = true;
			button.targetGraphic.color = activeCol;
			button.onClick.AddListener(OnClickActiveButton);
			currentActiveButton = button;
			Text buttonText = button.GetComponentInChildren<Text>();
			if ((bool)buttonText)
			{
				buttonText.color = activeCol;
			}
			foreach (Image image in button.transform.GetComponentsInChildren<Image>())
			{
				image.color = activeCol;
			}
		}
	}

	private void ClearActiveButton()
	{
		currentActiveButton.onClick.RemoveListener(OnClickActiveButton);
		currentActiveButton = null;
	}

	private void DeactivateButtons(Button[] buttons)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].interactable = false;
			// activeCol on the target graphic is how a highlighted button is recognised, so its
			// step listener is removed only then.
			if (buttons[i].targetGraphic.color == activeCol)
			{
				buttons[i].onClick.RemoveListener(OnClickActiveButton);
			}
			buttons[i].targetGraphic.color = deactivCol;
			Text buttonText = buttons[i].GetComponentInChildren<Text>();
			if ((bool)buttonText)
			{
				buttonText.color = deactivCol;
			}
			foreach (Image image in buttons[i].transform.GetComponentsInChildren<Image>())
			{
				image.color = deactivCol;
			}
		}
	}

	private void ActiveRecipeSlot(string name)
	{
		blueprintsButtons.Clear();
		blueprintsButtons.AddRange(shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>());
		for (int i = 0; i < blueprintsButtons.Count; i++)
		{
			if (blueprintsButtons[i].name.Contains(name))
			{
				ActivateButton(blueprintsButtons[i]);
			}
		}
	}

	private void DeactiveRecipeSlot()
	{
		blueprintsButtons.Clear();
		blueprintsButtons.AddRange(shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>());
		for (int i = 0; i < blueprintsButtons.Count; i++)
		{
			// Slots already showing deactivCol are skipped; the rest become non-interactive and
			// greyed.
			if (blueprintsButtons[i].targetGraphic.color != deactivCol)
			{
				blueprintsButtons[i].interactable = false;
				blueprintsButtons[i].targetGraphic.color = deactivCol;
				blueprintsButtons[i].GetComponentInChildren<Text>().color = deactivCol;
			}
		}
	}

	private void ClearBlueprintsButtons()
	{
		blueprintsButtons.Clear();
		blueprintsButtons.AddRange(shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>());
		for (int i = 0; i < blueprintsButtons.Count; i++)
		{
			// Only slots not already showing normalCol are made interactive and recoloured.
			if (!(blueprintsButtons[i].targetGraphic.color != normalCol))
			{
				continue;
			}
			if (!blueprintsButtons[i].interactable)
			{
				blueprintsButtons[i].interactable = true;
			}
			blueprintsButtons[i].targetGraphic.color = normalCol;
			Text buttonText = blueprintsButtons[i].GetComponentInChildren<Text>();
			if ((bool)buttonText)
			{
				buttonText.color = normalCol;
			}
			foreach (Image image in blueprintsButtons[i].transform.GetComponentsInChildren<Image>())
			{
				image.color = normalCol;
			}
		}
	}

	private void ClearButtons()
	{
		Button[] allButtons = new Button[10] { resourcesButton, trailersButton, printingButton, AddButton, plusButton, minusButton, trailerChoiseButton, manageButton, arrowButton, swapButton };
		for (int i = 0; i < allButtons.Length; i++)
		{
			// Null fields are skipped, so any unassigned button is ignored.
			if (allButtons[i] == null)
			{
				continue;
			}
			allButtons[i].interactable = true;
			// Highlighted buttons also lose the step listener, so they no longer advance
			// progressPanel.
			if (allButtons[i].targetGraphic.color == activeCol)
			{
				allButtons[i].onClick.RemoveListener(OnClickActiveButton);
			}
			allButtons[i].targetGraphic.color = normalCol;
			if ((bool)allButtons[i].GetComponentInChildren<Text>())
			{
				allButtons[i].GetComponentInChildren<Text>().color = normalCol;
			}
		}
	}

	public void ClosePanel()
	{
		// The step is kept; reopening the panel rebuilds the buttons through Check.
		CancelInvoke("Check");
		isOpen = false;
		if ((bool)currentActiveButton)
		{
			ClearActiveButton();
		}
	}

	private void OnDestroy()
	{
		if ((bool)UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance)
		{
			UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.QuestSystem.QuestController>.Instance.OnCampaignInit -= Init;
		}
		DataManager.OnSaveData -= SaveGame;
		DataManager.OnStartButtonClick -= LoadData;
		trailerChanger.OnTrailerChange -= SwapEnd;
	}

	private void UnlockAllPrintingRecipe()
	{
		// The recipe inventory is emptied, then refilled with the items of three categories in
		// order: PrinterBuildings, Small3DPrinter, Big3DPrinter.
		panelIsLock = false;
		UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.recipeInventory.Clear();
		UltimateSurvival.ItemDatabase database = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.Database;
		List<string> itemFromCategory = database.GetItemFromCategory("PrinterBuildings");
		for (int i = 0; i < itemFromCategory.Count; i++)
		{
			UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.recipeInventory.Add(itemFromCategory[i]);
		}
		itemFromCategory = database.GetItemFromCategory("Small3DPrinter");
		for (int j = 0; j < itemFromCategory.Count; j++)
		{
			UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.recipeInventory.Add(itemFromCategory[j]);
		}
		itemFromCategory = database.GetItemFromCategory("Big3DPrinter");
		for (int k = 0; k < itemFromCategory.Count; k++)
		{
			UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.recipeInventory.Add(itemFromCategory[k]);
		}
	}
}
