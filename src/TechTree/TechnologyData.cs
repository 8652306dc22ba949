using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Evlemex.OccupyMars.TechTree;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#if UNITY_EDITOR
using UnityEditor;

#endif
namespace TechTree
{
    [System.Serializable]
    public class SimpleTechnology
    {
        public int ID;
        public string technologyName;
        public KeyTranslation translationName;
        public Sprite sprite;
        public KeyTranslation description;
        public TechTreeEnums.Category category;
        public bool notAvailable;
        public bool isBeta;
        public bool freeplayUnlocked;
        public bool unlockInTable;
        public List<TechnologyCost> technologyCosts = new List<TechnologyCost>();
        public List<TreeBaseReceipe> receipeList = new List<TreeBaseReceipe>();
        public List<TreeBaseReceipe> receipeListFreeplay = new List<TreeBaseReceipe>();
        public List<string> featuresList = new List<string>();
        public List<int> previousTechnologiesID = new List<int>();
    }

    [System.Serializable]
    [CreateAssetMenu(fileName = "TechnologyData", menuName = "TechTree/Technology Data", order = 0)]
    public class TechnologyData : ScriptableObject
    {
        readonly string costsScriptableSave = "Assets/Scripts/TechTree/Costs/Scriptable/";

        [HideInInspector]
        public List<SimpleTechnology> technologyList = new List<SimpleTechnology>();
        [HideInInspector]
        public bool showBotany;
        [HideInInspector]
        public bool showChemistry;
        [HideInInspector]
        public bool showElectricity;
        [HideInInspector]
        public bool showMaterials;
        [HideInInspector]
        public bool showMechanics;

        public bool IsExist(int index)
        {
            if (index >= technologyList.Count)
            {
                return false;
            }

            return true;
        }

        public SimpleTechnology GetTechnology(int index)
        {
            if (!IsExist(index))
            {
                return null;
            }

            return technologyList[index];
        }
    }
}
