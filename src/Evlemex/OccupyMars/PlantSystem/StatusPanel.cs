/*
 * Drives a greenhouse status panel where each UI segment shows one plant container's supplied and
 * required water, power, nitrogen and soil, and lets the player change how much of the currently
 * selected resource a container gets. Edits enter through the plus/minus, target or need methods,
 * which dispatch on selectedParam to a per-resource setter. That setter writes the container,
 * pushes the difference to the building's water or power device, raises OnValueChange and
 * refreshes both the segment text and the resource balance texts. Segment navigation moves
 * activeSegmentIndex and firstSelected between usable segments. subscribeEvent hooks a periodic
 * refresh and a temperature listener that unSubscribeEvent and OnDestroy remove.
 */
using UnityEngine;
using System;
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

namespace Evlemex.OccupyMars.PlantSystem
{
    /// <summary>
    /// Base panel whose parameterless virtual edit methods are empty here; the overloads taking a
    /// BasePlantsContainer do the work, so an overriding panel has to pick which container an edit
    /// applies to.
    /// </summary>
    public class StatusPanel : ChangePanel
    {
        // ZDE JE EVENT TOHO CO SE DEJE PRI ZMENE HODNOTY - Změna PlusMinus hodnoty, změna textu ponechaného v inputu
        public PanelEventHandler OnValueChange;
        /// <summary>
        /// Cached building that every resource query and device update goes through; it is filled
        /// lazily from GH by GetBuildingWithPlants.
        /// </summary>
        protected IBuildingWithPlants buildingWithPlants;
        public GreenHouse GH; 

        /// <summary>
        /// Inspector-assigned label groups; the balance methods find the group to fill by matching
        /// its parameter to the resource being refreshed.
        /// </summary>
        public ResourceInfoPair[] resourceInfoPairs;
        /// <summary>
        /// Resource that the edit methods act on and that their text refresh targets; Soil is
        /// accepted here but falls through every edit switch without effect.
        /// </summary>
        public SelectedParam selectedParam;
        // Segment obsahuje vše co je potřeba v jednom UiSektoru
        public Segment[] plantsContainerUiSegment;
        /// <summary>
        /// Index of the segment whose text the per-resource setters refresh, so it should point at
        /// the segment of the container being edited.
        /// </summary>
        protected int activeSegmentIndex;

        public TextMeshProUGUI temperatureText;

        /// <summary>
        /// Guards subscribeEvent so that repeated calls add the update handler and temperature
        /// listener only once.
        /// </summary>
        protected bool updateEventSubscribed = false;

        [Serializable]
        public struct Segment
        {
            // Zde je odkaz na jeden řádek plantsContainerUiSegment v inspectoru
            [SerializeField] private Transform container;

            /// <summary>
            /// Each resource has an editable supplied input paired with a read-only required label;
            /// SetValues writes both halves of one pair together.
            /// </summary>
            [SerializeField] private TMP_InputField suppliedElec;
            [SerializeField] private TextMeshProUGUI requiredElec;
            [SerializeField] private TMP_InputField suppliedWat;
            [SerializeField] private TextMeshProUGUI requiredWat;
            [SerializeField] private TMP_InputField suppliedSoil;
            [SerializeField] private TextMeshProUGUI requiredSoil;
            [SerializeField] private TMP_InputField suppliedNitro;
            [SerializeField] private TextMeshProUGUI requiredNitro;
            [SerializeField] private Image growStatus;
            [SerializeField] private Image fruitImage;
            [SerializeField] private Selectable firstSelected;

            /// <summary>
            /// The getters below expose the same component references the struct holds, so text
            /// written through them lands on the shared UI objects even when the struct itself is a
            /// copy.
            /// </summary>
            public TextMeshProUGUI RequiredElec
            {
                get
                {
                    return requiredElec;
                }
            }

            public TextMeshProUGUI RequiredNitro
            {
                get
                {
                    return requiredNitro;
                }
            }

            public TextMeshProUGUI RequiredSoil
            {
                get
                {
                    return requiredSoil;
                }
            }

            public TextMeshProUGUI RequiredWat
            {
                get
                {
                    return requiredWat;
                }
            }

