using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    [System.Serializable]
    public class WaterContainerES2 : SaveObject
    {
        /// <summary>
        /// The arrays default to length 0 rather than null. Read replaces each one with the array
        /// from the stream.
        /// </summary>
        public float[] powerDistribution = new float[0];
        public int[] inSubstance = new int[0];
        public int[] outSubstance = new int[0];
    }

    /// <summary>
    /// Three arrays in a fixed order: powerDistribution, inSubstance, outSubstance.
    /// </summary>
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
