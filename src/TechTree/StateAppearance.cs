using System;
using UnityEngine;

namespace TechTree
{
    /// <summary>
    /// How a technology looks in one state: its colour, the sprite of its requirement display and
    /// the sprite of the technology itself.
    /// </summary>
    [Serializable]
    public class StateAppearance
    {
        public Color color = Color.white;
        public Sprite reqSprite;
        public Sprite techSprite;
    }
}
