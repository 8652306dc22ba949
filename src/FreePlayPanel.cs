/*
 * Builds the free-play setup screen and writes each choice into the static fields of
 * FreeplayStartConditions. Each option row is a list of FreePlayTabButton, and a chosen button's
 * position in its list becomes the stored value. Picking an overall difficulty sets every row to
 * matching buttons, while changing a single row re-derives DIFFICULTY_LEVEL from the combined
 * values and shows or hides the achievements icon. The landing-site dropdown drives the Mars globe
 * and its description text, and the equipment row rebuilds a pooled grid of item icons. Opening
 * and closing go through MainMenuManager transitions and the MasterChangePanel selectable queue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _01_TelsaRen.Scripts.MainMenu;
using Freeplay.Data;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine.Serialization;

public class FreePlayPanel : MonoBehaviour, IUICancelElement
{
    /// <summary>
    /// The order of allTerrainTypes matches the dropdown's option order, so landingSite.value is
    /// used directly as an index into it.
    /// </summary>
    [SerializeField] private FreeplayTerrainTypes terrainTypes;
    [SerializeField] private TMP_Dropdown landingSite;
    /// <summary>
    /// Each button list below is paired with an int that holds the chosen button's index in that
    /// list; the On… methods copy these ints into FreeplayStartConditions.
    /// </summary>
    [SerializeField] private List<FreePlayTabButton> difficultyLevel;
    [SerializeField] private int difficultyLevelValue;
    [SerializeField] private List<FreePlayTabButton> wealthResources;
    [SerializeField] private int wealthResourcesValue;
    [SerializeField] private List<FreePlayTabButton> intensificationWeather;
    /// <summary>
    /// This value is stored reversed: button index i stores 2 - i, so the first button stores 2,
    /// which the easy check counts as easy.
    /// </summary>
    [SerializeField] private int intensificationWeatherValue;
    [SerializeField] private List<FreePlayTabButton> technologicalKnowledge;
    [SerializeField] private int technologicalKnowledgeValue;
    [SerializeField] private List<FreePlayTabButton> consumption;
    [SerializeField] private int consumptionParametersValue;
    [SerializeField] private List<FreePlayTabButton> startingEquipment;
    [SerializeField] private int startingEquipmentValue;
    [SerializeField] private Image landingImage;
    [SerializeField] private TextMeshProUGUI landingDescription;

    /// <summary>
    /// Indexed by startingEquipmentValue, so it needs one entry for each button in
    /// startingEquipment.
    /// </summary>
    [SerializeField] private List<FreeplayStartEquipment> equipmentsLists = new List<FreeplayStartEquipment>();
    
    [SerializeField] private GameObject singleEquipmentTemplate;
    [SerializeField] private Transform equipmentsHolder;
    /// <summary>
    /// Pool of spawned equipment buttons. ChangeEquipmentGridTo adds to it and nothing here removes
    /// from it, so it only grows, and buttons beyond the current list stay hidden.
    /// </summary>
    [SerializeField] private List<Button> equipmentsAlreadyExist = new List<Button>();
    [SerializeField] private TextMeshProUGUI equipmentDescription;

    /// <summary>
    /// Used when an equipment entry matches no item in itemDatabase by either name.
    /// </summary>
    [SerializeField] private Sprite equipmentIconPlaceholder;

    [SerializeField] private TMP_InputField inputNumberSeed;

    private MainMenuMarsGlobeScript marsGlobe;

    [SerializeField] private UltimateSurvival.ItemDatabase itemDatabase;

    /// <summary>
    /// The difficulty button that SetDefaultValues applies, and through it the preset for every
    /// other row.
    /// </summary>
    [SerializeField] private FreePlayTabButton startingDifficultyLevel;
    
    [Header("Cancel Element references")]
    [SerializeField] private GameObject firstSelected;
    [SerializeField] private Button returnButton;
    [SerializeField] private MainMenuManager mainMenuManager;
    [SerializeField] private TweensManager tweensManager;
    [SerializeField] private FromRightSidePanel fromRightSidePanel;
    [SerializeField] private GameObject startPanel;
    [SerializeField] private AchievementsIconTransparencyChanger achievementImage;
    private const int MIN_LEVEL = 2;

    [Header("Grid sizes references")]
    [SerializeField] private GridLayoutGroup equipmentsHolderGrid;
    [SerializeField] private Vector2 cellSizeDefault;
    [SerializeField] private Vector2 cellSizeWide;

    [SerializeField] private Vector2 spacingDefault;
    [SerializeField] private Vector2 spacingWide;
    
    public TMP_Dropdown LandingSite
    {
        get => landingSite;
        set => landingSite = value;
    }

    public MainMenuMarsGlobeScript MarsGlobe
    {
        set => marsGlobe = value;
    }

    /// <summary>
    /// The dropdown options have to exist before SetDefaultValues selects index 0 and reads its
    /// description, so SetupTerrainTypes runs first.
    /// </summary>
    private void Awake()
    {
        SetupTerrainTypes();
        SetDefaultValues();
        OnChangeStartingEquipment();
    }

    /// <summary>
    /// Uses the width-to-height ratio: 2560x1080 gives about 2.37, so the wide cells apply, and
    /// 1920x1080 gives about 1.78, so the default cells apply. A ratio of exactly 2, such as
    /// 2160x1080, matches neither branch, and the grid keeps whatever it had before.
    /// </summary>
    public void ChangingPanelSizeAndPosForWideScreen()
    {
        if ((Screen.width / (float)Screen.height) > 2)
        {
            equipmentsHolderGrid.cellSize = cellSizeWide;
            equipmentsHolderGrid.spacing = spacingWide;
        }
        else if ((Screen.width / (float)Screen.height) < 2)
        {
            equipmentsHolderGrid.cellSize = cellSizeDefault;
            equipmentsHolderGrid.spacing = spacingDefault;
        }
    }
    
    private void SetupTerrainTypes()
    {
        // The options are cleared first so each call rebuilds the list instead of appending a
        // second copy.
        landingSite.options.Clear();
        for (int i = 0; i < terrainTypes.allTerrainTypes.Count; i++)
        {
            string terrainTypeString = Language.Get(terrainTypes.allTerrainTypes[i].translationName);

            landingSite.options.Add(new TMP_Dropdown.OptionData
            {
                text = terrainTypeString
            });
        }
        // Without this refresh the dropdown caption could still show text from before the rebuild.
        landingSite.RefreshShownValue();
    }

    public void SetDefaultValues()
    {
        // Setting value only picks the first terrain; the globe and the static condition are
        // updated by calling OnChangeLandingSite explicitly.
        landingSite.value = 0;
        OnChangeLandingSite();
        // ChangeDifficultyLevel overwrites this through ChangeStartingEquipment, so the value that
        // remains comes from the default difficulty button.
        startingEquipmentValue = 1;
        ChangeDifficultyLevel(startingDifficultyLevel);
    }

    public void OnChangeLandingSite()
    {
        SelectLandingSite(landingSite.value); 
        FreeplayStartConditions.TERRAIN_TYPES = landingSite.value;
    }

    /// <summary>
    /// Needs marsGlobe to have been set through MarsGlobe, and needs index to be a valid position
    /// in allTerrainTypes.
    /// </summary>
    private void SelectLandingSite(int index)
    {
        marsGlobe.OnLandingSelected(index);

        string terrainTypeDescriptionString = Language.Get(terrainTypes.allTerrainTypes[index].translationDescription);
        landingDescription.text = terrainTypeDescriptionString;
    }

    /// <summary>
    /// Equipment is the only row whose value is not copied from the button index in a separate
    /// step: the index is stored here, and then the grid and the static condition are both
    /// refreshed.
    /// </summary>
    public void ChangeStartingEquipment(FreePlayTabButton button)
    {
       
        int indexButton = startingEquipment.IndexOf(button);
        startingEquipmentValue = indexButton;
        button.TabGroup.OnClicked(button);
        button.TabGroup.ResetTabsAfterDifficultyChosen(button);
        OnChangeStartingEquipment();
        CheckDifficultyLevel();
        CheckAvailabilityOfAchievements();
    }

    public void OnChangeStartingEquipment()
    {
        FreeplayStartConditions.STARTING_EQUIPMENT = startingEquipmentValue;
        ChangeEquipmentGridTo(startingEquipmentValue);
    }

    /// <summary>
    /// Hides every pooled button, then shows and relabels one for each entry in the chosen list.
    /// For example, with 3 pooled buttons and 5 entries, buttons 0–2 are reused and 2 new ones are
    /// instantiated. With 5 pooled and 2 entries, the last 3 stay hidden.
    /// </summary>
    private void ChangeEquipmentGridTo(int index)
    {
        if(equipmentsAlreadyExist != null)
        {
            foreach (var t in equipmentsAlreadyExist)
            {
                t.gameObject.SetActive(false);
            }
        }

        List<EquipmentData> currentEquipments = equipmentsLists[index].GetAllEquipments();
        StringBuilder equipmentItemName=new StringBuilder();
        int alreadyExistCount = equipmentsAlreadyExist.Count;

        for (int i = 0; i < currentEquipments.Count; i++)
        {
            equipmentItemName.Clear();
            equipmentItemName.Append(Language.Get(currentEquipments[i].translation));
            equipmentItemName.Append(" x ");
            equipmentItemName.Append(currentEquipments[i].stack);
            GameObject button;
            // alreadyExistCount is read before the loop, so the buttons added inside the loop do
            // not shift this comparison.
            if (i >= alreadyExistCount)
            {
                button = Instantiate(singleEquipmentTemplate, equipmentsHolder);
                equipmentsAlreadyExist.Add(button.GetComponent<Button>());
            }
            else
            {
                button = equipmentsAlreadyExist[i].gameObject;
            }

            button.gameObject.SetActive(true);
            
            // The object name doubles as the display label, such as "<translated name> x 3", which
            // changeItemDescription later shows.
            button.name = equipmentItemName.ToString();
            // The lookup tries the database name first, then falls back to the translation key; if
            // both fail, itemData is null and the placeholder icon is used.
            if (!itemDatabase.FindItemByName(currentEquipments[i].databaseName, out var itemData))
            {
                itemDatabase.FindItemByTranslationName(currentEquipments[i].translation, out itemData);
            }
            if (itemData != null)
            {
                button.GetComponent<Image>().sprite = itemData.Icon;
            }
            else
            {
                button.GetComponent<Image>().sprite = equipmentIconPlaceholder;
            }
        }
    }

    /// <summary>
    /// Shows the label stored in the object's name by ChangeEquipmentGridTo.
    /// </summary>
    public void changeItemDescription(GameObject spawnedEquipment)
    {
        equipmentDescription.text = spawnedEquipment.name;
    }

    /// <summary>
    /// The checks run hard, then medium, then easy, and each match overwrites the one before, so
    /// easy wins over medium and medium over hard. With every value in 0–2, at least one check
    /// always matches, because failing both the medium and easy checks leaves exactly the hard
    /// combination.
    /// </summary>
    public static void CheckDifficultyLevel()
    {
        CheckHardLevelDifficulty();
        CheckMediumLevelDifficulty();
        CheckEasyLevelDifficulty();
    }

    /// <summary>
    /// Achievements are on for every derived difficulty except 0.
    /// </summary>
    private void CheckAvailabilityOfAchievements()
    {
        if (FreeplayStartConditions.DIFFICULTY_LEVEL == 0)
        {
            FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 0;
            HideAchievementsIcon();
        }
        else
        {
            FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 1;
            ShowAchievementsIcon();
        }
    }

    /// <summary>
    /// Applies a preset to every row. For example, button index 0 gives wealth 0, consumption 0,
    /// equipment 0, weather button 0 (stored as 2) and technology button 2. Each Change… call
    /// re-runs the difficulty check on partly updated statics; the final value is set by the last
    /// call.
    /// </summary>
    public void ChangeDifficultyLevel(FreePlayTabButton button)
    {
        
        int indexButton = difficultyLevel.IndexOf(button);

        button.TabGroup.OnClicked(button);
        button.TabGroup.ResetTabsAfterDifficultyChosen(button);
        
        difficultyLevelValue = indexButton;
        wealthResourcesValue = indexButton;
        intensificationWeatherValue = 2 - indexButton;
        technologicalKnowledgeValue = 2;
        consumptionParametersValue = indexButton;

        ChangeWealthParameter(wealthResources[indexButton]);
        ChangeIntensificationWeatherParameter(intensificationWeather[indexButton]);
        // Every preset uses technology button 2, and only technology values 0 and 1 count toward
        // easy, so this row never lowers the derived level.
        ChangeTechnologicalKnowledgeParameter(technologicalKnowledge[2]);
        ChangeConsumptionParameters(consumption[indexButton]);
        // This call comes last, so its difficulty and achievements check is the first one to see
        // all five rows already updated.
        ChangeStartingEquipment(startingEquipment[indexButton]);
    }

    /// <summary>
    /// Hard needs all four extremes together; technology is not part of it.
    /// </summary>
    private static void CheckHardLevelDifficulty()
    {
        if (FreeplayStartConditions.WEALTH_RESOURCES == 2 && 
            FreeplayStartConditions.INTENSIFICATION_WEATHER == 0 && 
            FreeplayStartConditions.CONSUMPTION_PARAMETERS == 2 && 
            FreeplayStartConditions.STARTING_EQUIPMENT == 2)
        {
            FreeplayStartConditions.DIFFICULTY_LEVEL = 2;
        }
    }
    
    /// <summary>
    /// Any single middle value is enough to make the level medium.
    /// </summary>
    private static void CheckMediumLevelDifficulty()
    {
        if (FreeplayStartConditions.WEALTH_RESOURCES == 1|| 
            FreeplayStartConditions.INTENSIFICATION_WEATHER == 1 || 
            FreeplayStartConditions.CONSUMPTION_PARAMETERS == 1 || 
            FreeplayStartConditions.STARTING_EQUIPMENT == 1 )
        {
            FreeplayStartConditions.DIFFICULTY_LEVEL = 1;
        }
    }
    
    /// <summary>
    /// Any single easy value overrides the rest. For example, wealth 2, weather 0, consumption 2,
    /// equipment 2 but technology 1 ends at 0.
    /// </summary>
    private static void CheckEasyLevelDifficulty()
    {
        if (FreeplayStartConditions.WEALTH_RESOURCES == 0 || 
            FreeplayStartConditions.INTENSIFICATION_WEATHER == 2 ||
            FreeplayStartConditions.CONSUMPTION_PARAMETERS == 0 ||
            FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE == 0 ||
            FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE == 1 ||
            FreeplayStartConditions.STARTING_EQUIPMENT == 0)
        {
            FreeplayStartConditions.DIFFICULTY_LEVEL = 0;
        }
    }
    
    /// <summary>
    /// Each row method below follows the same order: store the index, recolor the group, copy the
    /// value to FreeplayStartConditions, and only then re-derive difficulty and achievements, which
    /// read the statics rather than the fields.
    /// </summary>
    public void ChangeWealthParameter(FreePlayTabButton button)
    {
        int indexButton = wealthResources.IndexOf(button);
        wealthResourcesValue = indexButton;
      
        button.TabGroup.OnClicked(button);
        button.TabGroup.ResetTabsAfterDifficultyChosen(button);
        
        OnChangeWealthResources();
        CheckDifficultyLevel();
        CheckAvailabilityOfAchievements();
    }

    public void OnChangeWealthResources()
    {
        FreeplayStartConditions.WEALTH_RESOURCES = wealthResourcesValue;
    }

    public void ChangeIntensificationWeatherParameter(FreePlayTabButton button)
    {
        int indexButton = intensificationWeather.IndexOf(button);
       
        // The order is reversed here, matching ChangeDifficultyLevel, so that the first weather
        // button pairs with the easy presets.
        intensificationWeatherValue = 2 - indexButton;

        button.TabGroup.OnClicked(button);
        button.TabGroup.ResetTabsAfterDifficultyChosen(button);
        
        OnChangeIntensificationWeather();
        CheckDifficultyLevel();
        CheckAvailabilityOfAchievements();
    }

    public void OnChangeIntensificationWeather()
    {
        FreeplayStartConditions.INTENSIFICATION_WEATHER = intensificationWeatherValue;
    }
    
    public void ChangeTechnologicalKnowledgeParameter(FreePlayTabButton button)
    {
        int indexButton = technologicalKnowledge.IndexOf(button);
        technologicalKnowledgeValue = indexButton;

        button.TabGroup.OnClicked(button);
        button.TabGroup.ResetTabsAfterDifficultyChosen(button);
        
        OnChangeTechnologicalKnowledge();
        CheckDifficultyLevel();
        CheckAvailabilityOfAchievements();
    }

    public void OnChangeTechnologicalKnowledge()
    {
        FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = technologicalKnowledgeValue;
    }
    
    public void ChangeConsumptionParameters(FreePlayTabButton button)
    {
        int indexButton = consumption.IndexOf(button);
        consumptionParametersValue = indexButton;

        button.TabGroup.OnClicked(button);
        button.TabGroup.ResetTabsAfterDifficultyChosen(button);
        
        OnChangeConsumptionParameters();
        CheckDifficultyLevel();
        CheckAvailabilityOfAchievements();
    }

    public void OnChangeConsumptionParameters()
    {
        FreeplayStartConditions.CONSUMPTION_PARAMETERS = consumptionParametersValue;
    }       

    /// <summary>
    /// Empty or unparsable text leaves SEED_NUMBER unchanged. A parsed "-42" becomes 42, and that
    /// value is also written back into the field.
    /// </summary>
    public void OnInputNumberSeedEdited()
    {
        if (!inputNumberSeed.text.Equals("") && int.TryParse(inputNumberSeed.text, out int parsedSeed))
        {
            int value = Mathf.Abs(parsedSeed);

            inputNumberSeed.text = value + "";
            
            FreeplayStartConditions.SEED_NUMBER = value;
        }
    }

    public void checkIfInputNumberIsvalid()
    {
        // Any character that is not a digit clears the whole field, including a leading minus
        // sign. Empty text passes, since All is true on no characters.
        if (!inputNumberSeed.text.All(char.IsDigit))
        {
            inputNumberSeed.text = "";
        }
    }
    
    /// <summary>
    /// Defers the open until no menu transition is running, whereas OpenFreeplay on its own would
    /// just return early.
    /// </summary>
    public void WaitAndOpenFreeplay()
    {
        ExecuteAfter.Condition(() => !mainMenuManager.IsTransitionCorutineRunning, () =>
        {
            OpenFreeplay();
        });
    }

    public void OpenFreeplay()
    {
        if (mainMenuManager.IsTransitionCorutineRunning)
        {
            return;
        }
        mainMenuManager.transitionToPanel(gameObject);
        // The panel registers at queue index 1, which CloseFreeplay removes again.
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 1);
        EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        mainMenuManager.TransitionToNight();
        tweensManager.cameraRotateUpFreeplay();
    }

    /// <summary>
    /// Returns early while a transition runs, like OpenFreeplay, so repeated presses during a
    /// transition do nothing.
    /// </summary>
    public void CloseFreeplay()
    {
        if (mainMenuManager.IsTransitionCorutineRunning)
        {
            return;
        }
        mainMenuManager.transitionToPanel(startPanel);
        GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(1);
        GameControllerSecond.MasterChangePanel.SelectLastSelected();
        mainMenuManager.TransitionToDay();
        tweensManager.cameraRotateToDefault();
        fromRightSidePanel.offScreenTween();
    }

    public void MainButtonClick()
    {
        OpenFreeplay();
    }

    private void ShowAchievementsIcon()
    {
        achievementImage.FadeIn();
    }

    private void HideAchievementsIcon()
    {
        achievementImage.FadeOut();
    }

    /// <summary>
    /// CloseFreeplay already removes this panel's queue entry, so removeElement stays false. The
    /// method returns true even when CloseFreeplay returned early during a transition.
    /// </summary>
    public bool OnCancel(out bool removeElement)
    {
        removeElement = false;
        CloseFreeplay();
        return true;
    }

    public void OnCancelForce()
    {
    }

    /// <summary>
    /// Vertical scroll returns false and horizontal returns true; neither has any other effect.
    /// </summary>
    public bool OnScrollVertical(float value)
    {
        return false;
    }

    public bool OnScrollHorizontal(float value)
    {
        return true;
    }

    public GameObject GetFirstSelected()
    {
        return firstSelected;
    }
}
