using System.Collections.Generic;
using WBench;
using UnityEngine;

namespace Evlemex.QuestSystem {
    /// <summary>
    /// A ScriptableObject, so its serializer builds it with CreateInstance and also stores the
    /// inherited Object name and hideFlags.
    /// </summary>
    public class Mission : ScriptableObject {
        public WayOfCompletion completionType = WayOfCompletion.distance;
        public QuestTranslation startMsg = new QuestTranslation();

        public int distanceToComplete;

        /// <summary>
        /// Each list is saved in its own order, and loading replaces the list with the one read
        /// from the save.
        /// </summary>
        public List<string> buildName = new List<string>();
        public List<int> buildingValue = new List<int>();

        public List<string> itemsNames = new List<string>();
        public List<int> itemsValues = new List<int>();

        public List<WorkbenchEnums.BoardType> itemToRepairs = new List<WorkbenchEnums.BoardType>();

        public List<ChemlabEnums.TypeOfSubstance> substanceToCook = new List<ChemlabEnums.TypeOfSubstance>();

        public string technologyName;

        public List<SubstanceType> substanceToSupply = new List<SubstanceType>();
        public List<string> buildingToSupply = new List<string>();

        public bool activeNewQuestLine;
    }
}
