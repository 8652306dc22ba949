/*
 * Links a greenhouse GH to its incubator, shelf and field panels. It maps a plant container to its
 * panel row by searching the matching GH array, so the row index is the array index. It spreads
 * device supply across containers, and incubators always come first, then shelves, then fields.
 * Setup runs when the building's OnBuildComplete fires. It gives GH to the three panels and ties
 * water and power recalculation to the device change listeners.
 */
using Evlemex.OccupyMars.BuildingRoomSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class PanelController : BasePlantController
    {
        /// <summary>
        /// Needs to be set before Awake, which reads the BuildStepByStep component from it.
        /// </summary>
        public GreenHouse GH;

        public IncubatorsPanel IncubatorsPanel;
        public FieldsPanel FieldsPanel;
        public ShelfsPanel ShelfsPanel;

        /// <summary>
        /// Picks the panel by type: Field, then Shelf, with anything else treated as an incubator.
        /// The container is matched by reference, and each matching slot index has its fruit image
        /// turned off.
        /// </summary>
        public override void disableFruitIcon(BasePlantsContainer plantContainer)
        {
            if(plantContainer is Field field)
            {
                for(int i = 0; i < GH.fields.Length; i++)
                {
                    if(GH.fields[i] == field)
                        FieldsPanel.disableFruitImage(i);
                }
            }
            else if(plantContainer is Shelf shelf)
            {
                for (int i = 0; i < GH.shelfs.Length; i++)
                {
                    if (GH.shelfs[i] == shelf)
                        ShelfsPanel.disableFruitImage(i);
                }
            }
            else
            {
                for (int i = 0; i < GH.incubators.Length; i++)
                {
                    if (GH.incubators[i] == plantContainer)
                        IncubatorsPanel.disableFruitImage(i);
                }
            }
        }

        /// <summary>
        /// Uses the same type dispatch and reference search as disableFruitIcon to set the sprite
        /// on the matching rows.
        /// </summary>
        public override void setFruitIcon(BasePlantsContainer plantContainer, Sprite sprite)
        {
            if (plantContainer is Field field)
            {
                for (int i = 0; i < GH.fields.Length; i++)
                {
                    if (GH.fields[i] == field)
                        FieldsPanel.setFruitImage(i, sprite);
                }
            }
            else if (plantContainer is Shelf shelf)
            {
                for (int i = 0; i < GH.shelfs.Length; i++)
                {
                    if (GH.shelfs[i] == shelf)
                        ShelfsPanel.setFruitImage(i, sprite);
                }
            }
            else
            {
                for (int i = 0; i < GH.incubators.Length; i++)
                {
                    if (GH.incubators[i] == plantContainer)
                        IncubatorsPanel.setFruitImage(i, sprite);
                }
            }
        }

        /// <summary>
        /// Uses the same type dispatch and reference search to pass the grow value to the matching
        /// rows.
        /// </summary>
        public override void setGrowStatus(BasePlantsContainer plantContainer, float value)
        {
            if (plantContainer is Field field)
            {
                for (int i = 0; i < GH.fields.Length; i++)
                {
                    if (GH.fields[i] == field)
                        FieldsPanel.setGrowStatus(i, value);
                }
            }
            else if (plantContainer is Shelf shelf)
            {
                for (int i = 0; i < GH.shelfs.Length; i++)
                {
                    if (GH.shelfs[i] == shelf)
                        ShelfsPanel.setGrowStatus(i, value);
                }
            }
            else
            {
                for (int i = 0; i < GH.incubators.Length; i++)
                {
                    if (GH.incubators[i] == plantContainer)
                        IncubatorsPanel.setGrowStatus(i, value);
                }
            }
        }

        /// <summary>
        /// Subscribes Setup here and unsubscribes it in OnDestroy, so Setup waits until the build
        /// has finished.
        /// </summary>
        private void Awake()
        {
            GH.GetComponent<BuildStepByStep>().OnBuildComplete+=Setup;
        }

        private void OnDestroy()
        {
            GH.GetComponent<BuildStepByStep>().OnBuildComplete-=Setup;
        }
        
        /// <summary>
        /// Unsubscribes itself first, so a build completion triggers it only once. The context menu
        /// entry also lets it be run by hand from the editor.
        /// </summary>
        [ContextMenu("Zarejestruj Callbacki")]
        protected override void Setup()
        {
            GH.GetComponent<BuildStepByStep>().OnBuildComplete-=Setup;
            
            FieldsPanel.GH = GH;
            IncubatorsPanel.GH = GH;
            ShelfsPanel.GH = GH;
            
            // These listeners are how later changes on the water and power devices reach
            // updateActualWater and updateActualPower.
            GH.pieceParameters.waterDevice.HowManyValueCanGet.AddChangeListener(updateActualWater);
            GH.pieceParameters.powerDevice.HowManyValueCanGet.AddChangeListener(updateActualPower);
        }

        /// <summary>
        /// Sets each non-null container's allPowerGet to its power divided by 6 (power 12 gives 2)
        /// and updates its light. Incubators go first, then shelves, then fields, and the base step
        /// runs last.
        /// </summary>
        protected override void updateActualPower()
        {
            foreach (BasePlantsContainer incubator in GH.incubators)
            {
                if(incubator == null) continue;
                incubator.allPowerGet = incubator.power / 6f;
                incubator.changeLight();
            }

            foreach (BasePlantsContainer shelf in GH.shelfs)
            {
                if(shelf == null) continue;
                shelf.allPowerGet = shelf.power / 6f;
                shelf.changeLight();
            }

            foreach (BasePlantsContainer field in GH.fields)
            {
                if(field == null) continue;
                field.allPowerGet = field.power / 6f;
                field.changeLight();
            }
            base.updateActualPower();
        }

        /// <summary>
        /// Works like updateActualPower but for water: allWaterGet is water divided by 6, and the
        /// water particles are updated instead of the light.
        /// </summary>
        protected override void updateActualWater()
        {
            foreach (BasePlantsContainer incubator in GH.incubators)
            {
                if (incubator == null) continue;
                incubator.allWaterGet = incubator.water / 6f;
                incubator.changeWaterParticle();
            }

            foreach (BasePlantsContainer shelf in GH.shelfs)
            {
                if (shelf == null) continue;
                shelf.allWaterGet = shelf.water / 6f;
                shelf.changeWaterParticle();
            }

            foreach (BasePlantsContainer field in GH.fields)
            {
                if (field == null) continue;
                field.allWaterGet = field.water / 6f;
                field.changeWaterParticle();
            }
            base.updateActualWater();
        }

        public override float GetNitrogen()
        {
            return GH.nitrogen.Get();
        }

        /// <summary>
        /// Works like the water and power versions but only sets allNitrogenGet. No visual is
        /// changed.
        /// </summary>
        protected override void updateActualNitrogen()
        {            
            foreach (BasePlantsContainer incubator in GH.incubators)
            {
                if (incubator == null) continue;
                incubator.allNitrogenGet = incubator.nitrogen / 6f;
            }
            foreach (BasePlantsContainer shelf in GH.shelfs)
            {
                if (shelf == null) continue;
                shelf.allNitrogenGet = shelf.nitrogen / 6f;
            }
            foreach (BasePlantsContainer field in GH.fields)
            {
                if (field == null) continue;
                field.allNitrogenGet = field.nitrogen / 6f;
            }
            base.updateActualNitrogen();
        }

        /// <summary>
        /// all is the total use across all containers divided by 6, and budget is what remains
        /// after actual. Nothing runs unless all is nonzero and budget is positive. Each container
        /// gets the starting budget as budgetOld, while budget is passed by reference for the
        /// delegate to change. A false return ends that group, and the next group runs only while
        /// budget stays above 0. For example, a use of 60 and actual 4 give all 10 and budget 6.
        /// </summary>
        protected override void updateActualParam(SelectedParam param, float actual, updateActualParamDelegate delegateMethod)
        {
            float all = CalculateUse(param) / 6f;
            float budget = all - actual;
            if (all != 0 && budget > 0)
            {
                float budgetOld = budget;
                foreach (BasePlantsContainer incubator in GH.incubators)
                {
                    if (incubator == null) continue;
                    if (!delegateMethod(incubator, all, budgetOld, ref budget))
                        break;
                }

                if (budget > 0)
                {
                    foreach (BasePlantsContainer shelf in GH.shelfs)
                    {
                        if (shelf == null) continue;
                        if (!delegateMethod(shelf, all, budgetOld, ref budget))
                            break;
                    }

                    if (budget > 0)
                    {
                        foreach (BasePlantsContainer field in GH.fields)
                        {
                            if (field == null) continue;
                            if (!delegateMethod(field, all, budgetOld, ref budget))
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds calculateUseSub for every slot of all three arrays. Null slots are passed as they
        /// are.
        /// </summary>
        public override float CalculateUse(SelectedParam param)
        {
            float supplied = 0;
            foreach (BasePlantsContainer incubator in GH.incubators)
            {
                supplied+=calculateUseSub(param, incubator);
            }

            foreach (BasePlantsContainer shelf in GH.shelfs)
            {
                supplied += calculateUseSub(param, shelf);
            }

            foreach (BasePlantsContainer field in GH.fields)
            {
                supplied += calculateUseSub(param, field);
            }

            return supplied;
        }

        /// <summary>
        /// Recomputes nitrogen, then water, then power.
        /// </summary>
        public override void UpdateActualAll()
        {
            updateActualNitrogen();
            updateActualWater();
            updateActualPower();
        }

        /// <summary>
        /// Refreshes the balance text for one parameter on all three panels.
        /// </summary>
        public void UpdateUseOfParameter(SelectedParam param)
        {
            FieldsPanel.SetBalanceAmountText(param);
            IncubatorsPanel.SetBalanceAmountText(param);
            ShelfsPanel.SetBalanceAmountText(param);
        }

        /// <summary>
        /// Redraws the whole panel for the container's type. Anything that is not an Incubator or a
        /// Shelf is treated as a field.
        /// </summary>
        public override void UpdateSuppliedAmmountOfContainer(BasePlantsContainer container, SelectedParam param)
        {
            if (container is Incubator incubator)
            {
                IncubatorsPanel.UpdateIncubatorTextByParameter(param);
            }
            else if (container is Shelf shelf)
            {
                ShelfsPanel.UpdateShelfTextByParameter(param);
            }
            else
            {
                FieldsPanel.UpdateFieldTextByParameter(param);
            }
        }
        
        /// <summary>
        /// Incubator rows show nitrogen, power and water. Only the field refresh below also
        /// includes soil.
        /// </summary>
        public override void updateIncubatorPanel()
        {
            IncubatorsPanel.UpdateIncubatorTextByParameter(SelectedParam.Nitrogen);
            IncubatorsPanel.UpdateIncubatorTextByParameter(SelectedParam.Power);
            IncubatorsPanel.UpdateIncubatorTextByParameter(SelectedParam.Water);
        }

        public override void updateShelfPanel()
        {
            ShelfsPanel.UpdateShelfTextByParameter(SelectedParam.Nitrogen);
            ShelfsPanel.UpdateShelfTextByParameter(SelectedParam.Power);
            ShelfsPanel.UpdateShelfTextByParameter(SelectedParam.Water);
        }

        public override void updateFieldPanel()
        {
            FieldsPanel.UpdateFieldTextByParameter(SelectedParam.Nitrogen);
            FieldsPanel.UpdateFieldTextByParameter(SelectedParam.Power);
            FieldsPanel.UpdateFieldTextByParameter(SelectedParam.Water);
            FieldsPanel.UpdateFieldTextByParameter(SelectedParam.Soil);
        }

        /// <summary>
        /// Always reports the first room of the greenhouse's room handler.
        /// </summary>
        public override BuildingRoom GetRoom()
        {
            return GH.pieceParameters.RoomHandler.Rooms[0];
        }

        /// <summary>
        /// Hands the animator refresh to the greenhouse.
        /// </summary>
        public override void ForceUpdateAnimators()
        {
            GH.ForceUpdateAnimators();
        }
    }
}
