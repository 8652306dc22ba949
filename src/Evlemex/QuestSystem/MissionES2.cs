using System;
using System.Collections.Generic;


namespace Evlemex.QuestSystem {
//Mission which can be save/load 
    [Serializable]
    public class MissionES2 {
        public string missionName = "";
        public bool isEnd;

        /// <summary>
        /// Loading assigns a new dictionary read from the save in place of this one.
        /// </summary>
        public Dictionary<string, int> missionProgress = new Dictionary<string, int>();
    }
}
