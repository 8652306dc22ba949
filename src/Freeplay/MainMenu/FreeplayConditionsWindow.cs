/*
 * Builds the freeplay start-conditions menu. It fills the dropdowns from localized strings and
 * data assets, and each change handler writes the selected index into a static
 * FreeplayStartConditions field that the game scene later saves. Awake fills all dropdowns,
 * detaches and places the Mars globe, then applies defaults through the same handlers, so the
 * static fields match the UI from the start. Landing-site changes also update the globe, image and
 * description, and starting-equipment changes rebuild the item list under equipmentsHolder.
 * Enabling and disabling the window shows and hides the globe.
 */
using Freeplay.Data;
using Evlemex;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Freeplay.MainMenu
{
    public class FreeplayConditionsWindow : MonoBehaviour
    {
        [SerializeField]
        private FreeplayTerrainTypes terrainTypes;

        [SerializeField]
        private TMP_Dropdown landingSite;

        [SerializeField]
        private TMP_Dropdown wealthResources;

        [SerializeField]
        private TMP_Dropdown intensificationWeather;

        [SerializeField]
        private TMP_Dropdown startingEquipment;

        [SerializeField]
        private TMP_Dropdown technologicalKnowledge;

        [SerializeField]
        private TMP_Dropdown consumptionParameters;

        [SerializeField]
        private Image landingImage;

        [SerializeField]
        private TextMeshProUGUI landingDescription;

        [SerializeField]
        private TextMeshProUGUI singleEquipmentTemplate;

        [SerializeField]
        private Transform equipmentsHolder;

        [SerializeField]
        private TMP_InputField inputNumberSeed;

        [SerializeField]
        private MainMenuMarsGlobeScript marsGlobe;

        [SerializeField]
        private Vector3 marsGlobePosition;

        /// <summary>
        /// The index into this list is the value stored in STARTING_EQUIPMENT, which FreeplaySetup
        /// uses to index its own list.
        /// </summary>
        [SerializeField]
        private List<FreeplayStartEquipment> equipmentsLists = new List<FreeplayStartEquipment>();

        private void Awake()
        {
            // Options are filled before SetDefaultValues so that the default indexes and the
            // handlers that follow refer to populated lists.
            SetupTerrainTypes();
            SetupWealthResources();
            SetupIntensificationWeather();
            SetupStartingEquipment();
            SetupTechnologicalKnowledge();
            SetupConsumptionParameters();

            // Detaches the globe from its parent and places it in world space at marsGlobePosition
            // with unit scale.
            marsGlobe.transform.SetNullParent();
            marsGlobe.transform.transform.position = marsGlobePosition;
            marsGlobe.transform.transform.localScale = new Vector3(1f, 1f, 1f);

            SetDefaultValues();
        }

        /// <summary>
        /// Each value is set and then its handler is called directly, so the static fields and
        /// dependent UI update whether or not the dropdown raises its own event. The defaults are
        /// the first landing site, normal resources, weather and consumption, equipment set 3 and
        /// basic technology.
        /// </summary>
        public void SetDefaultValues()
        {
            landingSite.value = 0;
            OnChangeLandingSite();

            wealthResources.value = 1;
            OnChangeWealthResources();

            intensificationWeather.value = 1;
            OnChangeIntensificationWeather();

            startingEquipment.value = 3;
            OnChangeStartingEquipment();

            technologicalKnowledge.value = 0;
            OnChangeTechnologicalKnowledge();

            consumptionParameters.value = 1;
            OnChangeConsumptionParameters();
        }

        private void SetupTerrainTypes()
        {
            landingSite.options.Clear();

            // One option per terrain type in list order, so the dropdown index equals the terrain
            // index used by SelectLandingSite and stored in TERRAIN_TYPES.
            for (int i = 0; i < terrainTypes.allTerrainTypes.Count; i++)
            {
                string terrainNameAndDiff = Language.Get(terrainTypes.allTerrainTypes[i].translationName);

                landingSite.options.Add(
                    new TMP_Dropdown.OptionData { text = terrainNameAndDiff });
            }

            landingSite.RefreshShownValue();
        }

        public void OnChangeLandingSite()
        {
            SelectLandingSite(landingSite.value);
            FreeplayStartConditions.TERRAIN_TYPES = landingSite.value;
        }

        private void SelectLandingSite(int index)
        {
            marsGlobe.OnLandingSelected(index);

            landingImage.sprite = terrainTypes.allTerrainTypes[index].image;
            string terrainDescription = Language.Get(terrainTypes.allTerrainTypes[index].translationDescription);
            landingDescription.text = terrainDescription;
        }

        private void SetupWealthResources()
        {
            wealthResources.options.Clear();

            // Option order defines the stored value: 0 is poor, 1 normal and 2 rich.
            wealthResources.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.PoorFreePlayConditionsWindow) });
            wealthResources.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.NormalFreePlayConditionsWindow) });
            wealthResources.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.RichFreePlayConditionsWindow) });

            wealthResources.RefreshShownValue();
        }

        public void OnChangeWealthResources()
        {
            FreeplayStartConditions.WEALTH_RESOURCES = wealthResources.value;
        }

        private void SetupIntensificationWeather()
        {
            intensificationWeather.options.Clear();

            // Stored values are 0 for delicate, 1 for normal and 2 for severe.
            intensificationWeather.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.DelicateFreePlayConditionsWindow) });
            intensificationWeather.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.NormalFreePlayConditionsWindow) });
            intensificationWeather.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.SevereFreePlayConditionsWindow) });

            intensificationWeather.RefreshShownValue();
        }

        public void OnChangeIntensificationWeather()
        {
            FreeplayStartConditions.INTENSIFICATION_WEATHER = intensificationWeather.value;
        }

        private void SetupStartingEquipment()
        {
            startingEquipment.options.Clear();

            for (int i = 0; i < equipmentsLists.Count; i++)
            {
                // Uses the translation when a key is set, otherwise the alternative name as plain
                // text.
                var equipmentList = equipmentsLists[i].translationName != KeyTranslation.None
                    ? Language.Get(equipmentsLists[i].translationName)
                    : equipmentsLists[i].alternatveName;
                startingEquipment.options.Add(
                    new TMP_Dropdown.OptionData { text = equipmentList });

            }

            startingEquipment.RefreshShownValue();
        }

        public void OnChangeStartingEquipment()
        {
            FreeplayStartConditions.STARTING_EQUIPMENT = startingEquipment.value;
            RefreshDescription(startingEquipment.value);
        }

        private void RefreshDescription(int index)
        {
            List<TextMeshProUGUI> textObjects =
                new List<TextMeshProUGUI>(equipmentsHolder.transform.
                GetComponentsInChildren<TextMeshProUGUI>(true));

            for (int i = 0; i < textObjects.Count; i++)
                textObjects[i].gameObject.SetActive(false);

            List<EquipmentData> equipments = equipmentsLists[index].GetAllEquipments();

            for (int i = 0; i < equipments.Count; i++)
            {
                if(i < textObjects.Count)
                {
                    string equipmentName = Language.Get(equipments[i].translation);
                    // For example, a stack of 2 shows as the translated name followed by " x 2".
                    textObjects[i].text = equipmentName + " x " + equipments[i].stack.ToString();
                    textObjects[i].gameObject.SetActive(true);
                }
                else
                {
                    TextMeshProUGUI newTextObject = Instantiate(singleEquipmentTemplate, equipmentsHolder);
                    string equipmentNameTwo = Language.Get(equipments[i].translation);
                    newTextObject.text = equipmentNameTwo + " x " + equipments[i].stack.ToString();
                    newTextObject.gameObject.SetActive(true);
                }
            }
        }

        private void SetupTechnologicalKnowledge()
        {
            technologicalKnowledge.options.Clear();

            // Stored values are 0 for basic, 1 for above average and 2 for advanced.
            technologicalKnowledge.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.BasicFreePlayConditionsWindow) });
            technologicalKnowledge.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.AboveAverageFreePlayConditionsWindow) });
            technologicalKnowledge.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.AdvancedFreePlayConditionsWindow) });

            technologicalKnowledge.RefreshShownValue();
        }

        public void OnChangeTechnologicalKnowledge()
        {
            FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = technologicalKnowledge.value;
        }

        private void SetupConsumptionParameters()
        {
            consumptionParameters.options.Clear();

            consumptionParameters.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.SlowerFreePlayConditionsWindow) });
            consumptionParameters.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.NormalFreePlayConditionsWindow) });
            consumptionParameters.options.Add(
                new TMP_Dropdown.OptionData { text = Language.Get(KeyTranslation.FasterFreePlayConditionsWindow) });

            // Normal is preselected here; SetDefaultValues sets the same value again and calls the
            // handler.
            consumptionParameters.value = 1;
            consumptionParameters.RefreshShownValue();
        }

        public void OnChangeConsumptionParameters()
        {
            FreeplayStartConditions.CONSUMPTION_PARAMETERS =
                consumptionParameters.value;
        }

        public void OnInputNumberSeedEdited()
        {
            // Empty or non-numeric text leaves the seed unchanged. A negative number is made
            // positive and written back to the field, so "-42" becomes 42 in both the field and
            // SEED_NUMBER.
            if (!inputNumberSeed.text.Equals("") &&
                int.TryParse(inputNumberSeed.text, out int parsedValue))
            {
                int inputValue = Mathf.Abs(parsedValue);
                inputNumberSeed.text = inputValue.ToString();
                FreeplayStartConditions.SEED_NUMBER = inputValue;
            }
        }

        private void OnEnable()
        {
            // While the window is open the globe is shown and the parent menu's mouse look is
            // turned off.
            marsGlobe.gameObject.SetActive(true);
            GetComponentInParent<Evlemex.MainMenu>().
                SetActiveUnistormMosueLook(false);
        }

        private void OnDisable()
        {
            marsGlobe.gameObject.SetActive(false);
        }

        public void OnBackClick()
        {
            // Shows the main menu asset, hides the player asset and turns mouse look back on,
            // undoing the change made in OnEnable.
            Evlemex.MainMenu mainMenu = GetComponentInParent<Evlemex.MainMenu>();

            mainMenu.SetActiveMainMenuAsset(true);
            mainMenu.SetActivePlayerAsset(false);
            mainMenu.SetActiveUnistormMosueLook(true);
        }
    }
}
