/*
 * Groups building rooms, their pieces, and power, water and oxygen section managers under one
 * transform, and keeps a running total of piece volume. AddRoom parents a room and registers each
 * of its pieces through AddPiece, which hooks a death callback; RemoveRoom undoes the
 * registration. When a registered piece dies, OnPieceDeath notifies that piece's sockets and, if
 * no room has pieces left and the holder is in the global building list, removes it from that list
 * and destroys it. MergeBuilding moves every room and section from another holder into this one.
 */
using System.Collections.Generic;
using UltimateSurvivalMod;
using and.states;
using JetBrains.Annotations;
using LeTai.Asset.TranslucentImage;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UMA.Dynamics;
using UnityEngine;
namespace UltimateSurvival.Building
{
    public class BuildingHolder : MonoBehaviour
    {
        protected List<BuildingRoom> rooms = new List<BuildingRoom>();
        protected List<SingleSectionManager> powerSections = new List<SingleSectionManager>();
        protected List<WaterSectionManager> waterSections = new List<WaterSectionManager>();
        /// <summary>
        /// Oxygen sections use the same manager type as water sections but are kept in a separate
        /// list.
        /// </summary>
        protected List<WaterSectionManager> oxygenSections = new List<WaterSectionManager>();
        protected GameObject NpcCTR;

        /// <summary>
        /// Sum of Volume over pieces registered by AddPiece. It changes only when a piece's holder
        /// death action is set or cleared, so adding or removing the same piece twice does not
        /// count it twice.
        /// </summary>
        protected int totalVolume;

        /// <summary>
        /// Scratch list for the achievement check, cleared at the start of each check that reaches
        /// the socket pass.
        /// </summary>
        private List<Socket> listOfSocketsToChievement = new List<Socket>();

        public List<SingleSectionManager> PowerSections => powerSections;
        public List<WaterSectionManager> WaterSections => waterSections;
        public List<WaterSectionManager> OxygenSections => oxygenSections;

        /// <summary>
        /// Static, so one subscription hears about every holder; it is raised at the end of Start,
        /// after the NPC controller child exists.
        /// </summary>
        public static event System.Action<BuildingHolder> OnBuildingHolderSpawned;
        public event System.Action OnBuildingHolderDestroyed;

        public void Start()
        {
          // Passing false for instantiateInWorldSpace places the prefab relative to this holder's
          // transform; the `as` cast yields null if the loaded asset is not a GameObject.
          NpcCTR =  Instantiate(Resources.Load("NPCcontroller/NPCcontroller", typeof(GameObject)),gameObject.transform, false) as GameObject;
          OnBuildingHolderSpawned?.Invoke(this);
        }

        private void OnDestroy()
        {
            OnBuildingHolderDestroyed?.Invoke();
        }

        /// <summary>
        /// Linear search over every piece of every room, returning on the first match; with no
        /// rooms or pieces it returns false.
        /// </summary>
        public bool HasCollider(Collider col)
        {
            foreach (var room in Rooms)
            {
                foreach (var piece in room.Pieces)
                {
                    if (piece.BuildingPiece.HasCollider(col)) return true;
                }
            }

            return false;
        }

        public List<BuildingRoom> Rooms { get { return rooms; } set { rooms = value; } }

        /// <summary>
        /// Reparenting keeps the room's world placement; pieces that already carry a holder death
        /// action are skipped by AddPiece.
        /// </summary>
        public void AddRoom(BuildingRoom room)
        {
            rooms.Add(room);
            room.transform.SetParent(transform, true);
            room.Building = this;

            foreach (var piece in room.Pieces)
                AddPiece(piece.BuildingPiece);
        }

        /// <summary>
        /// The room and its pieces are not reparented here; only the back-reference, death actions
        /// and volume are cleared.
        /// </summary>
        public void RemoveRoom(BuildingRoom room)
        {
            rooms.Remove(room);
            room.Building = null;

            foreach (var piece in room.Pieces)
                RemovePiece(piece.BuildingPiece);
        }

