/*
 * Swaps one material between its low and high quality shaders, chosen by a flag.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings
{
    [Serializable]
    public class MaterialShaderPair
    {
        public Material material;
        public Shader lowQualityShader, highQualityShader;

        public void SetHighQuality(bool setHight)
        {
            material.shader = setHight ? highQualityShader : lowQualityShader;

            if(material.name == "KopularGlass")
            {
                // 3000 is Unity's Transparent queue value, set again for this one material after
                // each shader swap.
                material.renderQueue = 3000;
            }
        }
    }
}
