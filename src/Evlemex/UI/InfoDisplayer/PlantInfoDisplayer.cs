/*
 * Fills the plant panel for a planting spot. It shows the plant's name and its icon, found by
 * species name in the item database. It then picks one of three text layouts from the plant's
 * growth and durability, and sets a durability bar. When oxygen production is zero, the later rows
 * move up by one.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Evlemex.UI.InfoDisplayer
{
    public class PlantInfoDisplayer : BaseInfoDisplayer
    {
        [SerializeField] private TextMeshProUGUI plantName;
        [SerializeField] private Image plantAvatar;
        [SerializeField] private List<TextMeshProUGUI> infoTexts = new List<TextMeshProUGUI>();
        [SerializeField] private List<DisplayerSlider> sliders = new List<DisplayerSlider>();

        public override void InitPanel(PlaceForPlant stats)
        {
            base.InitPanel(stats);
            plantName.text = stats.plant.ItemToAdd.TranslationName;
            ItemData item;
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(stats.plant.speciesName, out item);
            plantAvatar.sprite = item.Icon;
            ResetInfoTexts();
            // Fully grown is checked first, so a ripe plant with zero durability still shows the
            // harvest layout. Only an unripe plant at or below zero durability counts as withered.
            if (stats.plant.growStatusFloatRange.Current == stats.plant.growStatusFloatRange.Max)
            {
                DisplayMaxPlantInfo(stats, item);
            }
            else
            {
                if (stats.plant.getDurability() <= 0f)
                {
                    DisplayWitheredPlantInfo(stats);
                }
                else
                {
                    DisplayGrowingPlantInfo(stats);
                }
            }
            // Example: durability 30 against a default of 60 fills the first slider to 0.5.
            sliders[0].slider.fillAmount = stats.plant.getDurability() / stats.plant.defaultDurability;
        }

        /// <summary>
        /// Row 0 shows the status and row 1 the fruit count. Next comes oxygen production when it
        /// is nonzero, then the stage as "current/max". Without oxygen, the stage moves up to row
        /// 2, so this layout uses up to four rows.
        /// </summary>
        private void DisplayMaxPlantInfo(PlaceForPlant stats, ItemData itemdata)
        { 
            infoTexts[0].text = Language.Get(KeyTranslation.FullyGrownPlant);
            infoTexts[1].text = Language.Get(KeyTranslation.PlantToCollect) + stats.plant.fruitCount.ToString();
            if (stats.plant.oxygenProduction != 0)
            {
                infoTexts[2].text = Language.Get(KeyTranslation.CO2ScrubberOxygenProduction) + " " + stats.plant.oxygenProduction.ToString();
                infoTexts[3].text = Language.Get(KeyTranslation.PlantStage) + stats.plant.PlantCurrentStage.ToString() + "/" + stats.plant.PlantMaxStage.ToString();
            }
            else
            {
				infoTexts[2].text = Language.Get(KeyTranslation.PlantStage) + stats.plant.PlantCurrentStage.ToString() + "/" + stats.plant.PlantMaxStage.ToString();
            }
        }

        /// <summary>
        /// Only row 0 is written; ResetInfoTexts has already cleared the rest.
        /// </summary>
        private void DisplayWitheredPlantInfo(PlaceForPlant stats)
        {
            infoTexts[0].text = Language.Get(KeyTranslation.WitheredPlant);
        }

        private void DisplayGrowingPlantInfo(PlaceForPlant stats)
        {
            // Scales the growth value to a percentage by maximum stage: divided by 0.66 for 2
            // stages, shown as is for 3, and halved otherwise. Example: 33 with 2 stages shows
            // "50.00 %"; 100 with 4 stages also shows "50.00 %".
            int plantMaxStage = stats.plant.ItemToAdd.GetPropertyValue("PlantMaxStage").Int.Current;
            if (plantMaxStage == 2)
            {
                infoTexts[0].text = Language.Get(KeyTranslation.GrowColon) + " " + (stats.plant.growStatusFloatRange.Current / 0.66f).ToString("F2") + " %";
            }
            else if (plantMaxStage == 3)
            {
                infoTexts[0].text = Language.Get(KeyTranslation.GrowColon) + " " + (stats.plant.growStatusFloatRange.Current).ToString("F2") + " %";
            }
            else
            {
                infoTexts[0].text = Language.Get(KeyTranslation.GrowColon) + " " + (stats.plant.growStatusFloatRange.Current / 2f).ToString("F2") + " %";
            }
            if (stats.plant.oxygenProduction != 0)
            {
                infoTexts[1].text = Language.Get(KeyTranslation.CO2ScrubberOxygenProduction) + " " + stats.plant.oxygenProduction.ToString();
                infoTexts[2].text = Language.Get(KeyTranslation.PlantStage) + stats.plant.PlantCurrentStage.ToString() + "/" + stats.plant.PlantMaxStage.ToString();
            }
            else
            {
                infoTexts[1].text = Language.Get(KeyTranslation.PlantStage) + stats.plant.PlantCurrentStage.ToString() + "/" + stats.plant.PlantMaxStage.ToString();
            }
        }

        private void ResetInfoTexts()
        {
            // Clearing first keeps the rows a layout does not use empty.
            foreach (var infoText in infoTexts)
            {
                infoText.text = "";
            }
        }
    }
}
