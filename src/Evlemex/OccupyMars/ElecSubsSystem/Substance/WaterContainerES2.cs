/*
 * Captures a water container's power split and the substance type of each plug on its input and
 * output hubs, and converts that snapshot to and from an ES2 stream. The custom ES2Type writes the
 * power distribution, then the input codes, then the output codes. It reads them back in that same
 * order into an instance made with the empty constructor.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    [System.Serializable]
    public class WaterContainerES2 : PowerSwitchES2
    {
        /// <summary>
        /// Empty by default, so an instance from the empty constructor holds zero-length arrays
        /// rather than null until Read fills it.
        /// </summary>
        public int[] inSubstance = new int[0];
        public int[] outSubstance = new int[0];

        public WaterContainerES2()
        {

        }

        public WaterContainerES2(float[] valueDistribution, WaterHubManager inHub, WaterHubManager outHub)
        {
            this.powerDistribution = valueDistribution;
            this.inSubstance = new int[inHub.plugs.Count];
            this.outSubstance = new int[outHub.plugs.Count];

            for (int i = 0; i < inHub.plugs.Count; i++)
            {
                // Stores the plug's substance as its integer enum value; index i matches plug i of
                // the hub.
                this.inSubstance[i] = (int)inHub.plugs[i].SubstanceType;
            }

            for (int i = 0; i < outHub.plugs.Count; i++)
            {
                this.outSubstance[i] = (int)outHub.plugs[i].SubstanceType;
            }

        }
    }

    public class ES2UserType_WaterContainerES2 : ES2Type
    {
        public override void Write(object obj, ES2Writer writer)
        {
            WaterContainerES2 data = (WaterContainerES2)obj;
            writer.Write(data.powerDistribution);
            writer.Write(data.inSubstance);
            writer.Write(data.outSubstance);
        }
        public override object Read(ES2Reader reader)
        {
            WaterContainerES2 data = new WaterContainerES2();
            Read(reader, data);
            return data;
        }
        public override void Read(ES2Reader reader, object c)
        {
            WaterContainerES2 data = (WaterContainerES2)c;
            data.powerDistribution = reader.ReadArray<float>();
            data.inSubstance = reader.ReadArray<int>();
            data.outSubstance = reader.ReadArray<int>();
        }

        public ES2UserType_WaterContainerES2() : base(typeof(WaterContainerES2))
        {
        }
    }
}
