/*
 * Building vitals for a standalone piece, registered in GameControllerSecond's standalone list
 * when addToPieceVitalsList is set. DisconnectCable detaches every cable plugged into its power
 * and water hubs. Before each one goes, it leaves a note with SaveIDManager, keyed by this piece's
 * building ID, holding the cable's ID and end flag. The load path in QuestEventSystemObjectNotMono
 * later calls CheckCablesWaintingForBuildingID with that piece ID.
 */
using Evlemex.OccupyMars.Research;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class PieceVitalsSelfExisted : PieceVitals
    {
        public override void Awake()
        {
            base.Awake();

            if (addToPieceVitalsList)
            {
                addToAllStandalonePieceVitals();
            }
        }

        public override void addToAllStandalonePieceVitals()
        {
            GameControllerSecond.Instance.allStandalonePieceVitals.Add(this);
        }

        /// <summary>
        /// Finishes the build. QuestEventSystemObjectNotMono calls this after it has applied the
        /// saved ID and state.
        /// </summary>
        public void AssignID()
        {
            FinishBuild();
        }
        
        public void DisconnectCable()
        {
            for (int i = 0; i < powerHubsList.Count; i++)
            {
                for (int j = 0; j < powerHubsList[i].pluggedDragCable.Count; j++)
                {
                    if (powerHubsList[i].pluggedDragCable[j] != null)
                    {
                        // The cable is flagged and saved before ForceDisconnect runs, so OnSave
                        // already sees the waiting flag.
                        GameControllerSecond.Instance.SaveIDManager.AddCablesWaintingForBuildingID(this.buildingPiece.ID, new SaveIDManager.CableWaitingForBuildingID(powerHubsList[i].pluggedDragCable[j].CableBuildingPiece.ID, powerHubsList[i].pluggedDragCable[j].isEnd));
                        powerHubsList[i].pluggedDragCable[j].IsWaitingForBuildingID = true;

                        powerHubsList[i].pluggedDragCable[j].OnSave();
                        powerHubsList[i].pluggedDragCable[j].ForceDisconnect();
                    }
                }
            }

            // Water hub cables go through the same steps as power hub cables.
            for (int i = 0; i < waterHubsList.Count; i++)
            {
                for (int j = 0; j < waterHubsList[i].pluggedDragCable.Count; j++)
                {
                    if (waterHubsList[i].pluggedDragCable[j] != null)
                    {
                        GameControllerSecond.Instance.SaveIDManager.AddCablesWaintingForBuildingID(this.buildingPiece.ID, new SaveIDManager.CableWaitingForBuildingID(waterHubsList[i].pluggedDragCable[j].CableBuildingPiece.ID, waterHubsList[i].pluggedDragCable[j].isEnd));
                        waterHubsList[i].pluggedDragCable[j].IsWaitingForBuildingID = true;

                        waterHubsList[i].pluggedDragCable[j].OnSave();
                        waterHubsList[i].pluggedDragCable[j].ForceDisconnect();
                    }
                }
            }
        }
        
    }
}
