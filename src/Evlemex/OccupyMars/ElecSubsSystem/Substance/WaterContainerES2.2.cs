using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    public class WaterContainerES2 : PowerSwitchES2
    {
        public int[] inSubstance;
        public int[] outSubstance;

        public WaterContainerES2()
        {

        }

        /// <summary>
        /// Each array holds one int per hub plug, in plug order, cast from SubstanceType;
        /// powerDistribution stores the passed flow split as it is.
        /// </summary>
        public WaterContainerES2(float[] valueDistribution, WaterHubManager inHub, WaterHubManager outHub)
        {
            this.powerDistribution = valueDistribution;
            this.inSubstance = new int[inHub.plugs.Count];
            this.outSubstance = new int[outHub.plugs.Count];

            for (int i = 0; i < inHub.plugs.Count; i++)
            {
                this.inSubstance[i] = (int)inHub.plugs[i].SubstanceType;
            }

            for (int i = 0; i < outHub.plugs.Count; i++)
            {
                this.outSubstance[i] = (int)outHub.plugs[i].SubstanceType;
            }

        }
    }
}
