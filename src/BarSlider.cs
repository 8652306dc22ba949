/*
 * Declares the serializable bar bundle (slider, fill image and shadow) that the HUD tints, and the
 * three oxygen states.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public partial class HelmetGUI : MonoBehaviour
{
    [System.Serializable]
    public class BarSlider
    {
        public Slider slider;
        public Image image;
        public Shadow shadow;
    }

    public enum OxygenState : int
    {
        Inside = 0,
        Outside = 1,
        Area = 2,
    }
}
