using System;
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;

#endif
namespace TechTree
{
    [Serializable]
    public class SimpleFeatures
    {
        public string featureName;
        public Evlemex.OccupyMars.TechTree.TechTreeEnums.Category category;
        public List<KeyTranslation> translationNames;
        public List<Sprite> icons;

        public List<KnowlageBase.KnowledgeSection> knowledgeSections;

        public UnityEngine.Events.UnityEvent DoAfterResearch;
    }
    public class TechnologyFeatures : MonoBehaviour
    {
        [HideInInspector]
        public List<SimpleFeatures> featuresList = new List<SimpleFeatures>();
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

        public void InvokeTechnologyEvent(string featureName)
        {
            for (int i = 0; i < featuresList.Count; i++)
            {
                if (featuresList[i].featureName == featureName)
                {
                    featuresList[i].DoAfterResearch.Invoke();
                }
            }
        }

        public SimpleFeatures GetFeature(string featureName)
        {
            return featuresList.Find(s => s.featureName == featureName);
        }

        [ContextMenu("Fix")]
        public void Fix()
        {
            for (int i = 0; i < featuresList.Count; i++)
            {
                for (int j = 0; j < featuresList[i].icons.Count; j++)
                {
                    featuresList[i].knowledgeSections.Add(null);
                }
            }
        }
    }
}
