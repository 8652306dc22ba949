/*
 * Serializable description of one starting item: its database name, display text key, spawn
 * location and stack count.
 */
using System;
using UnityEngine;

namespace Freeplay.Data
{
    [Serializable]
    public class EquipmentData
    {
        public string databaseName;
        public KeyTranslation translation;
        public SpownPlace place;
        public int stack;
    }
}
