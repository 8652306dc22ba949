using System;
using System.Collections.Generic;

namespace Evlemex.QuestSystem {
    [Serializable]
    public class QuestControllerES2 {  
        /// <summary>
        /// Missions here are saved in full by value, not as references to existing objects.
        /// </summary>
        public Mission HolderCurrentSelected;
        public Mission HolderCurrentNavigation;
        public List<Mission> HolderActiveMissions = new List<Mission>();
        public List<Mission> HolderCompletedMissions = new List<Mission>();

        public List<MissionES2> missionsData = new List<MissionES2>();
    }
}
