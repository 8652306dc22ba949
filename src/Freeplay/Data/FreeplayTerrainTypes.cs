/*
 * Serializable data for terrain choices: each SingleTerrainType pairs a sprite, two integers, a
 * world position and translation keys, and a FreeplayTerrainTypes asset keeps them in one list
 * edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Freeplay.Data
{
    [System.Serializable]
    public class SingleTerrainType
    {
        public Sprite image;
        public int x;
        public int y;
        public Vector3 terrainPosition;
        public KeyTranslation translationName;
        public KeyTranslation translationDescription;
    }


    [System.Serializable]
    [CreateAssetMenu(fileName = "FreeplayTerrainTypes", menuName = "Freeplay/Settings/TerrainType")]
    public class FreeplayTerrainTypes : ScriptableObject
    {
        public List<SingleTerrainType> allTerrainTypes = new List<SingleTerrainType>();
    }
}
