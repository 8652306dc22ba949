/*
 * Plain save record for one Mission: its name, whether it had ended, and a progress dictionary
 * chosen by completionType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars.QuestSystem;
using Mirror;


namespace Evlemex.QuestSystem {
//Mission which can be save/load 
    [Serializable]
    public class MissionES2 {
        public string missionName = "";
        public bool isEnd;

        public Dictionary<string, int> missionProgress = new Dictionary<string, int>();

        public MissionES2()
        {
        }

        public MissionES2(Mission data)
        {
            this.missionName = data.name;
            this.isEnd = data.MissionIsEnded;

            // ItemPickup and Build missions pass their live wasPick or wasBuilded object, not a
            // copy, so counts added after this point also appear in the record; every other type
            // gets a new empty dictionary.
            if (data.completionType == WayOfCompletion.ItemPickup)
            {
                missionProgress = data.wasPick;
            }else if(data.completionType == WayOfCompletion.Build)
            {
                missionProgress = data.wasBuilded;
            }else
            {
                missionProgress = new Dictionary<string, int>();
            }
        }
    }
}
