/*
 * ScriptableObject asset holding progression settings per category, looked up by category whenever
 * a DevPoint is built or reloaded.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Sirenix.OdinInspector;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "DevPointsDescription", menuName = "TechTree/DevPoints/DevPointsDescription", order = 9)]
    public class DevPointsDescription : ScriptableObject
    {
        [SerializeField] List<DescriptionElement> descriptionElements;

        [System.Serializable]
        public struct DescriptionElement 
        {
            [SerializeField] TechTreeEnums.Category tech;
            [SerializeField] int maxPoints;
            [SerializeField] float expToReachFirstPoint;
            [SerializeField] float nextLevelModifier;

            public TechTreeEnums.Category Tech => tech;
            public int MaxPoints => maxPoints;
            public float ExpToReachFirstPoint => expToReachFirstPoint;
            public float NextLevelModifier => nextLevelModifier;
        }

        public DescriptionElement GetDescription(TechTreeEnums.Category tech)
        {
           // Returns the first element whose category matches. If none matches, the struct's
           // default comes back, with zero max points and zero cost, rather than null.
           return descriptionElements.Where(element => element.Tech == tech).FirstOrDefault();
        }
    }
}
