// Stand-in for the DeviceRating asset (namespace eageramoeba.DeviceRating): getValues reads this machine's name, OS, cores and memory; no benchmark runs, so the scores stay as set (0 unless a host sets them); AutoQuality only keeps its switch.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace eageramoeba.DeviceRating
{
    public class DeviceRating : MonoBehaviour
    {
        public static float ProcessorScore;
        public static float MemoryScore;
        public static float GFXScore;

        public bool runOnStart = true;

        public float totalScore;
        public float averageScore;

        public string devName;
        public string devModel;
        public string osS;
        public string procN;
        public string gfxN;

        public int mem;
        public int procC;
        public int procF;
        public int gMem;
        public int gShdr;
        public bool gMulti;

        public float osMult = 1f;
        public float devMult = 1f;
        public float gfx2Mult = 1f;
        public float proc2Mult = 1f;
        public string usingCache = string.Empty;

        private void Start()
        {
            if (runOnStart)
                getValues();
        }

        /// <summary>Reads the machine's facts (memory in MB); there is no graphics device.</summary>
        public void getValues()
        {
            devName = Environment.MachineName;
            devModel = RuntimeInformation.OSArchitecture.ToString();
            osS = RuntimeInformation.OSDescription;
            procN = RuntimeInformation.ProcessArchitecture.ToString();
            procC = Environment.ProcessorCount;
            mem = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
            gfxN = string.Empty;
        }
    }

    public class AutoQuality : MonoBehaviour
    {
        public bool runOnStart = true;
    }
}
