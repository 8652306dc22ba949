/*
 * Snapshot of a QuestController taken for saving. It holds the selected and navigation missions,
 * the active and completed lists, and one MissionES2 per mission returned by GetAllMission. The
 * holder fields keep references to the Mission objects, while missionsData holds the records built
 * by each Mission.Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using ES3Types;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using Sirenix.OdinInspector;
using UltimateSurvivalMod;

namespace Evlemex.QuestSystem {
    [Serializable]
    public class QuestControllerES2 {  
        public Mission HolderCurrentSelected;
        public Mission HolderCurrentNavigation;
        public List<Mission> HolderActiveMissions = new List<Mission>();
        public List<Mission> HolderCompletedMissions = new List<Mission>();

        public List<MissionES2> missionsData = new List<MissionES2>();

        public QuestControllerES2()
        {
        }

        public QuestControllerES2(QuestController data)
        {
            this.HolderCurrentSelected = data.currentSelected;
            this.HolderCurrentNavigation = data.currentNavigation;
            this.HolderActiveMissions.Clear();
            this.HolderCompletedMissions.Clear();
            this.HolderActiveMissions.AddRange(data.activeMissions);
            this.HolderCompletedMissions.AddRange(data.completedMissions);
            var allMissions = data.GetAllMission();
            missionsData.Clear();
            // missionsData follows the order of GetAllMission, one record per entry.
            for (int i = 0; i < allMissions.Count; i++)
            {
                missionsData.Add(allMissions[i].Save());
            }
        }
    }
}