        /// <summary>
        /// Unlocks only for exactly one room of four pieces, all named "turn 90", where every
        /// socket has an attachment and each socket's first attached socket is one of those same
        /// pieces' sockets.
        /// </summary>
        public void checkAchievementNeverEndingStory()
        {
            if (Rooms.Count == 1 && Rooms[0].Pieces.Count ==4)
            {
                var allName = true;
                for (int i = 0; i < Rooms[0].Pieces.Count; i++)
                {
                    if (Rooms[0].Pieces[i].BuildingPiece.Name != "turn 90")
                    {
                        allName = false;
                        break;
                    }
                }
                if (allName)
                {
                    listOfSocketsToChievement.Clear();
                    for (int i=0;i<Rooms[0].Pieces.Count; i++)
                    {
                        for (int j = 0; j < Rooms[0].Pieces[i].RoomHandler.Sockets.Count; j++)
                        {
                            if (Rooms[0].Pieces[i].RoomHandler.Sockets[j].attachedSocked.Count ==0)
                            {
                                // allName doubles as the overall pass flag; this break leaves only
                                // the socket loop, and the check below leaves the piece loop.
                                allName = false;
                                break;
                            }
                            listOfSocketsToChievement.Add(Rooms[0].Pieces[i].RoomHandler.Sockets[j]);
                        }

                        if (!allName) break;                        
                    }

                    if (allName)
                    {
                        for (int i = 0; i < Rooms[0].Pieces.Count; i++)
                        {
                            for (int j = 0; j < Rooms[0].Pieces[i].RoomHandler.Sockets.Count; j++)
                            {
                                // Index 0 exists here because the previous pass fails for any
                                // socket with nothing attached.
                                if (!listOfSocketsToChievement.Contains(Rooms[0].Pieces[i].RoomHandler.Sockets[j].attachedSocked[0]))
                                {
                                    allName = false;
                                    break;
                                }                                
                            }
                            if (!allName) break;
                        }
                        if (allName)
                        {
                            GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_NEVER_ENDING_STORY);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A null death action marks a piece not yet owned by a holder. The closure captures the
        /// piece so OnPieceDeath knows which one died.
        /// </summary>
        public void AddPiece(BuildingPiece piece)
        {
            if (piece.pieceParameters.BuildingDeathActions.BuildingHolderDeathAction == null)
            {
                piece.transform.SetParent(transform);

                var pieceAction = new System.Action(() => { OnPieceDeath(piece);});

                piece.pieceParameters.BuildingDeathActions.BuildingHolderDeathAction = pieceAction;

                totalVolume += piece.pieceParameters.Volume;
            }
        }

        /// <summary>
        /// Clearing the action stops the piece's death from reaching this holder and lets another
        /// holder's AddPiece accept it.
        /// </summary>
        public void RemovePiece(BuildingPiece piece)
        {
            if (piece.pieceParameters.BuildingDeathActions.BuildingHolderDeathAction != null)
            {
                totalVolume -= piece.pieceParameters.Volume;

                piece.pieceParameters.BuildingDeathActions.BuildingHolderDeathAction = null;
            }
        }

        private void OnPieceDeath(BuildingPiece piece)
        {
            // The destroy handler is told which building owned the piece before its sockets react
            // to the death.
            BuildingRoomSelector.Instance.BuildingRoomDestroyHandler.RemovedPieceBuildingBeforeRemove = this;
            for (var i = 0; i < piece.pieceParameters.RoomHandler.Sockets.Count; i++)
            {
                piece.pieceParameters.RoomHandler.Sockets[i].OnPieceDeath(piece);
            }
            // Counts pieces across all rooms; for example, two rooms that each list zero pieces
            // give 0, which triggers removal.
            int allBuildings = 0;
            foreach (var room in Rooms)
            {
                allBuildings += room.Pieces.Count;
            }

            if (allBuildings == 0 && GameControllerSecond.Instance.allBuildings.Contains(this))
            {
                GameControllerSecond.Instance.allBuildings.Remove(this);

                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Section add and remove methods mirror each other: add reparents, stores and sets the
        /// back-reference; remove does not reparent.
        /// </summary>
        public void AddPowerSection(SingleSectionManager section)
        {
            section.transform.SetParent(transform);

            powerSections.Add(section);

            section.Building = this;
        }

        public void RemovePowerSection(SingleSectionManager section)
        {
            powerSections.Remove(section);

            section.Building = null;
        }

        public void AddWaterSection(WaterSectionManager section)
        {
            section.transform.SetParent(transform);

            waterSections.Add(section);

            section.Building = this;
        }

        public void RemoveWaterSection(WaterSectionManager section)
        {
            waterSections.Remove(section);

            section.Building = null;
        }

        public void AddOxygenSection(WaterSectionManager section)
        {
            section.transform.SetParent(transform);

            oxygenSections.Add(section);

            section.Building = this;
        }

        public void RemoveOxygenSection(WaterSectionManager section)
        {
            oxygenSections.Remove(section);

            section.Building = null;
        }

        /// <summary>
        /// Each loop runs backwards because the Remove call shrinks the list being iterated, so a
        /// forward loop would skip entries. Removing before adding matters: RemovePiece clears
        /// death actions and subtracts volume, so AddPiece then accepts the pieces here. The merged
        /// holder is left empty but not destroyed.
        /// </summary>
        public void MergeBuilding(BuildingHolder buildingToMerge)
        {
            for (int i = buildingToMerge.Rooms.Count - 1; i >= 0; i--)
            {
                var room = buildingToMerge.Rooms[i];

                buildingToMerge.RemoveRoom(room);

                AddRoom(room);
            }

            for (int i = buildingToMerge.PowerSections.Count - 1; i >= 0; i--)
            {
                var section = buildingToMerge.PowerSections[i];

                buildingToMerge.RemovePowerSection(section);
                AddPowerSection(section);
            }

            for (int i = buildingToMerge.WaterSections.Count - 1; i >= 0; i--)
            {
                var section = buildingToMerge.WaterSections[i];

                buildingToMerge.RemoveWaterSection(section);
                AddWaterSection(section);
            }

            for (int i = buildingToMerge.OxygenSections.Count - 1; i >= 0; i--)
            {
                var section = buildingToMerge.OxygenSections[i];

                buildingToMerge.RemoveOxygenSection(section);
                AddOxygenSection(section);
            }
        }
    }
}
