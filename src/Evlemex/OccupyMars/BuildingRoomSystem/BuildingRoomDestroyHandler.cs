/*
 * Rebuilds rooms, buildings, power sections, and water and oxygen sections after one building
 * piece is removed, by splitting the old structures into the connected groups that remain. A
 * caller fills the state first: the removed piece's building, the two flags, the airlock check,
 * the built sockets that touched the piece, and the old rooms and sections. CheckRoomsConnections
 * or CheckPowerSectionConnection then seeds one group per attached socket. Each group grows by a
 * depth-first walk over pieces or, for buildings, over rooms joined by airlocks, and each
 * non-empty group becomes new objects before the old ones are destroyed. Stored water and oxygen
 * from the old building are shared out across the new sections in proportion to their capacity.
 * The group caches are indexed by socket position, so Clear must run before the next removal.
 */
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Zenject;
using Evlemex.OccupyMars.FuseManagement;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
    /// <summary>
    /// Holds the state of one removal pass: the caller fills the fields, the Check methods consume
    /// them, and Clear empties the lists.
    /// </summary>
    public class BuildingRoomDestroyHandler
    {
        /// <summary>
        /// When false, CheckRoomsConnections does nothing at all, including the power work and the
        /// inside-state refresh.
        /// </summary>
        public bool CheckRoomsConnectionAfterPieceRemove { get => checkRoomsConnectionAfterPieceRemove; set => checkRoomsConnectionAfterPieceRemove = value; }
        /// <summary>
        /// Read only inside CheckRoomsConnections; when false there, no power groups are rebuilt
        /// and the power count compared against 1 stays 0.
        /// </summary>
        public bool CheckPowerSectionConnectionAfterPieceRemove { get => checkPowerSectionConnectionAfterPieceRemove; set => checkPowerSectionConnectionAfterPieceRemove = value; }

        /// <summary>
        /// Building the removed piece belonged to. New rooms, power sections and in-place water and
        /// oxygen sections are added to it, and it is dropped from
        /// GameControllerSecond.allBuildings and destroyed when the pieces split into several
        /// buildings.
        /// </summary>
        public BuildingHolder RemovedPieceBuildingBeforeRemove { get => removedPieceBuildingBeforeRemove; set => removedPieceBuildingBeforeRemove = value; }
        /// <summary>
        /// Old rooms, filled by the caller. Entry 0 supplies pressure and temperature for every new
        /// room and decides the side of an airlock whose two rooms differ, so it must be present
        /// whenever room groups are rebuilt.
        /// </summary>
        public List<BuildingRoom> RoomsBeforeRemove => roomsBeforeRemove;
        /// <summary>
        /// Old section objects, filled by the caller and by AddPowerSectionsFromAttechedSockets;
        /// each is a power, water or oxygen section, told apart by its component.
        /// </summary>
        public List<GameObject> SectionsBeforeRemove => sectionsBeforeRemove;

        /// <summary>
        /// Entry i is the group of pieces grown from attached socket i; merged groups are cleared
        /// rather than removed, so the indexes stay aligned with the sockets.
        /// </summary>
        protected List<BuildingRoomSelector.RoomList<BuildingPiece>> roomsStructureAfterRemoveCache = new List<BuildingRoomSelector.RoomList<BuildingPiece>>();
        /// <summary>
        /// Same layout as the piece groups, but each group holds rooms that stay together in one
        /// building.
        /// </summary>
        protected List<BuildingRoomSelector.RoomList<BuildingRoom>> roomsInBuildingAfterRemoveCache = new List<BuildingRoomSelector.RoomList<BuildingRoom>>();
        /// <summary>
        /// Same layout again, for pieces that stay joined electrically.
        /// </summary>
        protected List<BuildingRoomSelector.RoomList<BuildingPiece>> powerSectionsStructureAfterRemoveCache = new List<BuildingRoomSelector.RoomList<BuildingPiece>>();


        /// <summary>
        /// Sections created in the current pass; RecalculateSubtanceStoreValue gives store shares
        /// to exactly these.
        /// </summary>
        protected List<WaterSectionManager> newOxygenSectionsCache = new List<WaterSectionManager>();
        protected List<WaterSectionManager> newWaterSectionsCache = new List<WaterSectionManager>();

        /// <summary>
        /// Holds only sockets whose piece is built; the list order fixes the seed index of every
        /// group cache.
        /// </summary>
        protected List<Socket> attachedToPieceSocketBeforeRemove = new List<Socket>();
        protected List<BuildingRoom> roomsBeforeRemove = new List<BuildingRoom>();
        protected List<GameObject> sectionsBeforeRemove = new List<GameObject>();

        /// <summary>
        /// Totals captured at the start of CheckRoomsConnections from the old building's sections;
        /// they are later split across the new sections.
        /// </summary>
        protected float oxygenStoreInDestroyedBuilding = 0f;
        protected float waterStoreInDestroyedBuilding = 0f;

        protected bool checkRoomsConnectionAfterPieceRemove;
        protected bool checkPowerSectionConnectionAfterPieceRemove;

        protected BuildingHolder removedPieceBuildingBeforeRemove;

        /// <summary>
        /// Chooses the path in CheckRoomsConnections: an airlock removal skips the room split and
        /// goes straight to the building check.
        /// </summary>
        protected bool isRemovedPieceAirlock;

        /// <summary>
        /// Must run before CheckRoomsConnections so the flag matches the current piece; Clear does
        /// not reset it.
        /// </summary>
        public void CheckIsRemovedPieceAirlock(PieceParameters pieceParameters)
        {
            if (pieceParameters.BuildingPiece.airlock)
            {
                isRemovedPieceAirlock = true;
            }
            else
            {
                isRemovedPieceAirlock = false;
            }
        }

        /// <summary>
        /// Required between removals: the Prepere methods append one list per socket and then index
        /// from 0, so leftovers from a previous pass would shift every seed. Flags, stored totals,
        /// the building reference and the airlock flag are not reset here.
        /// </summary>
        public void Clear()
        {
            roomsBeforeRemove.Clear();
            sectionsBeforeRemove.Clear();
            attachedToPieceSocketBeforeRemove.Clear();

            roomsStructureAfterRemoveCache.Clear();
            roomsInBuildingAfterRemoveCache.Clear();
            powerSectionsStructureAfterRemoveCache.Clear();

            newOxygenSectionsCache.Clear();
            newWaterSectionsCache.Clear();
        }

        /// <summary>
        /// Sockets whose piece is in any other state are ignored, so they never seed a group.
        /// </summary>
        public void AddAttechedSocket(Socket socket)
        {
            if(socket.Piece.State == PieceState.Builded)
            {
                attachedToPieceSocketBeforeRemove.Add(socket);
            }
        }

        /// <summary>
        /// Collects the power section of every piece on an attached socket, once each. The
        /// duplicate test reads this object's list, while the add goes through the handler held by
        /// the BuildingRoomSelector singleton.
        /// </summary>
        public void AddPowerSectionsFromAttechedSockets()
        {
            foreach (var socket in attachedToPieceSocketBeforeRemove)
            {
                if (!sectionsBeforeRemove.Contains(socket.Piece.pieceParameters.PowerSection.gameObject))
                    MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.SectionsBeforeRemove.Add(socket.Piece.pieceParameters.PowerSection.gameObject);
            }
        }

        /// <summary>
        /// Power-only path. Regeneration reads the connection lists of the old sections in
        /// sectionsBeforeRemove, so the old objects are destroyed only after that.
        /// </summary>
        public void CheckPowerSectionConnection()
        {
            PreperePowerSectionsStructureAfterPieceRemove();

            RegeneratePowerSectionStructure();

            DestroyObjectsBeforePieceRemove();
        }

        /// <summary>
        /// Example: removing a wall piece that leaves two room groups makes RegenerateRoomStructure
        /// return 2, so the building check runs. One room group with at most one power group keeps
        /// a single building and only rebuilds its water and oxygen sections in place.
        /// </summary>
        public void CheckRoomsConnections()
        {
            if (checkRoomsConnectionAfterPieceRemove)
            {
                // Reset so that the totals reflect only this removal.
                oxygenStoreInDestroyedBuilding = 0f;
                waterStoreInDestroyedBuilding = 0f;

                foreach (WaterSectionManager oxygenSection in removedPieceBuildingBeforeRemove.OxygenSections)
                {
                    // Read before any section is changed; these totals are what
                    // RecalculateSubtanceStoreValue later distributes.
                    oxygenStoreInDestroyedBuilding += oxygenSection.getActualStoreBeforeUpdate();
                }

                foreach (WaterSectionManager waterSection in removedPieceBuildingBeforeRemove.WaterSections)
                {
                    waterStoreInDestroyedBuilding += waterSection.getActualStoreBeforeUpdate();
                }

                // Stays 0 when power is not checked, so it never forces the building check on its
                // own.
                int newPowerSectionCount = 0;
   
                if (checkPowerSectionConnectionAfterPieceRemove)
                {
                    PreperePowerSectionsStructureAfterPieceRemove();
                    newPowerSectionCount = RegeneratePowerSectionStructure();
                }

                if (!isRemovedPieceAirlock)
                {
                    PrepereRoomsStructureAfterPieceRemove();
                    // RegenerateRoomStructure is the left operand, so it always runs and creates
                    // the new rooms before the power count is compared.
                    if (RegenerateRoomStructure() > 1 || newPowerSectionCount > 1)
                    {
                        CheckBuildingsConnections();
                    }
                    else
                    {
                        // Fills the building groups that HackRegenerateWaterOxygenSectionStructure
                        // walks; with one group, the rooms stay in the old building.
                        PrepereBuildingStructureAfterPieceRemove();

                        HackRegenerateWaterOxygenSectionStructure();

                        // Old rooms and sections are removed only after their replacements exist
                        // and their links have been copied.
                        DestroyObjectsBeforePieceRemove();
                    }
                }
                else
                {
                    // An airlock removal keeps the rooms as they are and only tests whether the
                    // building falls apart.
                    CheckBuildingsConnections();
                }

                // Runs on both the airlock and non-airlock paths, once the new rooms and sections
                // are in place.
                RegenerateRoomsInsideState();
            }
        }

        /// <summary>
        /// Each old room is detached from its building before it is destroyed. Each old section is
        /// detached from the removed piece's building by type: water by substance, and any other
        /// WaterSectionManager as oxygen. The null checks skip entries already destroyed. Unity's
        /// Destroy takes effect after the current frame's update, so the objects stay readable for
        /// the rest of this call.
        /// </summary>
        protected void DestroyObjectsBeforePieceRemove()
        {
            foreach (BuildingRoom room in roomsBeforeRemove)
            {
                if (room != null)
                {
                    if (room.Building)
                    {
                        room.Building.RemoveRoom(room);
                    }
                    UnityEngine.Object.Destroy(room.gameObject);
                }
            }
            foreach (GameObject section in sectionsBeforeRemove)
            {
                if (section != null)
                {
                    if (section.TryGetComponent(out SingleSectionManager powerSection))
                    {
                        removedPieceBuildingBeforeRemove.RemovePowerSection(powerSection);
                    }
                    else if (section.TryGetComponent(out WaterSectionManager substanceSection))
                    {
                        if (substanceSection.substance == SubstanceType.Water)
                        {
                            removedPieceBuildingBeforeRemove.RemoveWaterSection(substanceSection);
                        }
                        else
                        {
                            removedPieceBuildingBeforeRemove.RemoveOxygenSection(substanceSection);
                        }
                    }
                    UnityEngine.Object.Destroy(section.gameObject);
                }
            }
        }

        /// <summary>
        /// A socket on an airlock piece picks the room at the socket's own index in the
        /// RoomHandler; other pieces use room 0. Every affected room is checked in the first loop
        /// before any is regenerated in the second, and a room reached through several sockets is
        /// processed once per socket.
        /// </summary>
        protected void RegenerateRoomsInsideState()
        {
            foreach (Socket socket in attachedToPieceSocketBeforeRemove)
            {
                if (socket.Piece.airlock != null)
                {
                    socket.Piece.pieceParameters.RoomHandler.Rooms[socket.Piece.pieceParameters.RoomHandler.Sockets.IndexOf(socket)].CheckInsideState();
                }
                else
                {
                    socket.Piece.pieceParameters.RoomHandler.Rooms[0].CheckInsideState();
                }
            }

            foreach (Socket socket in attachedToPieceSocketBeforeRemove)
            {
                BuildingRoom currentRoom;

                if (socket.Piece.airlock != null)
                {
                    currentRoom = socket.Piece.pieceParameters.RoomHandler.Rooms[socket.Piece.pieceParameters.RoomHandler.Sockets.IndexOf(socket)];
                }
                else
                {
                    currentRoom = socket.Piece.pieceParameters.RoomHandler.Rooms[0];
                }

                currentRoom.RegenerateInsideState();
            }
        }

        /// <summary>
        /// Seed i is the piece behind attached socket i. A piece attached on two sockets is seeded
        /// once, and its later seed lists start empty.
        /// </summary>
        protected void PrepereRoomsStructureAfterPieceRemove()
        {
            // Each pass adds exactly one list, so list i always pairs with socket i; this relies
            // on the cache being empty on entry.
            for (int actualRoom = 0; actualRoom < attachedToPieceSocketBeforeRemove.Count; actualRoom++)
            {
                // Example: sockets on pieces A, B and A give the seeds [A], [B] and [].
                bool alreadySeeded = roomsStructureAfterRemoveCache.Exists(roomList => roomList.list.Contains(attachedToPieceSocketBeforeRemove[actualRoom].Piece));
                roomsStructureAfterRemoveCache.Add(new BuildingRoomSelector.RoomList<BuildingPiece>());
                if (!alreadySeeded)
                    roomsStructureAfterRemoveCache[actualRoom].list.Add(attachedToPieceSocketBeforeRemove[actualRoom].Piece);
            }

            // Only lists still holding just their seed are walked; a seed absorbed by an earlier
            // walk was cleared to zero items. With seeds [A] and [B], and B reachable from A, the
            // walk from A merges list 1 into list 0 and clears it, leaving one group.
            for (int roomNumber = 0; roomNumber < roomsStructureAfterRemoveCache.Count; roomNumber++)
            {
                if (roomsStructureAfterRemoveCache[roomNumber].list.Count == 1)
                {
                    PrepereRoomsStructureAfterPieceRemoveDFSMethod(roomsStructureAfterRemoveCache[roomNumber].list[0], roomNumber, null);
                }
            }
        }

        /// <summary>
        /// Makes one new room per non-empty group and adds it to the removed piece's building. Each
        /// piece moves out of its current room slot into the new room at the same slot, and the
        /// method returns the number of rooms made.
        /// </summary>
        protected int RegenerateRoomStructure()
        {
            int roomsInBuildingCounter = 0;

            for (int roomNumber = 0; roomNumber < roomsStructureAfterRemoveCache.Count; roomNumber++)
            {
                if (roomsStructureAfterRemoveCache[roomNumber].list.Count > 0)
                {
                    roomsInBuildingCounter++;
                    // Only non-empty groups count, so the return value is the number of rooms the
                    // old room split into.
                    BuildingRoom newRoom = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateRoom();
                    removedPieceBuildingBeforeRemove.AddRoom(newRoom);

                    foreach (BuildingPiece piece in roomsStructureAfterRemoveCache[roomNumber].list)
                    {
                        // Ordinary pieces use slot 0; an airlock has one slot per side, and the
                        // group must take the side it reaches.
                        int roomIndex = 0;
                        if (piece.pieceParameters.BuildingPiece.airlock)
                        {
                            // The two sides are in different rooms: take side 1 unless side 0 is
                            // the first old room. Example: Rooms = [S, R] with R as
                            // roomsBeforeRemove[0] gives slot 1.
                            if (piece.pieceParameters.RoomHandler.Rooms[0] != piece.pieceParameters.RoomHandler.Rooms[1])
                            {
                                if (piece.pieceParameters.RoomHandler.Rooms[0] != roomsBeforeRemove[0])
                                {
                                    roomIndex = 1;
                                }
                            }
                            else
                            {
                                // Both sides are in one room, so the test is which neighbour lies
                                // in this group. Side 0 wins when its first attached piece is in
                                // the group, otherwise side 1. With nothing on side 0, side 1 is
                                // taken only when its neighbour is in the group; otherwise slot 0
                                // stays.
                                if (piece.pieceParameters.RoomHandler.Sockets[0].attachedSocked.Count > 0)
                                {
                                    if (roomsStructureAfterRemoveCache[roomNumber].list.Contains(piece.pieceParameters.RoomHandler.Sockets[0].attachedSocked[0].Piece))
                                        roomIndex = 0;
                                    else
                                        roomIndex = 1;
                                }
                                else if (piece.pieceParameters.RoomHandler.Sockets[1].attachedSocked.Count > 0)
                                {
                                    if (roomsStructureAfterRemoveCache[roomNumber].list.Contains(piece.pieceParameters.RoomHandler.Sockets[1].attachedSocked[0].Piece))
                                        roomIndex = 1;
                                }
                            }
                        }

                        piece.pieceParameters.RoomHandler.Rooms[roomIndex].RemovePiece(piece.pieceParameters);
                        newRoom.AddPiece(piece.pieceParameters, roomIndex);

                        // Carries the player's current room over to the new room.
                        if (piece.pieceParameters == MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoomPiece())
                        {
                            newRoom.setPlayerInside(piece.pieceParameters);
                        }
                    }
                    // Every new room inherits the pressure and temperature of the first old room.
                    newRoom.setPressure(roomsBeforeRemove[0].getPressure());
                    newRoom.setTemperature(roomsBeforeRemove[0].getTemperature());
                }
            }
            return roomsInBuildingCounter;
        }

        /// <summary>
        /// Grows group actualRoom from piece BP; fromPiece is the piece the walk came from, and it
        /// is null for the seed. Airlocks end the walk: reached from a neighbour, one joins the
        /// group without the membership check below, and as a seed it stays alone in its list.
        /// </summary>
        protected void PrepereRoomsStructureAfterPieceRemoveDFSMethod(BuildingPiece BP, int actualRoom, BuildingPiece fromPiece)
        {
            if (BP.pieceParameters.BuildingPiece.airlock)
            {
                if (fromPiece != null)
                {
                    roomsStructureAfterRemoveCache[actualRoom].list.Add(BP);
                }
                return;
            }

            // Becomes false when BP already sits in the group, either as the seed or through a
            // merged seed list, so it is not added twice.
            bool addToNewActualRoom = true;


            // Only lists from actualRoom on are scanned; earlier groups were finished by earlier
            // walks.
            for (int checkRoom = actualRoom; checkRoom < roomsStructureAfterRemoveCache.Count; checkRoom++)
            {
                BuildingRoomSelector.RoomList<BuildingPiece> newList = roomsStructureAfterRemoveCache[checkRoom];

                if (newList.list.Contains(BP))
                {
                    // BP belongs to a later list, which is merged in and cleared. A one-item list
                    // was an unwalked seed, so the walk goes on from BP; a longer list ends the
                    // walk here.
                    if (newList != roomsStructureAfterRemoveCache[actualRoom])
                    {
                        bool shouldBeDFS = false;
                        if (newList.list.Count == 1)
                        {
                            shouldBeDFS = true;
                        }
                        roomsStructureAfterRemoveCache[actualRoom].Merge(newList);
                        newList.Clear();
                        if (shouldBeDFS)
                        {
                            addToNewActualRoom = false;
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // BP is already in this group. A single entry means this is the seed's own
                        // first call, so the walk continues; otherwise BP was visited before and
                        // the walk stops, which ends cycles.
                        if (newList.list.Count == 1)
                        {
                            addToNewActualRoom = false;
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            if (addToNewActualRoom)
            {
                roomsStructureAfterRemoveCache[actualRoom].list.Add(BP);
            }

            // Follows every attached socket to built pieces other than the one just left. Skipping
            // fromPiece only blocks the direct step back; the membership check above handles
            // longer loops.
            foreach (Socket socket in BP.pieceParameters.RoomHandler.Sockets)
            {
                foreach (Socket connectedSocket in socket.attachedSocked)
                {
                    if (connectedSocket.Piece != fromPiece && connectedSocket.Piece.State == PieceState.Builded)
                    {
                        PrepereRoomsStructureAfterPieceRemoveDFSMethod(connectedSocket.Piece, actualRoom, BP);
                    }
                }
            }
        }

        /// <summary>
        /// More than one group gets new buildings. One group keeps the old building, which only
        /// rebuilds its water and oxygen sections in place and then destroys the old rooms and
        /// sections.
        /// </summary>
        public void CheckBuildingsConnections()
        {
            PrepereBuildingStructureAfterPieceRemove();
            if(CalculateHowManyBuildingAfterPrepere() > 1)
            {
                RegenerateBuildingStructure();
            }
            else
            {
                HackRegenerateWaterOxygenSectionStructure();

                DestroyObjectsBeforePieceRemove();
            }
        }


        /// <summary>
        /// Seeds like PrepereRoomsStructureAfterPieceRemove, but uses room 0 of each attached piece
        /// as it is at the time of the call, so after RegenerateRoomStructure it is a new room. A
        /// room reached from two sockets seeds only the first list.
        /// </summary>
        protected void PrepereBuildingStructureAfterPieceRemove()
        {
            for (int actualBuilding = 0; actualBuilding < attachedToPieceSocketBeforeRemove.Count; actualBuilding++)
            {
                BuildingRoom seedRoom = attachedToPieceSocketBeforeRemove[actualBuilding].Piece.pieceParameters.RoomHandler.Rooms[0];
                bool alreadySeeded = roomsInBuildingAfterRemoveCache.Exists(roomList => roomList.list.Contains(seedRoom));
                roomsInBuildingAfterRemoveCache.Add(new BuildingRoomSelector.RoomList<BuildingRoom>());
                if (!alreadySeeded)
                    roomsInBuildingAfterRemoveCache[actualBuilding].list.Add(seedRoom);
            }

            for (int buildingNumber = 0; buildingNumber < roomsInBuildingAfterRemoveCache.Count; buildingNumber++)
            {
                if (roomsInBuildingAfterRemoveCache[buildingNumber].list.Count == 1)
                {
                    PrepereBuildingStructureAfterPieceRemoveDFSMethod(roomsInBuildingAfterRemoveCache[buildingNumber].list[0], buildingNumber, null);
                }
            }
        }

        /// <summary>
        /// Same membership and merge rules as the piece walk, applied to rooms. Rooms link through
        /// their airlocks: from each airlock, the walk enters every room of that airlock except the
        /// one it came from, and the membership check stops it on rooms already seen.
        /// </summary>
        protected void PrepereBuildingStructureAfterPieceRemoveDFSMethod(BuildingRoom BR, int actualBuilding, BuildingRoom fromRoom)
        {
            bool addToNewActualBuilding = true;

            for (int checkBuilding = actualBuilding; checkBuilding < roomsInBuildingAfterRemoveCache.Count; checkBuilding++)
            {
                BuildingRoomSelector.RoomList<BuildingRoom> newList = roomsInBuildingAfterRemoveCache[checkBuilding];

                if (newList.list.Contains(BR))
                {
                    if (newList != roomsInBuildingAfterRemoveCache[actualBuilding])
                    {
                        bool shouldBeDFS = false;
                        if (newList.list.Count == 1)
                        {
                            shouldBeDFS = true;
                        }
                        roomsInBuildingAfterRemoveCache[actualBuilding].Merge(newList);
                        newList.Clear();

                        if (shouldBeDFS)
                        {
                            addToNewActualBuilding = false;
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (newList.list.Count == 1)
                        {
                            addToNewActualBuilding = false;
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            if (addToNewActualBuilding)
            {
                roomsInBuildingAfterRemoveCache[actualBuilding].list.Add(BR);
            }
      
            foreach(AirlockBase airlock in BR.Airlocks)
            {
                foreach (BuildingRoom newRoom in airlock.pieceParameters.RoomHandler.Rooms)
                {
                    if (newRoom != fromRoom)
                    {
                        PrepereBuildingStructureAfterPieceRemoveDFSMethod(newRoom, actualBuilding, BR);
                    }
                }
            }
        }

        /// <summary>
        /// Stops at 2, so the result is 0, 1 or 2 and only tells whether there is more than one
        /// building.
        /// </summary>
        protected int CalculateHowManyBuildingAfterPrepere()
        {
            int counter = 0;

            for (int roomNumber = 0; roomNumber < roomsInBuildingAfterRemoveCache.Count; roomNumber++)
            {
                if (roomsInBuildingAfterRemoveCache[roomNumber].list.Count > 0)
                {
                    counter++;
                    if(counter > 1)
                    {
                        break;
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// Turns each group of rooms into a new building with fresh water and oxygen sections,
        /// shares out the old stores, and then destroys the old building.
        /// </summary>
        protected void RegenerateBuildingStructure()
        {
            float maxWaterStoreSumInNewSections = 0f;
            float maxOxygenStoreSumInNewSections = 0f;

            for (int buildingNumber = 0; buildingNumber < roomsInBuildingAfterRemoveCache.Count; buildingNumber++)
            {
                if (roomsInBuildingAfterRemoveCache[buildingNumber].list.Count > 0)
                {
                    BuildingHolder newBuilding = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateBuilding();
                    WaterSectionManager newWaterSection = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateWaterSection();
                    WaterSectionManager newOxygenSection = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateOxygenSection();

                    // Cached for RecalculateSubtanceStoreValue; this method does not empty the
                    // caches first, so it relies on Clear having run.
                    newOxygenSectionsCache.Add(newOxygenSection);
                    newWaterSectionsCache.Add(newWaterSection);
                    foreach (BuildingRoom newRoom in roomsInBuildingAfterRemoveCache[buildingNumber].list)
                    {
                        foreach (PieceParameters piece in newRoom.Pieces)
                        {
                            // A piece that appears in two rooms of the group, such as an airlock,
                            // moves only once, since after the first move its water section is the
                            // new one.
                            if (piece.WaterSection != newWaterSection)
                            {
                                piece.WaterSection.RemovePieceFromSection(piece);
                                piece.OxygenSection.RemovePieceFromSection(piece);
                                newWaterSection.AddPieceToSection(piece);
                                newOxygenSection.AddPieceToSection(piece);
                            }
                        }
                    }

                    newBuilding.AddWaterSection(newWaterSection);
                    newBuilding.AddOxygenSection(newOxygenSection);


                    foreach (BuildingRoom newRoom in roomsInBuildingAfterRemoveCache[buildingNumber].list)
                    {
                        // Each room leaves whatever building holds it before joining the new one.
                        newRoom.Building.RemoveRoom(newRoom);
                        newBuilding.AddRoom(newRoom);
                    }

                    foreach (BuildingRoom newRoom in roomsInBuildingAfterRemoveCache[buildingNumber].list)
                    {
                        foreach (PieceParameters piece in newRoom.Pieces)
                        {
                            // Many pieces share one power section; the building test moves each
                            // section only once.
                            if (piece.PowerSection.Building != newBuilding)
                            {
                                piece.PowerSection.Building.RemovePowerSection(piece.PowerSection);
                                newBuilding.AddPowerSection(piece.PowerSection);
                            }
                        }
                    }

                    // External links are copied from the old building's first water and oxygen
                    // sections. Only links whose through object is a device of a piece now in this
                    // building are kept.
                    HackRegenerateBuildingElecSubsStructure<WaterSectionManager, SingleWaterDevice, WaterDragCable, WaterHubManager, WaterContainer>(newBuilding,
                                                                                                                                                    removedPieceBuildingBeforeRemove.WaterSections[0].getConnectedWith(),
                                                                                                                                                    removedPieceBuildingBeforeRemove.WaterSections[0].getConnectedWithSections(),
                                                                                                                                                    newWaterSection,
                                                                                                                                                    SubstanceType.Water);

                    HackRegenerateBuildingElecSubsStructure<WaterSectionManager, SingleWaterDevice, WaterDragCable, WaterHubManager, WaterContainer>(newBuilding,
                                                                                                                                                    removedPieceBuildingBeforeRemove.OxygenSections[0].getConnectedWith(),
                                                                                                                                                    removedPieceBuildingBeforeRemove.OxygenSections[0].getConnectedWithSections(),
                                                                                                                                                    newOxygenSection,
                                                                                                                                                    SubstanceType.Oxygen);

                    maxWaterStoreSumInNewSections += newWaterSection.maxStoreValue;
                    maxOxygenStoreSumInNewSections += newOxygenSection.maxStoreValue;
                }
            }

            // Shares are computed only after all new sections exist, because each share needs the
            // total capacity.
            RecalculateSubtanceStoreValue(maxWaterStoreSumInNewSections, maxOxygenStoreSumInNewSections);

            // The membership test keeps a building that is not in the global list from being
            // removed and destroyed here.
            if (MonoSingleton<GameControllerSecond>.Instance.allBuildings.Contains(removedPieceBuildingBeforeRemove))
            {
                MonoSingleton<GameControllerSecond>.Instance.allBuildings.Remove(removedPieceBuildingBeforeRemove);
                UnityEngine.Object.Destroy(removedPieceBuildingBeforeRemove.gameObject);
            }
        }

        /// <summary>
        /// Copies into BHSection each connection record whose through object is the device, for
        /// subsType, of any piece in any room of BH. Both lists are matched the same way, and a
        /// record matched by several pieces is added once per match.
        /// </summary>
        protected void HackRegenerateBuildingElecSubsStructure<SectionType, DeviceType, DragCableType, HubType, ContainerType>(BuildingHolder BH,
                                                                                                                                    List<BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>.SectionConnectingWith> removedBuildingConnectedUnits,
                                                                                                                                    List<BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>.SectionConnectingWith> removedBuildingConnectedSections,
                                                                                                                                    BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> BHSection,
                                                                                                                                    SubstanceType subsType)
            where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
            where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
            where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
            where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
            where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        {
            for (int unit = 0; unit < removedBuildingConnectedUnits.Count; unit++)
            {
                for (int room = 0; room < BH.Rooms.Count; room++)
                {
                    for (int piece = 0; piece < BH.Rooms[room].Pieces.Count; piece++)
                    {
                        if (removedBuildingConnectedUnits[unit].through.gameObject == BH.Rooms[room].Pieces[piece].GetDeviceGameobject<SectionType, DeviceType, DragCableType, HubType, ContainerType>(subsType))
                        {
                            BHSection.addConnectingWith(removedBuildingConnectedUnits[unit]);
                        }
                    }
                }
            }

            for (int section = 0; section < removedBuildingConnectedSections.Count; section++)
            {
                for (int room = 0; room < BH.Rooms.Count; room++)
                {
                    for (int piece = 0; piece < BH.Rooms[room].Pieces.Count; piece++)
                    {
                        if (removedBuildingConnectedSections[section].through.gameObject == BH.Rooms[room].Pieces[piece].GetDeviceGameobject<SectionType, DeviceType, DragCableType, HubType, ContainerType>(subsType))
                        {
                            BHSection.addConnectingWithSection(removedBuildingConnectedSections[section]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same seeding as the room groups: one list per attached socket, with empty lists for
        /// pieces already seeded.
        /// </summary>
        protected void PreperePowerSectionsStructureAfterPieceRemove()
        {
            for (int actualSection = 0; actualSection < attachedToPieceSocketBeforeRemove.Count; actualSection++)
            {
                bool alreadySeeded = powerSectionsStructureAfterRemoveCache.Exists(sectionList => sectionList.list.Contains(attachedToPieceSocketBeforeRemove[actualSection].Piece));
                powerSectionsStructureAfterRemoveCache.Add(new BuildingRoomSelector.RoomList<BuildingPiece>());
                if (!alreadySeeded)
                    powerSectionsStructureAfterRemoveCache[actualSection].list.Add(attachedToPieceSocketBeforeRemove[actualSection].Piece);
            }

            for (int sectionNumber = 0; sectionNumber < powerSectionsStructureAfterRemoveCache.Count; sectionNumber++)
            {
                if (powerSectionsStructureAfterRemoveCache[sectionNumber].list.Count == 1)
                {
                    PreperePowerSectionsStructureAfterPieceRemoveDFSMethod(powerSectionsStructureAfterRemoveCache[sectionNumber].list[0], sectionNumber, null);
                }
            }
        }

        /// <summary>
        /// Same membership and merge rules as the room walk, but airlocks do not stop it. A step is
        /// taken only when PieceParametersFuseBox.CheckIsConnectionBetweenPieces accepts the socket
        /// pair.
        /// </summary>
        protected void PreperePowerSectionsStructureAfterPieceRemoveDFSMethod(BuildingPiece BP, int actualSection, BuildingPiece fromPiece)
        {
            bool addToNewActualSection = true;


            for (int checkRoom = actualSection; checkRoom < powerSectionsStructureAfterRemoveCache.Count; checkRoom++)
            {
                BuildingRoomSelector.RoomList<BuildingPiece> newList = powerSectionsStructureAfterRemoveCache[checkRoom];

                if (newList.list.Contains(BP))
                {
                    if (newList != powerSectionsStructureAfterRemoveCache[actualSection])
                    {
                        bool shouldBeDFS = false;
                        if (newList.list.Count == 1)
                        {
                            shouldBeDFS = true;
                        }
                        powerSectionsStructureAfterRemoveCache[actualSection].Merge(newList);
                        newList.Clear();
                        if (shouldBeDFS)
                        {
                            addToNewActualSection = false;
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (newList.list.Count == 1)
                        {
                            addToNewActualSection = false;
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            if (addToNewActualSection)
            {
                powerSectionsStructureAfterRemoveCache[actualSection].list.Add(BP);
            }

            foreach (Socket socket in BP.pieceParameters.RoomHandler.Sockets)
            {
                foreach (Socket connectedSocket in socket.attachedSocked)
                {
                    if (connectedSocket.Piece != fromPiece
                        && connectedSocket.Piece.State == PieceState.Builded
                        && PieceParametersFuseBox.CheckIsConnectionBetweenPieces(BP.pieceParameters, socket, connectedSocket.Piece.pieceParameters, connectedSocket))
                    {
                        PreperePowerSectionsStructureAfterPieceRemoveDFSMethod(connectedSocket.Piece, actualSection, BP);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one power section per non-empty group in the removed piece's building and moves
        /// the group's pieces into it. It copies links from each old power section whose through
        /// object is a power device of one of those pieces, recalculates the section, and returns
        /// the number of sections made.
        /// </summary>
        protected int RegeneratePowerSectionStructure()
        {
            int powerSectionCounter = 0;
            for (int powerSectionStructure = 0; powerSectionStructure < powerSectionsStructureAfterRemoveCache.Count; powerSectionStructure++)
            {
                if (powerSectionsStructureAfterRemoveCache[powerSectionStructure].list.Count > 0)
                {
                    // Counted for CheckRoomsConnections, which treats more than 1 as a split.
                    powerSectionCounter++;
                    SingleSectionManager newPowerSection = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreatePowerSection();
                    removedPieceBuildingBeforeRemove.AddPowerSection(newPowerSection);

                    foreach (BuildingPiece piece in powerSectionsStructureAfterRemoveCache[powerSectionStructure].list)
                    {
                        piece.pieceParameters.PowerSection.RemovePieceFromSection(piece.pieceParameters);
                        newPowerSection.AddPieceToSection(piece.pieceParameters);
                    }

                    // Water and oxygen entries in sectionsBeforeRemove are skipped by the
                    // component test.
                    foreach (GameObject section in sectionsBeforeRemove)
                    {
                        if (section.TryGetComponent(out SingleSectionManager powerSection))
                        {
                            var connectedWithElecSubs = powerSection.getConnectedWith();

                            var connectedWithSections = powerSection.getConnectedWithSections();

                            for (int elecSubsConnect = 0; elecSubsConnect < connectedWithElecSubs.Count; elecSubsConnect++)
                            {
                                for (int piece = 0; piece < newPowerSection.Pieces.Count; piece++)
                                {
                                    if (connectedWithElecSubs[elecSubsConnect].through.gameObject == newPowerSection.Pieces[piece].GetDeviceGameobject<SingleSectionManager, SinglePowerDevice, PowerDragCable, PowerHubManager, PowerContainer>(SubstanceType.Power))
                                    {
                                        newPowerSection.addConnectingWith(connectedWithElecSubs[elecSubsConnect]);
                                    }
                                }
                            }

                            for (int sectionConnect = 0; sectionConnect < connectedWithSections.Count; sectionConnect++)
                            {
                                for (int piece = 0; piece < newPowerSection.Pieces.Count; piece++)
                                {
                                    if (connectedWithSections[sectionConnect].through.gameObject == newPowerSection.Pieces[piece].GetDeviceGameobject<SingleSectionManager, SinglePowerDevice, PowerDragCable, PowerHubManager, PowerContainer>(SubstanceType.Power))
                                    {
                                        newPowerSection.addConnectingWithSection(connectedWithSections[sectionConnect]);
                                    }
                                }
                            }
                        }
                    }
                    newPowerSection.Recalculate();
                }
            }
            return powerSectionCounter;
        }

        /// <summary>
        /// In-place variant for a building that stays whole: the new sections go to the removed
        /// piece's building. The caches are cleared so that only this call's sections receive store
        /// shares.
        /// </summary>
        protected void HackRegenerateWaterOxygenSectionStructure()
        {
            float maxWaterStoreSumInNewSections = 0f;
            float maxOxygenStoreSumInNewSections = 0f;

            newOxygenSectionsCache.Clear();
            newWaterSectionsCache.Clear();

            for (int buildingNumber = 0; buildingNumber < roomsInBuildingAfterRemoveCache.Count; buildingNumber++)
            {
                if (roomsInBuildingAfterRemoveCache[buildingNumber].list.Count > 0)
                {
                    WaterSectionManager newWaterSection = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateWaterSection();
                    WaterSectionManager newOxygenSection = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateOxygenSection();

                    newOxygenSectionsCache.Add(newOxygenSection);
                    newWaterSectionsCache.Add(newWaterSection);

                    // Links are copied from the first piece of the group's first room before the
                    // move loop below, while that piece still points at its old sections. Every
                    // link is copied, with no device filter.
                    foreach (var con in roomsInBuildingAfterRemoveCache[buildingNumber].list[0].Pieces[0].WaterSection.getConnectedWith())
                    {
                        newWaterSection.addConnectingWith(con);
                    }

                    foreach (var con in roomsInBuildingAfterRemoveCache[buildingNumber].list[0].Pieces[0].WaterSection.getConnectedWithSections())
                    {
                        newWaterSection.addConnectingWithSection(con);
                    }

                    foreach (var con in roomsInBuildingAfterRemoveCache[buildingNumber].list[0].Pieces[0].OxygenSection.getConnectedWith())
                    {
                        newOxygenSection.addConnectingWith(con);
                    }

                    foreach (var con in roomsInBuildingAfterRemoveCache[buildingNumber].list[0].Pieces[0].OxygenSection.getConnectedWithSections())
                    {
                        newOxygenSection.addConnectingWithSection(con);
                    }

                    foreach (BuildingRoom newRoom in roomsInBuildingAfterRemoveCache[buildingNumber].list)
                    {
                        foreach (PieceParameters piece in newRoom.Pieces)
                        {
                            if (piece.WaterSection != newWaterSection)
                            {
                                piece.WaterSection.RemovePieceFromSection(piece);
                                piece.OxygenSection.RemovePieceFromSection(piece);
                                newWaterSection.AddPieceToSection(piece);
                                newOxygenSection.AddPieceToSection(piece);
                            }
                        }
                    }

                    removedPieceBuildingBeforeRemove.AddWaterSection(newWaterSection);
                    removedPieceBuildingBeforeRemove.AddOxygenSection(newOxygenSection);

                    maxWaterStoreSumInNewSections += newWaterSection.maxStoreValue;
                    maxOxygenStoreSumInNewSections += newOxygenSection.maxStoreValue;
                }
            }

            RecalculateSubtanceStoreValue(maxWaterStoreSumInNewSections, maxOxygenStoreSumInNewSections);
        }

        /// <summary>
        /// Each new section gets its current store plus a share of the old total in proportion to
        /// its capacity, clamped to that capacity. Example: 90 oxygen stored and new sections of
        /// capacity 100 and 50 (sum 150) give shares of 60 and 30. The totals come from the latest
        /// CheckRoomsConnections.
        /// </summary>
        protected void RecalculateSubtanceStoreValue(float maxWaterStoreSumInNewSections, float maxOxygenStoreSumInNewSections)
        {
            foreach (WaterSectionManager newSection in newOxygenSectionsCache)
            {
                newSection.InitializeStore(Mathf.Clamp(newSection.getActualStore() + oxygenStoreInDestroyedBuilding * (newSection.maxStoreValue / maxOxygenStoreSumInNewSections), 0f, newSection.maxStoreValue));
            }

            foreach (WaterSectionManager newSection in newWaterSectionsCache)
            {
                newSection.InitializeStore(Mathf.Clamp(newSection.getActualStore() + waterStoreInDestroyedBuilding * (newSection.maxStoreValue / maxWaterStoreSumInNewSections), 0f, newSection.maxStoreValue));
            }

            // Recalculated only after every new section has received its store.
            foreach (WaterSectionManager newSection in newOxygenSectionsCache)
            {
                newSection.Recalculate();
            }

            foreach (WaterSectionManager newSection in newWaterSectionsCache)
            {
                newSection.Recalculate();
            }
        }
    }
}
