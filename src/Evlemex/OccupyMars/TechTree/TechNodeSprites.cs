/*
 * Serializable struct holding a tech node's normal and unlocked background sprites and its line
 * renderer colour.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
	[Serializable]
	public struct TechNodeSprites
	{
		public Sprite background;

		public Sprite unlockedBackground;

        public Color lineRendererColor;
    }
}
