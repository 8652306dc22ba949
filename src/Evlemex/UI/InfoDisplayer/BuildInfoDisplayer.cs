/*
 * Fills a building info panel from a unit's vitals. Every text row and slider row is hidden first,
 * and only the rows written during the call are shown again. InitPanel picks one path: an
 * unfinished building shows only an incomplete notice, a well goes through SetWellInfo, and any
 * other unit goes through SetBuildingInfo and then SetBuildingSliders. Row 0 holds warnings, rows
 * from 1 upward hold usage and then production lines, and slider 0 holds health. For wells a
 * warning returns before any slider is set, while for other units a warning only cuts the text
 * rows short and the sliders still follow.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.WaterSpotSytem;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.UI.InfoDisplayer
{
    public class BuildInfoDisplayer : BaseInfoDisplayer
    {
        /// <summary>
        /// Rows are addressed by index, and the parent of each text is what gets shown or hidden,
        /// so each entry needs a parent object.
        /// </summary>
        [SerializeField] private List<TextMeshProUGUI> infoTexts = new List<TextMeshProUGUI>();
        /// <summary>
        /// Slider rows, each shown or hidden through the parent of its icon.
        /// </summary>
        [SerializeField] private List<DisplayerSlider> sliders = new List<DisplayerSlider>();

        [SerializeField] private TextMeshProUGUI buildingName;
        [SerializeField] private Image buildingAvatar;

        /// <summary>
        /// TextMeshPro alpha tags. Later rows wrap their repeated label in these, so the label
        /// keeps its width but is transparent and the values line up under the first row's visible
        /// label.
        /// </summary>
        private string transparentCode = "<alpha=#00>";
        private string visibleTextCode = "<alpha=#FC>";

        public override void InitPanel(GenericVitals stats)
        {
            base.InitPanel(stats);

            // The cast requires every GenericVitals passed here to be a UnitVitals; any other type
            // throws InvalidCastException.
            var unitVitals = (UnitVitals) stats;

            buildingName.text = stats.GetTranslationName();
            buildingAvatar.sprite = unitVitals.tabletIcon;

            // Clears the rows left from the previous unit; SetInfoText and the slider setters show
            // again only what this call writes.
            DisableInfoTexts();
            DisableSliders();

            //Building is not builded
            if (unitVitals.GetComponent<BuildingPiece>())
            {
                // IsNotBuilded is reached only once a BuildingPiece is known to exist, since it
                // reads that component's State.
                if (IsNotBuilded(unitVitals))
                {
                    SetInfoText(0, Language.Get(KeyTranslation.Incomplete));
                    return;
                }
            }

            // Wells take their own path and skip the generic building text and sliders.
            if (IsWell(unitVitals))
            {
                SetWellInfo(unitVitals);
                return;
            }

            // SetBuildingInfo may return early on a shortage, but the sliders below are still
            // filled.
            SetBuildingInfo(unitVitals);
            SetBuildingSliders(unitVitals);
        }

        private void SetWellInfo(UnitVitals unitVitals)
        {
            // Row 0 stays free for a warning, so usage and production start at row 1.
            var infoIndex = 1;

            Well well = unitVitals.GetComponent<Well>();
            // When CheckSpot reports a spot that isn't full, SimulateWellsValues runs for the
            // well's spot before any section value below is read.
            well.CheckSpot(out var notFullSpot);

            if (notFullSpot)
            {
                UltimateSurvivalMod.GameControllerSecond.Instance.WaterSpotController.SimulateWellsValues(
                    well.SpotNotMono);
            }

            // The two branches differ only in the constant 5 added to the displayed amounts while
            // canProduceEnergy is set.
            if (MainTimeControler.powerManager.canProduceEnergy)
            {
                // Supply counts as met when the gained value is within 0.001 of the per-10-minute
                // value, so tiny float differences don't trigger the warning.
                if (well._singleSectionManager.GetValuePer10MinNow() <=
                    well._singleSectionManager.getValueGained() + 0.001f)
                {
                    SetInfoText(infoIndex, Language.Get(KeyTranslation.UsageColon) + " ");
                    // Example: a gained value of 0.5 shows 5 + 0.5 * 6 = 8.00.
                    AddInfoText(infoIndex, (5 + well._singleSectionManager.getValueGained() * 6f).ToString("F2") +
                                           " <sprite=0>");
                    infoIndex++;
                }
                else
                {
                    // On a shortage, row 0 warns and row 1 shows shown amount over hourly value,
                    // e.g. gained 0.5 and hourly 4 give 8.00/9.00. The return skips production and
                    // sliders.
                    SetInfoText(0, Language.Get(KeyTranslation.NeedsPower));

                    SetInfoText(1,
                        (5 + well._singleSectionManager.getValueGained() * 6f).ToString("F2") + "/" +
                        (5 + well._singleSectionManager.GetValuePerHourNow()).ToString("F2") + " <sprite=0>");
                    return;
                }
            }
            else
            {
                if (well._singleSectionManager.GetValuePer10MinNow() <=
                    well._singleSectionManager.getValueGained() + 0.001f)
                {
                    SetInfoText(infoIndex, Language.Get(KeyTranslation.UsageColon) + " ");
                    AddInfoText(infoIndex, (well._singleSectionManager.getValueGained() * 6f).ToString("F2") +
                                           " <sprite=0>");
                    infoIndex++;
                }
                else
                {
                    SetInfoText(0, Language.Get(KeyTranslation.NeedsPower));

                    // Same layout without the added 5, e.g. gained 0.5 and hourly 4 give
                    // 3.00/4.00.
                    SetInfoText(1,
                        (well._singleSectionManager.getValueGained() * 6f).ToString("F2") + "/" +
                        well._singleSectionManager.GetValuePerHourNow().ToString("F2") + " <sprite=0>");
                    return;
                }
            }

            SetWellProduction(infoIndex, well);
            SetWellSliders(unitVitals, well);
        }

        /// <summary>
        /// Writes the water production line at infoIndex. Oxygen and methane lines are added only
        /// when their section managers hold devices, and those lines hide their label.
        /// </summary>
        private void SetWellProduction(int infoIndex, Well well)
        {
            // lastProduction is scaled by 6 like the other displayed amounts, e.g. 0.25 shows as
            // 1.50.
            SetInfoText(infoIndex, Language.Get(KeyTranslation.ProductionColon) + " " +
                                   (well.lastProduction * 6f).ToString("F2") + " <sprite=1>");
            infoIndex++;

            if (well._OxygenSectionManager.deviceInSection.Count > 0)
            {
                SetInfoText(infoIndex,
                    transparentCode + Language.Get(KeyTranslation.ProductionColon) + visibleTextCode + " " +
                    (well.lastProductionOxygen * 6f).ToString("F2") + " <sprite=2>");
                infoIndex++;
            }

            if (well._MethaneSectionManager.deviceInSection.Count > 0)
            {
                SetInfoText(infoIndex,
                    transparentCode + Language.Get(KeyTranslation.ProductionColon) + visibleTextCode + " " +
                    (well.lastProductionMethane * 6f).ToString("F2") + " <sprite=3>");
            }

        }

        /// <summary>
        /// Slider order for wells is health, then water, then oxygen and methane only when their
        /// sections hold devices.
        /// </summary>
        private void SetWellSliders(UnitVitals unitVitals, Well well)
        {
            var sliderIndex = 0;

            SetSlider(sliderIndex, unitVitals, "health");
            sliderIndex++;

            // A setter that bails on a zero fill still has its slot consumed here, so that slot
            // stays hidden and later sliders keep their positions.
            SetSlider(sliderIndex, well._waterSectionManager, "water");
            sliderIndex++;

            if (well._OxygenSectionManager.deviceInSection.Count > 0)
            {
                SetSlider(sliderIndex, well._OxygenSectionManager, "oxygen");
                sliderIndex++;
            }

            if (well._MethaneSectionManager.deviceInSection.Count > 0)
                SetSlider(sliderIndex, well._MethaneSectionManager, "methane");
        }

        /// <summary>
        /// Walks power, water, oxygen and methane consumption in that order, each consumed resource
        /// taking the next row from 1. The first missing resource writes its warning to rows 0 and
        /// 1 and ends the method, overwriting any usage line row 1 already held. When nothing is
        /// missing, production lines follow from the next free row.
        /// </summary>
        private void SetBuildingInfo(UnitVitals unitVitals)
        {
            var infoIndex = 1;

            if (IsConsumer(unitVitals.powerDevice))
            {
                // Power-consuming vehicles are handled entirely here and show only the battery
                // line or the power warning.
                if (unitVitals is VehicleUnitVitals vehicleVitals)
                {
                    if (vehicleVitals.CanDrive())
                    {
                        SetInfoText(1, Language.Get(KeyTranslation.BatteryLevel) + " " +
                                       ((int) (vehicleVitals.GetBatteryLevel() * 100)).ToString() + "%");
                        return;
                    }

                    SetInfoText(0, Language.Get(KeyTranslation.NeedsPower));
                    return;
                }

                // HasPower is reached only for a non-null device, since IsConsumer returned true.
                if (!HasPower(unitVitals.powerDevice))
                {
                    SetInfoText(0, Language.Get(KeyTranslation.NeedsPower));
                    // sectionAvailable is what the section can deliver. deviceShare is this device's share of it,
                    // in proportion to its demand. For example, a section giving 10 with the
                    // device asking 4 of the section's 20 gives 10 * 4 / 20 = 2.00.
                    var sectionAvailable = 0f;
                    var deviceShare = 0f;
                    var productionValue = 0f;
                    var storeValue = 0f;

                    // Unity's bool conversion treats a missing or destroyed section as false.
                    if (unitVitals.powerDevice.getSection())
                    {
                        sectionAvailable = unitVitals.powerDevice.getSection().GeHowManyCanGetPerHourNow(out productionValue, out storeValue);
                        deviceShare = sectionAvailable * (unitVitals.powerDevice.GetValuePerHourNow() /
                                           unitVitals.powerDevice.getSection().GetValuePerHourNow());
                    }
                    else
                    {
                        // Without a section, the device's own getHowManyCanGet is scaled by 6,
                        // e.g. 0.5 gives 3.00.
                        deviceShare = unitVitals.powerDevice.getHowManyCanGet() * 6f;
                    }

                    // Row 2 holds the device's share over its own hourly demand.
                    SetInfoText(2,
                        deviceShare.ToString("F2") + "/" + unitVitals.powerDevice.GetValuePerHourNow().ToString("F2") +
                        " <sprite=0>");

                    // For PieceParameters in a section, row 3 also shows the section's available
                    // amount against its demand.
                    if (unitVitals is PieceParameters && unitVitals.powerDevice.getSection())
                        SetInfoText(3,
                            Language.Get(KeyTranslation.StructureColon) + " " + sectionAvailable.ToString("F2") + "/" +
                            unitVitals.powerDevice.getSection().GetValuePerHourNow().ToString("F2") + " <sprite=0>");

                    return;
                }

                // With enough power the usage row shows the gained value times 6, e.g. 1.2 gives
                // 7.20.
                SetInfoText(infoIndex, Language.Get(KeyTranslation.UsageColon) + " ");
                AddInfoText(infoIndex, (unitVitals.powerDevice.getValueGained() * 6f).ToString("F2") + " <sprite=0>");
                infoIndex++;
            }

            // IsCostumer and IsConsumer both test the isConsume flag, on the two device types.
            if (IsCostumer(unitVitals.waterDevice))
            {
                if (!HasSubstance(unitVitals.waterDevice))
                {
                    SetInfoText(0, Language.Get(KeyTranslation.NeedsWater));
                    // Row 1 shows the gained value times 6 over the hourly demand, e.g. gained 0.5
                    // and demand 4 give 3.00/4.00.
                    SetInfoText(1,
                        (unitVitals.waterDevice.getValueGained() * 6f).ToString("F2") + "/" +
                        unitVitals.waterDevice.GetValuePerHourNow().ToString("F2") + " <sprite=1>");
                    return;
                }
                else
                {
                    // Unlike the power line, consumer lines show the hourly demand rather than the
                    // gained amount.
                    SetConsumer(infoIndex, unitVitals.waterDevice, " <sprite=1>");
                    infoIndex++;
                }
            }

            if (IsCostumer(unitVitals.oxygenDevice))
            {
                if (!HasSubstance(unitVitals.oxygenDevice))
                {
                    SetInfoText(0, Language.Get(KeyTranslation.NeedsOxygen));
                    SetInfoText(1,
                        (unitVitals.oxygenDevice.getValueGained() * 6f).ToString("F2") + "/" +
                        unitVitals.oxygenDevice.GetValuePerHourNow().ToString("F2") + " <sprite=2>");
                    return;
                }
                else
                {
                    SetConsumer(infoIndex, unitVitals.oxygenDevice, " <sprite=2>");
                    infoIndex++;
                }
            }

            if (IsCostumer(unitVitals.methaneDevice))
            {
                if (!HasSubstance(unitVitals.methaneDevice))
                {
                    SetInfoText(0, Language.Get(KeyTranslation.NeedsMethane));
                    SetInfoText(1,
                        (unitVitals.methaneDevice.getValueGained() * 6f).ToString("F2") + "/" +
                        unitVitals.methaneDevice.GetValuePerHourNow().ToString("F2") + " <sprite=3>");
                    return;
                }
                else
                {
                    SetConsumer(infoIndex, unitVitals.methaneDevice, " <sprite=3>");
                    infoIndex++;
                }
            }

            // Production rows continue from wherever consumption left off.
            SetBuildingProduction(unitVitals, infoIndex);
        }

        /// <summary>
        /// Only row 1 gets a visible label; later consumer rows hide theirs, so a column of values
        /// sits under one label.
        /// </summary>
        private void SetConsumer(int infoIndex, SingleWaterDevice device, string spriteCode)
        {
            if (infoIndex == 1)
                SetInfoText(infoIndex, Language.Get(KeyTranslation.UsageColon) + " ");
            else
                SetInfoText(infoIndex, transparentCode + Language.Get(KeyTranslation.UsageColon) + visibleTextCode + " ");

            AddInfoText(infoIndex, device.GetValuePerHourNow().ToString("F2") + spriteCode);
        }

        /// <summary>
        /// Power production always gets a visible label. Water, oxygen and methane lines show their
        /// label only when they land on producerStartIndex, that is when no earlier production line
        /// came first. Example: power and water from start row 1 put power on row 1 and water on
        /// row 2 with a hidden label.
        /// </summary>
        private void SetBuildingProduction(UnitVitals unitVitals, int infoIndex)
        {
            var producerStartIndex = infoIndex;

            if (IsProduces(unitVitals.powerDevice))
            {
                SetInfoText(infoIndex,
                    Language.Get(KeyTranslation.ProductionColon) + " " +
                    unitVitals.powerDevice.GetValuePerHourNow().ToString("F2") + " <sprite=0>");
                infoIndex++;
            }

            if (IsProduces(unitVitals.waterDevice))
            {
                SetProducer(infoIndex, producerStartIndex, unitVitals.waterDevice, " <sprite=1>");
                infoIndex++;
            }

            if (IsProduces(unitVitals.oxygenDevice))
            {
                SetProducer(infoIndex, producerStartIndex, unitVitals.oxygenDevice, " <sprite=2>");
                infoIndex++;
            }

            if (IsProduces(unitVitals.methaneDevice))
                SetProducer(infoIndex, producerStartIndex, unitVitals.methaneDevice, " <sprite=3>");
        }

        private void SetProducer(int infoIndex, int startIndex, SingleWaterDevice device, string spriteCode)
        {
            if (infoIndex == startIndex)
                SetInfoText(infoIndex, Language.Get(KeyTranslation.ProductionColon) + " ");
            else
                SetInfoText(infoIndex,
                    transparentCode + Language.Get(KeyTranslation.ProductionColon) + visibleTextCode + " ");

            AddInfoText(infoIndex, device.GetValuePerHourNow().ToString("F2") + spriteCode);
        }

        /// <summary>
        /// Slider order for other buildings is health, oxygen, water, methane, then battery. Only
        /// stores take a slot after health, and a store at zero fill still uses its slot while
        /// staying hidden.
        /// </summary>
        private void SetBuildingSliders(UnitVitals unitVitals)
        {
            var sliderIndex = 0;

            SetSlider(sliderIndex, unitVitals, "health");
            sliderIndex++;

            if (IsStore(unitVitals.oxygenDevice))
            {
                SetSlider(sliderIndex, unitVitals.oxygenDevice, "oxygen");
                sliderIndex++;
            }

            if (IsStore(unitVitals.waterDevice))
            {
                SetSlider(sliderIndex, unitVitals.waterDevice, "water");
                sliderIndex++;
            }

            if (IsStore(unitVitals.methaneDevice))
            {
                SetSlider(sliderIndex, unitVitals.methaneDevice, "methane");
                sliderIndex++;
            }

            // IsStore on the unit is true only when it carries a BatteryContainer, so the
            // GetComponent below finds one.
            if (IsStore(unitVitals))
            {
                SetSlider(sliderIndex, unitVitals.GetComponent<BatteryContainer>());
            }
        }

        private void DisableInfoTexts()
        {
            for (var i = 0; i < infoTexts.Count; i++)
            {
                // Hiding the parent hides the whole row; the text is left as it was until
                // SetInfoText overwrites it.
                infoTexts[i].transform.parent.gameObject.SetActive(false);
            }
        }

        private void DisableSliders()
        {
            for (var i = 0; i < sliders.Count; i++)
            {
                sliders[i].icon.transform.parent.gameObject.SetActive(false);
            }
        }

        private bool IsNotBuilded(UnitVitals vitals)
        {
            // Any state other than Builded counts as unfinished.
            return vitals.GetComponent<BuildingPiece>().State != PieceState.Builded;
        }

        private bool IsProduces(SinglePowerDevice device)
        {
            // A null or destroyed device counts as neither producing nor consuming.
            if (!device) return false;
            return device.isProductingEnergy;
        }

        private bool IsProduces(SingleWaterDevice device)
        {
            if (!device) return false;
            return device.isProduce;
        }

        private bool IsConsumer(SinglePowerDevice device)
        {
            if (!device) return false;
            return device.isConsume;
        }

        private bool IsCostumer(SingleWaterDevice device)
        {
            if (!device) return false;
            return device.isConsume;
        }

        private bool HasPower(SinglePowerDevice device)
        {
            return device.isEnoughValue();
        }

        private bool HasSubstance(SingleWaterDevice device)
        {
            return device.isEnoughValue();
        }

        private bool IsStore(UnitVitals device)
        {
            // For Unity objects, == null also catches destroyed components.
            if (device == null) return false;
            return device.GetComponent<BatteryContainer>();
        }

        private bool IsStore(SingleWaterDevice device)
        {
            if (device == null) return false;
            return device.isStore;
        }

        private bool IsWell(UnitVitals device)
        {
            return device.GetComponent<Well>();
        }

        private void SetSlider(int sliderIndex, BatteryContainer device)
        {
            // A zero fill ratio leaves the slider hidden. The index must already be within sliders
            // here, since it is read directly.
            if (device.getActualStore() / device.getMaxStore() == 0) return;

            sliders[sliderIndex].slider.fillAmount = device.getActualStore() / device.getMaxStore();
            sliders[sliderIndex].icon.sprite = GetSpriteFromLibrary("power");
            sliders[sliderIndex].icon.transform.parent.gameObject.SetActive(true);
        }

        private void SetSlider(int sliderIndex, UnitVitals device, string iconID)
        {
            // Indices past the configured sliders are ignored.
            if (sliderIndex >= sliders.Count) return;
            // Fill is current health over m_MaxHealth, e.g. 30 of 120 gives 0.25; zero health
            // leaves the slider hidden.
            if (device.Entity.Health.Get() / device.m_MaxHealth == 0) return;

            sliders[sliderIndex].slider.fillAmount = device.Entity.Health.Get() / device.m_MaxHealth;
            sliders[sliderIndex].icon.sprite = GetSpriteFromLibrary(iconID);
            sliders[sliderIndex].icon.transform.parent.gameObject.SetActive(true);
        }

        private void SetSlider(int sliderIndex, SingleWaterDevice device, string iconID)
        {
            if (sliderIndex >= sliders.Count) return;
            if (device.getActualStore() / device.getMaxStore() == 0) return;

            // Fill is actual store over max store, e.g. 30 of 120 gives 0.25.
            sliders[sliderIndex].slider.fillAmount = device.getActualStore() / device.getMaxStore();
            sliders[sliderIndex].icon.sprite = GetSpriteFromLibrary(iconID);
            sliders[sliderIndex].icon.transform.parent.gameObject.SetActive(true);
        }

        private void SetSlider(int sliderIndex, WaterSectionManager device, string iconID)
        {
            if (sliderIndex >= sliders.Count) return;

            if (device.getActualStore() / device.getMaxStore() == 0) return;

            sliders[sliderIndex].slider.fillAmount = device.getActualStore() / device.getMaxStore();
            sliders[sliderIndex].icon.sprite = GetSpriteFromLibrary(iconID);
            sliders[sliderIndex].icon.transform.parent.gameObject.SetActive(true);
        }

        private void SetInfoText(int textIndex, string text)
        {
            // Replaces the row text and shows its parent, so each row must be started with this
            // before AddInfoText.
            infoTexts[textIndex].text = text;
            infoTexts[textIndex].transform.parent.gameObject.SetActive(true);
        }

        private void AddInfoText(int textIndex, string text)
        {
            // Appends without showing the row, relying on an earlier SetInfoText for the same
            // index.
            infoTexts[textIndex].text += text;
        }
    }
}