            public TMP_InputField SuppliedElec
            {
                get
                {
                    return suppliedElec;
                }
            }

            public TMP_InputField SuppliedNitro
            {
                get
                {
                    return suppliedNitro;
                }
            }

            public TMP_InputField SuppliedSoil
            {
                get
                {
                    return suppliedSoil;
                }
            }

            public TMP_InputField SuppliedWat
            {
                get
                {
                    return suppliedWat;
                }
            }

            /// <summary>
            /// Sets every present supplied input to zero text, soil without decimals; required
            /// labels are left as they are, and any missing input is skipped.
            /// </summary>
            public void ResetSegment()
            {
                if (suppliedElec)
                    suppliedElec.text = "0.00";
                if (suppliedNitro)
                    suppliedNitro.text = "0.00";
                if (suppliedWat)
                    suppliedWat.text = "0.00";
                if (suppliedSoil)
                    suppliedSoil.text = "0";
            }

            /// <summary>
            /// Nastavi input a total podle typu
            /// </summary>
            public void SetValues(SelectedParam selectedParam, string suppliedText, string requiredText)
            {
                // Only the pair matching the given resource is written; a value outside the four
                // cases writes nothing.
                switch (selectedParam)
                {
                    case SelectedParam.Water:
                        suppliedWat.text = suppliedText;
                        requiredWat.text = requiredText;
                        break;
                    case SelectedParam.Power:
                        suppliedElec.text = suppliedText;
                        requiredElec.text = requiredText;
                        break;
                    case SelectedParam.Nitrogen:
                        suppliedNitro.text = suppliedText;
                        requiredNitro.text = requiredText;
                        break;
                    case SelectedParam.Soil:
                        suppliedSoil.text = suppliedText;
                        requiredSoil.text = requiredText;
                        break;
                }
            }

            /// <summary>
            /// Transform.Find looks among the container's siblings by name, so a name with no match
            /// gives null and the following gameObject access throws.
            /// </summary>
            public void SetActiveGameObjectInParent(string gameobjectName, bool value)
            {
                 container.transform.parent.Find(gameobjectName).gameObject.SetActive(value);
            }

            /// <summary>
            /// EnableSegment(int) passes false and DesableSegment(int) passes true here, so hiding
            /// the container is what makes the segment count as active in IsActive.
            /// </summary>
            public void SetActiveContainerGameobject(bool value)
            {
                container.gameObject.SetActive(value);
            }

            /// <summary>
            /// A null sprite leaves the current sprite in place, so calls that only hide or show
            /// the image keep the previous fruit.
            /// </summary>
            public void SetFruitImage(bool value, Sprite sprite = null)
            {
                fruitImage.gameObject.SetActive(value);
                if (sprite != null)
                {
                    fruitImage.sprite = sprite;
                }
            }
            /// <summary>
            /// Unity clamps Image.fillAmount to 0..1, so a value of 1.3 displays the same as a full
            /// bar.
            /// </summary>
            public void FillGrowStatus(float value)
            {
                growStatus.fillAmount = value;
            }

            /// <summary>
            /// Vraci jestli je segment aktivni - muzu s nim hmbatit
            /// </summary>
            public bool IsActive()
            {
                // Returns true when the container object is hidden; the navigation methods treat
                // these segments as the ones the cursor may move to.
                return !container.gameObject.activeSelf;
            }

            /// <summary>
            /// Vraci SelectObkjekt toho ktery ma byt vybran jako fistSelect pri prechodu mezi parametrama
            /// </summary>
            public Selectable GetFirstSelected()
            {
                return firstSelected;
            }

