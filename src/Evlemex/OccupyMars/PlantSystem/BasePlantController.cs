/*
 * Base for greenhouse plant controllers. It holds water, oxygen and power devices plus a
 * PieceParameters reference. It defines virtual hooks for panels, rooms and nitrogen, which
 * default to doing nothing or returning zero or null. The updateActualX methods read how much of a
 * resource is available and pass that amount, with a per-container callback, to updateActualParam,
 * which is empty here and can be overridden. Each Sub callback cuts one container's received share
 * when supply falls short. It scales the original shortage by the container's need over total use,
 * caps that by the shortage still left, and lowers the container's allXGet value.
 */
using UnityEngine;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class BasePlantController : MonoBehaviour
    {
        public SingleWaterDevice waterDevice;
        public SingleWaterDevice oxygenDevice;
        public SinglePowerDevice powerDevice;

        [SerializeField]
        protected PieceParameters pieceParameters;

        public PieceParameters PieceParameters { get { return pieceParameters; } }

        public virtual void disableFruitIcon(BasePlantsContainer plantContainer)
        {

        }
        public virtual void setFruitIcon(BasePlantsContainer plantContainer, Sprite sprite)
        {

        }
        public virtual void setGrowStatus(BasePlantsContainer plantContainer, float value)
        {

        }
        public virtual BuildingRoom GetRoom()
        {
            return null;
        }

        protected virtual void Setup()
        {

        }

        protected virtual void updateActualWater()
        {
            float howManyWater = waterDevice.getHowManyCanGet();
            updateActualParamDelegate up = new updateActualParamDelegate(updateActualWaterSub);
            updateActualParam(SelectedParam.Water, howManyWater, up);
        }

        protected virtual void updateActualPower()
        {
            // When the power device reports not enough value, the available amount counts as 0, so
            // all use is treated as short.
            float howManyPower = powerDevice.isEnoughValue() ? powerDevice.getHowManyCanGet() : 0f;

            updateActualParamDelegate up = new updateActualParamDelegate(updateActualPowerSub);
            updateActualParam(SelectedParam.Power, howManyPower, up);
        }

        public virtual float GetNitrogen()
        {
            return 0;
        }

        public virtual void AddNitrogen(float value)
        {

        }

        protected virtual void updateActualNitrogen()
        {
            float nitrogen = GetNitrogen();

            updateActualParamDelegate up = new updateActualParamDelegate(updateActualNitrogenSub);

            updateActualParam(SelectedParam.Nitrogen, nitrogen, up);
        }

        protected virtual void updateActualParam(SelectedParam param, float actual, updateActualParamDelegate delegateMethod)
        {
        }

        protected virtual bool updateActualPowerSub(BasePlantsContainer item, float use, float orignalHowManyTooHigh, ref float howManyTooHigh)
        {
            // Need is one sixth of the container's power; a container needing nothing is skipped
            // and lets the caller continue.
            float need = calculateUseSub(SelectedParam.Power, item) / 6f;
            if (need == 0)
            {
                return true;
            }

            // The container's slice of the shortage is proportional to its need: need 2, total use
            // 8, original shortage 4 gives 1.
            float howMuchToUpFnc = need / use * orignalHowManyTooHigh;
            if (howMuchToUpFnc <= 0)
            {
                return true;
            }

            bool res = true;
            // Caps the slice at what is still short; returning false tells the caller the shortage
            // is fully covered.
            if (howMuchToUpFnc >= howManyTooHigh)
            {
                howMuchToUpFnc = howManyTooHigh;
                res = false;
            }

            // The received amount never goes below 0: power 12 gives a share of 2, a slice of 1
            // leaves allPowerGet at 1, and a slice of 3 leaves 0.
            if (howMuchToUpFnc >= item.power / 6f)
            {
                item.allPowerGet = 0;
            }
            else
            {
                item.allPowerGet = (item.power / 6f) - howMuchToUpFnc;
            }

            // Refreshes the container's lights after its supplied power changed.
            item.changeLight();
            // howManyTooHigh is by ref, so the next container sees only the shortage that is left.
            howManyTooHigh = howManyTooHigh - howMuchToUpFnc;

            return res;
        }

        protected bool updateActualWaterSub(BasePlantsContainer item, float use, float orignalHowManyTooHigh, ref float howManyTooHigh)
        {
            float need = calculateUseSub(SelectedParam.Water, item) / 6f;
            if (need == 0.0f)
            {
                return true;
            }

            float howMuchToUpFnc = need / use * orignalHowManyTooHigh;
            if (howMuchToUpFnc <= 0)
            {
                return true;
            }

            bool res = true;
            if (howMuchToUpFnc >= howManyTooHigh)
            {
                howMuchToUpFnc = howManyTooHigh;
                res = false;
            }

            if (howMuchToUpFnc >= item.water / 6f)
            {
                item.allWaterGet = 0f;
            }
            else
            {
                item.allWaterGet = (item.water / 6f) - howMuchToUpFnc;
            }
            // Refreshes the water particle effect for the new supplied amount.
            item.changeWaterParticle();

            howManyTooHigh = howManyTooHigh - howMuchToUpFnc;

            return res;
        }

        /// <summary>
        /// Same proportional cut as the water and power versions, but no visual is refreshed for
        /// nitrogen.
        /// </summary>
        protected bool updateActualNitrogenSub(BasePlantsContainer item, float use, float orignalHowManyTooHigh, ref float howManyTooHigh)
        {
            float need = calculateUseSub(SelectedParam.Nitrogen, item) / 6f;
            if (need == 0.0f)
            {
                return true;
            }

            float howMuchToUpFnc = need / use * orignalHowManyTooHigh;
            if (howMuchToUpFnc <= 0)
            {
                return true;
            }


            bool res = true;
            if (howMuchToUpFnc >= howManyTooHigh)
            {
                howMuchToUpFnc = howManyTooHigh;
                res = false;
            }

            if (howMuchToUpFnc >= item.nitrogen / 6f)
            {
                item.allNitrogenGet = 0;
            }
            else
            {
                item.allNitrogenGet = (item.nitrogen / 6f) - howMuchToUpFnc;
            }

            howManyTooHigh = howManyTooHigh - howMuchToUpFnc;

            return res;
        }

        /// <summary>
        /// Returns 0 for a null item or an unlisted param; Soil reads the container's actual soil
        /// level, not a stored field.
        /// </summary>
        protected float calculateUseSub(SelectedParam param, BasePlantsContainer item)
        {
            float use = 0;
            if(item != null)
            {   switch (param)
                {
                    case (SelectedParam.Water):
                        use = use + item.water;
                        break;
                    case (SelectedParam.Power):
                        use = use + item.power;
                        break;
                    case (SelectedParam.Soil):
                        use = use + item.GetActualSoilLevel();
                        break;
                    case (SelectedParam.Nitrogen):
                        use = use + item.nitrogen;
                        break;
                    default:
                        break;
                }
            }
            return use;
        }

        /// <summary>
        /// Default no-ops and zero results; controllers that own containers override them.
        /// </summary>
        public virtual void UpdateSuppliedAmmountOfContainer(BasePlantsContainer container, SelectedParam param) { }
        public virtual void UpdateActualAll() { }
        public virtual float CalculateUse(SelectedParam param) { return 0; }
        public virtual void updateIncubatorPanel() { }
        public virtual void updateShelfPanel() { }
        public virtual void updateFieldPanel() { }
        public virtual void updateDomeFieldPanel() { }
        public virtual void ForceUpdateAnimators() { }


        /// <summary>
        /// diff is passed by ref so consecutive callbacks share one running shortage, while
        /// orignalDiff stays fixed for the proportional split.
        /// </summary>
        public delegate bool updateActualParamDelegate(BasePlantsContainer item, float use, float orignalDiff, ref float diff);
    }
}
