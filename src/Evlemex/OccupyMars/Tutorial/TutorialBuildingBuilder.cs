/*
 * Builds the tutorial base from Resources prefabs shortly after start. It places the main
 * building, an airlock on an elevated corridor hung off it, and a chain of corridors in which each
 * piece attaches to the one before. connectReference holds the built pieces in chain order with
 * the main building in slot 0, so the main building has to be built first.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.Tutorial
{
    public class TutorialBuildingBuilder : MonoBehaviour
    {
        #region PRIVATE USAGE

        [SerializeField] private Transform mainBuildingPosition;
        [SerializeField] private string mainBuildingName;
        [SerializeField] private List<string> buildingName = new List<string>();
        [SerializeField] private List<BuildingPiece> connectReference = new List<BuildingPiece>();
        [SerializeField] private List<string> socketName = new List<string>();

        #endregion

        private void Start()
        {
            StartCoroutine(startBuidling());
        }

        private IEnumerator startBuidling()
        {
            // Waits 0.1 s of scaled time before building.
            yield return new WaitForSeconds(0.1f);
            BuildMainBuilding();
            BuildAirlock();
            BuildConnectedCorridors();            
        }

        public void BuildMainBuilding()
        {
            // The prefab is loaded from Resources/Buildings by name and placed at
            // mainBuildingPosition, turned 180 degrees about Y.
            BuildingPiece buildedObject = BuildingHelpers.buildObjectFromAnotherScript(Resources.Load("Buildings/" + mainBuildingName) as GameObject, mainBuildingPosition.position, new Vector3(0,180,0));
            connectReference[0] = buildedObject;
        }

        /// <summary>
        /// Piece i is loaded from buildingName[i], attached to connectReference[i] at
        /// socketName[i], and stored in slot i + 1. With 6 names, slots 1 to 6 are filled. So
        /// connectReference needs at least Count + 1 entries and socketName at least Count, and
        /// slot 6 must be built for the socket removal that follows. The Inspector values in those
        /// slots are overwritten.
        /// </summary>
        public void BuildConnectedCorridors()
        {
            for(int i = 0; i < buildingName.Count; i++)
            {
                BuildingPiece buildedObject = BuildingHelpers.buildObjectFromAnotherScriptToSocked(Resources.Load("Buildings/" + buildingName[i]) as GameObject, connectReference[i], socketName[i]);
                connectReference[i + 1] = buildedObject;
            }
            // Removes the child named socket (26) from the piece in slot 6 once all pieces exist.
            Destroy(connectReference[6].gameObject.transform.FindDeepChild("socket (26)").gameObject);
            
        }

        /// <summary>
        /// Attaches an elevated corridor to the main building's socket x (5), then the iris airlock
        /// to that corridor's socket (27); neither piece is stored in connectReference.
        /// </summary>
        public void BuildAirlock()
        {
            BuildingPiece buildedObject = BuildingHelpers.buildObjectFromAnotherScriptToSocked(Resources.Load("Buildings/Corridor_Elevated3x05") as GameObject, connectReference[0], "socket x (5)");
            BuildingHelpers.buildObjectFromAnotherScriptToSocked(Resources.Load("Buildings/airlock_iris_buildable") as GameObject, buildedObject, "socket (27)");
        }
    }
}