            /// <summary>
            /// vraci jestli jsou ve vsech paramerech hodnoty nad X hodnotu ho udoby plneni
            /// </summary>
            public bool IsRequirementsMet()
            {

                // Each check runs only when both labels of a pair exist and fails on the first
                // shortfall; the texts must parse as floats, otherwise float.Parse throws here.
                if (suppliedElec != null && requiredElec != null)
                {
                    if (float.Parse(suppliedElec.text) - float.Parse(requiredElec.text) < 0 )
                    {
                        return false;
                    }
                }
                if (suppliedWat != null && requiredWat != null)
                {
                    if (float.Parse(suppliedWat.text) - float.Parse(requiredWat.text) < 0 )
                    {
                        return false;
                    }
                }
                // Soil tolerates a shortfall of up to one unit: supplied 2 and required 3 gives
                // -1, which is not below -1, so the check passes, while supplied 1 and required 3
                // gives -2 and fails.
                if (suppliedSoil != null && requiredSoil != null)
                {
                    if (float.Parse(suppliedSoil.text) - float.Parse(requiredSoil.text) < -1 )
                    {
                        return false;
                    }
                }
                if (suppliedNitro != null && requiredNitro != null)
                {
                    if (float.Parse(suppliedNitro.text) - float.Parse(requiredNitro.text) < 0 )
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Signature of OnValueChange: the resource, the value now supplied to the container and
        /// the container's total need for it.
        /// </summary>
        public delegate void PanelEventHandler(SelectedParam valueType, float currentValue, float requireValue);

        /// <summary>
        /// ZAPISUJE SE UMYTI CO KTERY T a KDE SE ZOBRAZUJE V UI
        /// </summary>
        [Serializable]
        public struct ResourceInfoPair
        {
            /// <summary>
            /// Matched against the resource passed to the balance methods; night labels are only
            /// written for Power.
            /// </summary>
            public SelectedParam parameter;
            // PLUS MINUS HODNOTA V LEFT TOP - zasobnik
            public TextMeshProUGUI storeAmount;
            // PER HOUR HODNOTA + - NAPRAVO - dennka
            public TextMeshProUGUI hourSupplyPlusAmount, hourSupplyMinusAmount;
            //NOC
            public TextMeshProUGUI hourSupplyNightPlusAmount, hourSupplyNightMinusAmount;
        }
        /// <summary>
        /// Raising is skipped when nobody subscribed, so the setters can call this unconditionally.
        /// </summary>
        protected void CallOnValueChange(SelectedParam valueType, float currentValue, float requireValue)
        {
            if (OnValueChange != null)
            {
                OnValueChange(valueType, currentValue, requireValue);
            }
        }

        /// <summary>
        /// Falls back to GH only while no building is cached; once set, the cached value is
        /// returned even if GH changes later.
        /// </summary>
        public virtual IBuildingWithPlants GetBuildingWithPlants()
        {
            if (buildingWithPlants == null)
            {
                buildingWithPlants = GH;
            }
            return buildingWithPlants;
        }

        /// <summary>
        /// The base Awake runs first; then each segment's inputs are zeroed. The foreach copies
        /// each struct, but the copies hold the same component references, so the reset reaches the
        /// real inputs.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            // Reset v segment Uisector
            foreach (Segment s in plantsContainerUiSegment)
            {
                s.ResetSegment();
            }
        }

        /// <summary>
        /// Hides the fruit image of one segment but keeps its sprite; an index outside the segment
        /// array throws.
        /// </summary>
        public void disableFruitImage(int index)
        {
            plantsContainerUiSegment[index].SetFruitImage(false);
        }

        public void setFruitImage(int index, Sprite sprite)
        {
            plantsContainerUiSegment[index].SetFruitImage(true, sprite);
        }

        /// <summary>
        /// Forwards a grow fraction to the segment's fill image.
        /// </summary>
        public void setGrowStatus(int index, float value)
        {
            plantsContainerUiSegment[index].FillGrowStatus(value);
        }


        /// <summary>
        /// Callback pro zmenu prepinace
        /// </summary>
        /// <param name="newSelectedParam"></param>
        public void SetSelectedParam(int newSelectedParam)
        {
            // Unchecked cast, so an integer from a UI callback that matches no enum member is
            // stored and then ignored by every switch.
            SetSelectedParam((SelectedParam)newSelectedParam);
        }

        /// <summary>
        ///Odpojena metoda pro Status Panel
        /// </summary>
        /// <param name="newSelectedParam"></param>
        public void SetSelectedParam(SelectedParam newSelectedParam)
        {
            selectedParam = newSelectedParam;
        }

        /// <summary>
        /// Zjistuje jestli existuje kontajner na danem segmentu idexu
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual bool chceckIsExist(int index)
        {
            // Base answer is false for every index; panels that own containers override it.
            return false;
        }

        /// <summary>
        /// zpetna kompatibilita...
        /// </summary>
        /// <param name="value"></param>
        public void ModifyPlusMinus(int value)
        {
            // Integer steps are read as hundredths: 25 becomes 0.25 before reaching the float
            // overload.
            modifyPlusMinus(value / 100f);
        }

        /// <summary>
        /// Empty base hook; an override must choose the container and call the overload that takes
        /// one.
        /// </summary>
        public virtual void modifyPlusMinus(float value) 
        {
            //Abstraktni metoda
        }
        /// <summary>
        /// ZMENA TARGET HODNOTY PODLE prednastavene hodnoty plantContainneru
        /// </summary>
        /// <param name="value"></param>
        public virtual void modifyTargetValue(float value)
        {
             //Abstraktni metoda
        }
        /// <summary>
        /// ZMENA Plus Minus HODNOTY V UI
        /// </summary>
        /// <param name="value"></param>
        public virtual void modifyToTargetValue(string value)
        {
            //Abstraktni metoda
        }

        /// <summary>
        /// Empty base hook for setting the selected resource to the full need of a container chosen
        /// by the override.
        /// </summary>
        public virtual void modifyToNeedValue()
        {
            //Abstraktni metoda
        }

        /// <summary>
        /// Zmena na pozadovanou tj ble teploutu pro dostatek
        /// </summary>
        public void modifyToNeedValue(BasePlantsContainer container)
        {
            // Routes the container's total need for the selected resource through
            // modifyTargetValue, so the same range check and device updates apply. Soil has no
            // case and changes nothing.
            switch (selectedParam)
            {
                case SelectedParam.Water:
                    modifyTargetValue(container.allWaterNeed, container);
                    break;
                case SelectedParam.Power:
                    modifyTargetValue(container.allPowerNeed, container);
                    break;
                case SelectedParam.Nitrogen:
                    modifyTargetValue(container.allNitrogenNeed, container);
                    break;
            }

        }

        /// <summary>
        /// Zmena hodnoty podle vstupu
        /// </summary>
        /// <param name="value"></param>
        protected virtual void ModifyTargetValuePower(float value, BasePlantsContainer container)
        {
            // The old value is kept so that only the change, not the full amount, is booked on the
            // power device.
            float oldValue = container.power;
            // Values outside 0..1000 are rejected and only logged; the container and the devices
            // stay unchanged.
            if (value >= 0 && value <= 1000)
            {
                container.power = value;
                //podle spotřeby per hour plante bude podlíleno hodinama:)   
                container.allPowerGet = container.power / 6f;

                // Example: raising power from 10 to 16 books a difference of 6; lowering it to 4
                // books -6 and gives the usage back.
                float difference = value - oldValue;

                // The same difference is passed as both arguments, so day and night usage move
                // together.
                GetBuildingWithPlants().PowerDevice.AddPowerUsedByDevice(difference, difference);

                CallOnValueChange(SelectedParam.Power, container.power, container.allPowerNeed);
                // Text refresh uses activeSegmentIndex and the selectedParam field, not the
                // container's own position, so the shown segment must be the edited one.
                UpdateTextByContainer(activeSegmentIndex, container, selectedParam);
                SetBalanceAmountText(SelectedParam.Power);
            }
            else
            {
                Debug.Log("I cant");
            }
        }

        protected void ModifyTargetValueWater(float value, BasePlantsContainer container)
        {
            // Same flow as power: the difference from the old amount goes to the water device.
            float oldValue = container.water;
            if (value >= 0 && value <= 1000)
            {
                container.water = value;

                //podle spotřeby per hour plante bude podlíleno hodinama:)   
                container.allWaterGet = container.water / 6;

               var valueDifference = (value - oldValue);
               // Day and night rates both receive the difference, and Recalculate is then asked
               // for the section so its totals include the change.
               GetBuildingWithPlants().WaterDevice.AddValuePerHourDay(valueDifference);
               GetBuildingWithPlants().WaterDevice.AddValuePerHourNight(valueDifference);
               GetBuildingWithPlants().WaterDevice.getSection().Recalculate();

                CallOnValueChange(SelectedParam.Water, container.water, container.allWaterNeed);
                UpdateTextByContainer(activeSegmentIndex, container, selectedParam);
                SetBalanceAmountText(SelectedParam.Water);
            }
            else
            {
                Debug.Log("I cant");
            }
        }
        protected void ModifyTargetValueNitrogen(float value, BasePlantsContainer container)
        {

            // Nitrogen only updates the container and the texts: no device is changed, no
            // OnValueChange is raised, and out-of-range values are dropped without a log.
            if (value >= 0 && value <= 1000)
            {
                container.nitrogen = value;
                //podle spotřeby per hour plante bude podlíleno hodinama:)   
                container.allNitrogenGet = container.nitrogen / 6;
                UpdateTextByContainer(activeSegmentIndex, container, selectedParam);
                SetBalanceAmountText(SelectedParam.Nitrogen);

            }
        }

        /// <summary>
        /// Nastavuje hodnotu k dispozici v kontainneru, ponech nadrazeny status
        /// </summary>
        /// <param name="value"></param>
        public void modifyTargetValue(float value, BasePlantsContainer container)
        {
            // Central dispatch used by both plus/minus edits and need edits; Soil and unknown
            // values fall through without effect.
            switch (selectedParam)
            {
                case SelectedParam.Water:
                    ModifyTargetValueWater(value, container);
                    break;
                case SelectedParam.Power:
                    ModifyTargetValuePower(value, container);
                    break;
                case SelectedParam.Nitrogen:
                    ModifyTargetValueNitrogen(value, container);
                    break;
            }
        }

        /// <summary>
        ///  Zmena pouze PLUS MINUS  hodnoty - Volana eventy ze inputu
        /// </summary>
        public void modifyPlusMinus(float value, BasePlantsContainer container)
        {
            // Builds the new absolute amount from the current one plus the step and passes it to
            // modifyTargetValue, so the 0..1000 check applies to the result.
            switch (selectedParam)
            {
                case SelectedParam.Water:
                    float newWater = container.water + value;
                    // Rounds to two decimals to drop float drift: 0.1 plus 0.2 gives about
                    // 0.3000001, which becomes 0.3 before it is stored.
                    newWater = Mathf.Round(newWater * 100) / 100;
                    modifyTargetValue(newWater, container);

                    break;
                case SelectedParam.Power:
                    float newPower = container.power + value;
                    newPower = Mathf.Round(newPower * 100) / 100;
                    modifyTargetValue(newPower, container);

                    break;
                case SelectedParam.Nitrogen:
                    // Nitrogen is not rounded, so repeated steps can keep float drift.
                    float newNitrogen = container.nitrogen + value;

                    modifyTargetValue(newNitrogen, container);

                    break;
            }

        }

        /// <summary>
        /// PROV. ZALOZNI METODA PRO UDALOST MAZANI KONTAJNERU
        /// </summary>
        /// <param name="BPC"></param>
        public void onDestroyingPlantsContainer(BasePlantsContainer BPC)
        {
            // Gives back to the water device whatever this container was taking, on both day and
            // night rates, then recalculates the section before refreshing text.
            if (BPC.water > 0)
            {
                GetBuildingWithPlants().WaterDevice.AddValuePerHourDay(-BPC.water);
                GetBuildingWithPlants().WaterDevice.AddValuePerHourNight(-BPC.water);
                GetBuildingWithPlants().WaterDevice.getSection().Recalculate();

                SetBalanceAmountText(SelectedParam.Water);
            }

            // Power usage is removed with the container's full amount for both day and night
            // arguments, mirroring how the power setter booked it.
            if (BPC.power > 0)
            {
                GetBuildingWithPlants().PowerDevice.RemovePowerUsedByDevice(BPC.power, BPC.power);

                SetBalanceAmountText(SelectedParam.Power);
            }

            // Nitrogen and soil have no device to adjust here; only their balance texts are
            // refreshed when the container held any.
            if (BPC.nitrogen > 0)
            {
                SetBalanceAmountText(SelectedParam.Nitrogen);
            }

            if (BPC.GetActualSoilLevel() > 0)
            {
                SetBalanceAmountText(SelectedParam.Soil);
            }
        }

        /// <summary>
        /// Empty base hook that overriding panels use to set up their figures when the panel comes
        /// into view.
        /// </summary>
        public virtual void onScreenLook()
        {
            //Abstraktni metoda
            // pro nastaveni  vypoctu na zacatku
        }


        /// <summary>
        /// PLUS MINUS HODNOTY V INFO PAIRU
        /// </summary>
        /// <param name="param"></param>
        protected void setResourcesInfoBalancesText(SelectedParam param)
        {
            // Handles only Water and Power; other resources match no case. Any exception from the
            // device queries is caught and logged, so the rest of the refresh still runs.
            try
            {
             
                // Every pair with the matching resource is filled, unlike SetInfoPairBalancesText,
                // which stops at the first match.
                foreach (ResourceInfoPair pair in resourceInfoPairs)
                {
                    if (pair.parameter == param)
                    {
                        switch (param)
                        {
                            case SelectedParam.Water:
                                float hourlyW;
                                float nightlyW;

                                GetBuildingWithPlants().WaterDevice.getSection().GeHowManyCanGetPerHourNow(out hourlyW, out nightlyW);
                                // The store label shows the second out value of the water query
                                // and the plus label the first; the minus label shows the
                                // section's current per-hour rate.
                                pair.storeAmount.text = nightlyW.ToString("F2");
                                pair.hourSupplyPlusAmount.text = "+" + hourlyW.ToString("F2");
                                pair.hourSupplyMinusAmount.text = "-" + GetBuildingWithPlants().WaterDevice.getSection().GetValuePerHourNow().ToString("F2");
                                break;
                            case SelectedParam.Power:

                                float hourlyP;
                                float nightlyP;
                                // The day query's return value is shown as the plus figure and its
                                // second out value as the stored amount; the first out value is
                                // discarded.
                                hourlyP = GetBuildingWithPlants().PowerDevice.getSection().GeHowManyCanGetPerHourDay(out _, out nightlyP);
                                pair.storeAmount.text = nightlyP.ToString("F2");
                                pair.hourSupplyPlusAmount.text = "+" + hourlyP.ToString("F2");
                                pair.hourSupplyMinusAmount.text = "-" +  GetBuildingWithPlants().PowerDevice.getSection().GetValuePerHourDay().ToString("F2");

                                // Night part
                                float hourlyPN;
                                float nightlyPN;
                                // hourlyP is reused for the night query's return value, which
                                // fills the night plus label; the out values of this call are not
                                // shown.
                                hourlyP = GetBuildingWithPlants().PowerDevice.getSection().GeHowManyCanGetPerHourNight(out hourlyPN, out nightlyPN);
                                pair.hourSupplyNightPlusAmount.text = "+" + hourlyP.ToString("F2");
                                pair.hourSupplyNightMinusAmount.text = "-" + GetBuildingWithPlants().PowerDevice.getSection().GetValuePerHourNight().ToString("F2");

                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception caught: {ex.Message}");
                Debug.LogError($"Stack Trace: {ex.StackTrace}");
                Debug.LogError("Line: " + ex);
            }
        }

        /// <summary>
        /// Handles Nitrogen and Soil from the building's own use and stock; it has no try/catch, so
        /// a missing label or building throws to the caller.
        /// </summary>
        protected void SetInfoPairBalancesText(SelectedParam param)
        {
            foreach (ResourceInfoPair pair in resourceInfoPairs)
            {
                if (pair.parameter == param)
                {
                    switch (param)
                    {
                        case SelectedParam.Nitrogen:
                            pair.hourSupplyMinusAmount.text = "-" + GetBuildingWithPlants().CalculateUse(SelectedParam.Nitrogen).ToString("F2");
                            pair.storeAmount.text = GetBuildingWithPlants().Nitrogen.Get().ToString("F2");

                            break;
                        case SelectedParam.Soil:
                            // The soil use figure is truncated toward zero by the int cast, so 2.7
                            // is shown as 2.
                            pair.hourSupplyMinusAmount.text = ((int)GetBuildingWithPlants().CalculateUse(SelectedParam.Soil)).ToString();
                            pair.storeAmount.text = GetBuildingWithPlants().Soil.Get().ToString();
                            break;
                    }
                    // Stops after the first pair with the matching resource, even when its
                    // resource has no case here.
                    return;
                }
            }
        }

        /// <summary>
        /// Each call runs both helpers because each fills only some resources, so together they
        /// cover all four.
        /// </summary>
        public void SetBalanceAmountText(SelectedParam param)
        {
            setResourcesInfoBalancesText(param);
            SetInfoPairBalancesText(param);
        }

        /// <summary>
        /// Deaktiva segment
        /// </summary>
        public void EnableSegment(Transform segment)
        {
            // Acts on any given transform directly, unlike the index overloads, which hide or show
            // a segment's container object.
            segment.gameObject.SetActive(true);
        }

        /// <summary>
        ///Zneaktivni segment
        /// </summary>
        public void DesableSegment(Transform segment)
        {
            segment.gameObject.SetActive(false);
        }

        /// <summary>
        /// Deaktiva segment
        /// </summary>
        public void EnableSegment(int index)
        {
            // Hides the container, which makes IsActive return true for this segment and lets
            // navigation reach it.
            plantsContainerUiSegment[index].SetActiveContainerGameobject(false);
        }

        /// <summary>
        ///Zneaktivni segment
        /// </summary>
        public void DesableSegment(int index)
        {
            // Shows the container again, which takes the segment out of navigation.
            plantsContainerUiSegment[index].SetActiveContainerGameobject(true);
        }
        /// <summary>
        /// Metoda pro aktualizaci textu středa podle kotejneru
        /// </summary>
        public virtual void UpdateTextByContainerId(int index, BasePlantsContainer container)
        {
            // Soil is not refreshed by this call; use UpdateTextByContainer with Soil when that
            // row must change.
            UpdateTextByContainer(index, container, SelectedParam.Water);
            UpdateTextByContainer(index, container, SelectedParam.Power);
            UpdateTextByContainer(index, container, SelectedParam.Nitrogen);
        }

        public virtual void SetToZeroTextByContainerId(int index, BasePlantsContainer container)
        {
            // Zeros water, power and nitrogen text; soil keeps its last text.
            SetToZeroTextByContainer(index, container, SelectedParam.Water);
            SetToZeroTextByContainer(index, container, SelectedParam.Power);
            SetToZeroTextByContainer(index, container, SelectedParam.Nitrogen);
        }

        public void UpdateTextByContainer(int index, BasePlantsContainer container, SelectedParam selectedParam)
        {
            // Any exception, such as an index outside the array or a missing label, is caught and
            // logged instead of reaching the caller.
            try
            {
                switch (selectedParam)
                {
                    case SelectedParam.Water:
                        plantsContainerUiSegment[index].SetValues(
                            selectedParam, 
                            container.water.ToString("F2"), 
                            container.allWaterNeed.ToString("F2")
                        );
                        break;
                    case SelectedParam.Power:
                        plantsContainerUiSegment[index].SetValues(
                            selectedParam,
                            container.power.ToString("F2"),
                            container.allPowerNeed.ToString("F2")
                        );
                        break;
                    case SelectedParam.Nitrogen:
                        plantsContainerUiSegment[index].SetValues(
                            selectedParam,
                            container.nitrogen.ToString("F2"),
                            container.allNitrogenNeed.ToString("F2")
                        );
                        break;
                    case SelectedParam.Soil:
                        // Soil values use default formatting without fixed decimals, matching the
                        // integer-style zero written by ResetSegment.
                        plantsContainerUiSegment[index].SetValues(
                            selectedParam,
                            container.GetActualSoilLevel().ToString(),
                            container.allSoilNeed.ToString()
                        );
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception caught: {ex.Message}");
                Debug.LogError($"Stack Trace: {ex.StackTrace}");
                Debug.LogError("Line: " + ex);
            }
        }

        public virtual void SetToZeroTextByContainer(int index, BasePlantsContainer container, SelectedParam selectedParam)
        {
            // Writes zero into both the supplied and the required text of the chosen resource; the
            // container argument is not read here.
            plantsContainerUiSegment[index].SetValues(selectedParam, "0.00", "0.00");
        }


        /// <summary>
        /// Nastavi active segment index, nastavi fist select na segment podle ativniho segement Indexu
        /// pro nastaveni ze siplneu z Page Use!
        /// </summary>
        /// <param name="index"></param>
        public void SetActiveSegment(int index)
        {
            // Sets the index and firstSelected but does not move the EventSystem selection, and it
            // does not check whether the segment is active.
            activeSegmentIndex = index;
            firstSelected = plantsContainerUiSegment[activeSegmentIndex].GetFirstSelected().gameObject;
        }

        public void ActiveSegmentRight()
        {
            // Walks upward from the next index and stops at the first active segment; with none
            // found, the index stays. Example: at 1, with segment 2 inactive and 3 active, the
            // cursor moves to 3.
            for (int i = activeSegmentIndex + 1; i < plantsContainerUiSegment.Length; i++)
            {
                if (ActiveSegmentSwitchPage(i))
                {
                    break;
                }
            }
        }

        public void ActiveSegmentLeft()
        {
            // Same search downward toward index 0.
            for (int i = activeSegmentIndex - 1; i >= 0; i--)
            {
                if (ActiveSegmentSwitchPage(i))
                {
                    break;
                }
            }
        }


        /// <summary>
        /// poseune vpred/vzad zda je segment ativni a potrebuje se zobrazit
        /// </summary>
        protected bool ActiveSegmentSwitchPage(int index)
        {
            // Unlike SetActiveSegment, a successful switch also moves the EventSystem selection to
            // the segment's first control.
            if (plantsContainerUiSegment[index].IsActive())
            {
                activeSegmentIndex = index;
                firstSelected = plantsContainerUiSegment[activeSegmentIndex].GetFirstSelected().gameObject;
                EventSystem.current.SetSelectedGameObject(firstSelected);
                return true;
            }
            return false;
        }

        /// <summary>
        /// pri zmene page co je na segmentu pro kursor , musim zmenit firstSelect taky
        /// </summary>
        public void CheckFirstSelected() { 
            //pokud je aktivni segment idnex der
            if (!plantsContainerUiSegment[activeSegmentIndex].IsActive())
            {
                //najdi prvni aktivni
                foreach (Segment s in plantsContainerUiSegment)
                {
                    if (s.IsActive())
                    {
                        firstSelected = s.GetFirstSelected().gameObject;
                        return;
                    }
                }
                firstSelected = null;
            }
            else
            {
                firstSelected = plantsContainerUiSegment[activeSegmentIndex].GetFirstSelected().gameObject;
            }

        }

        /// <summary>
        /// The flag makes repeated calls add the update handler and the temperature listener only
        /// once.
        /// </summary>
        public void subscribeEvent()
        {
            if (updateEventSubscribed == false)
            {
                updateEventSubscribed = true;
                MainTimeControler.powerManager.updateEvent +=  updateAllPanel;

                GetBuildingWithPlants().GetRoom().setTemperatureListener(onChangeTemperatur);
            }
        }

        public void unSubscribeEvent()
        {
            // The flag is cleared and both removals run even when nothing was subscribed; removing
            // an absent handler from a C# event does nothing.
            updateEventSubscribed = false;
            
            MainTimeControler.powerManager.updateEvent -=  updateAllPanel;
            GetBuildingWithPlants().GetRoom().removeTemperatureListener(onChangeTemperatur);
           
        }

        public override void OnDestroy()
        {
            // Base teardown runs first, then the panel detaches from the power manager and the
            // room.
            base.OnDestroy();
            unSubscribeEvent();
        }

        /// <summary>
        /// Udalost pri zmene teploty
        /// </summary>
        protected void onChangeTemperatur()
        {
            // The room temperature is truncated to an integer for display, so 21.8 shows as 21.
            temperatureText.text = ((int)GetBuildingWithPlants().GetRoom().getTemperature()).ToString();
        }


        /// <summary>
        /// Periodic refresh hooked by subscribeEvent: redraws all four resource balances and then
        /// the temperature.
        /// </summary>
        public virtual void updateAllPanel()
        {
            SetBalanceAmountText(SelectedParam.Nitrogen);
            SetBalanceAmountText(SelectedParam.Power);
            SetBalanceAmountText(SelectedParam.Soil);
            SetBalanceAmountText(SelectedParam.Water);
            onChangeTemperatur();
        }
    }
}
