/*
 * ScriptableObject asset, created from the MiniMap/Database menu, that maps icon ids to sprites
 * and tracking colors to display colors. Both lookups scan their list in order and return the
 * first match. With duplicate ids or colors, only the earliest entry is ever used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.Minimap
{
    [Serializable]
    [CreateAssetMenu(fileName = "MiniMapDatabase", menuName = "MiniMap/Database")]
    public class MiniMapDatabase : ScriptableObject
    {
        /// <summary>
        /// Editor-set pair of an id and its sprite, exposed read-only.
        /// </summary>
        [Serializable]
        public class Icon
        {
            [SerializeField]
            private int id;
            public int Id
            {
                get
                {
                    return id;
                }
            }

            [SerializeField]
            private Sprite iconSprite;

            public Sprite IconSprite
            {
                get
                {
                    return iconSprite;
                }
            }
        }

        [SerializeField]
        protected List<Icon> icons = new List<Icon>();

        /// <summary>
        /// Returns null when no icon has the id, so callers must handle a missing sprite.
        /// </summary>
        public Sprite SearchIcon(int id)
        {
            foreach (Icon icon in icons)
            {
                if (icon.Id == id)
                {
                    return icon.IconSprite;
                }
            }
            return null;
        }

        /// <summary>
        /// Editor-set pair of a tracking color value and the Color used to draw it.
        /// </summary>
        [Serializable]
        public class Target
        {
            [SerializeField]
            private TrackButtonColor trackButtonColor;
            public TrackButtonColor TrackButtonColor
            {
                get
                {
                    return trackButtonColor;
                }
            }

            [SerializeField]
            private Color color;
            public Color Color
            {
                get
                {
                    return color;
                }
            }
        }

        [SerializeField]
        protected List<Target> targets = new List<Target>();

        /// <summary>
        /// Falls back to Color.clear, which is fully transparent, when no target has the given
        /// color.
        /// </summary>
        public Color SearchTargetColor(TrackButtonColor trackButtonColor)
        {
            foreach (Target target in targets)
            {
                if (target.TrackButtonColor == trackButtonColor)
                {
                    return target.Color;
                }
            }

            return Color.clear;
        }
    }
}
