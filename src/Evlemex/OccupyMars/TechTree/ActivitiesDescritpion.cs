/*
 * ScriptableObject asset holding a first-activity factor and the list of player activities, each
 * tagged with an ActivityType. Its editor context-menu action rebuilds that list so it has exactly
 * one entry per ActivityType value, in enum order, keeping entries already configured.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Evlemex.OccupyMars.TechTree.TechTreeEnums;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "ActivitiesDescritpion", menuName = "TechTree/DevPoints/ActivitiesDescritpion", order = 9)]
    public class ActivitiesDescritpion : ScriptableObject
    {
        [SerializeField] private float firstActivityFactor;
        public float FirstActivityFactor { get { return firstActivityFactor; } }

        [SerializeField] private List<PlayerActivity> playerActivities;
        public List<PlayerActivity> PlayerActivities { get { return playerActivities; } }

        [ContextMenu("Generate missing base activites")]
        public void GenerateActivities()
        {
            List<PlayerActivity> newPlayerActivties = new List<PlayerActivity>();
            foreach (ActivityType activityType in Enum.GetValues(typeof(ActivityType)).Cast<ActivityType>())
            {
                // Only the first entry with a given type is kept. Later duplicates, and entries
                // whose type matches no enum value, are dropped when the list is replaced.
                PlayerActivity found = playerActivities.Where(activity => activity.Type == activityType).FirstOrDefault();
                if (found != null)
                {
                    newPlayerActivties.Add(found);
                }
                else
                {
                    // A type with no configured entry gets a fresh PlayerActivity built from that
                    // type alone.
                    newPlayerActivties.Add(new PlayerActivity(activityType));
                }
            }
            playerActivities = new List<PlayerActivity>(newPlayerActivties);
        }
    }
}
