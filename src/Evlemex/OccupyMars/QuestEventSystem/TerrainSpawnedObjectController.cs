/*
 * Generic registry that keeps the records of terrain-spawned scene objects, filed by grid cell,
 * and mirrors them into a list of save entries. Scene objects register through
 * AddTerrainSpawnedObject; Load rebuilds records from saved entries; Save turns every matching
 * record known to SaveIDManager into an entry. Each record's IdInDataToSave is its index in
 * dataToSave, or -1 when it has none, and each removal from dataToSave shifts later indices down.
 * Objects that initialize too early wait in two queues, which Load and SetIDFOrNotAssigned drain.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class TerrainSpawnedObjectController<ObjectType, ObjectTypeNotMono, ObjectTypeES2> where ObjectType : TerrainSpawnedObject where ObjectTypeNotMono : TerrainSpawnedObjectNotMono, new() where ObjectTypeES2 : TerrainSpawnedObjectNotMonoES2, new()
    {
        public List<ObjectTypeES2> DataToSave => dataToSave;

        public bool LoadDone => loadDone;

        public bool StartGameClicked => startGameClicked;

        public List<ObjectType> ObjectsWaitingForLoad => objectsWaitingForLoad;

        public List<ObjectType> ObjectsWaitingForStartGame => objectsWaitingForStartGame;

        public Dictionary<int, Dictionary<int, List<ObjectTypeNotMono>>> TerrainSpawnedObjectList => terrainSpawnedObjectList;

        /// <summary>
        /// Returns true only while loading a save of exactly version 42 when SaveIDManager already
        /// holds a record with this ID. Callers then drop the saved entry as a duplicate instead of
        /// creating a second record.
        /// </summary>
        protected bool CheckIsIDExistForBokenSaveVersion42(int id)
        {
            int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
            if (DataManager.isLoadData && saveVersion.HasValue)
            {
                if (saveVersion == 42)
                {
                    if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(id) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns the object's world position into cords and adopts the first unlinked record in
        /// that cell within 1 unit on every axis. If there is none, a new record is created with
        /// the object already linked. Both paths call OnConnectWithTerrainSpawnedObjec on the
        /// record.
        /// </summary>
        public ObjectTypeNotMono AddTerrainSpawnedObject(ObjectType terrainSpawnedObject)
        {
            StandardCords.Cords cords = StandardCords.GetCordsPosition(terrainSpawnedObject.transform.position, false);
            ObjectTypeNotMono foundTerrainSpawnedObjectNotMono = SearchTerrainSpawnedObject(cords);
            if (foundTerrainSpawnedObjectNotMono == null)
            {
                foundTerrainSpawnedObjectNotMono = CreateTerrainSpawnedObjectNotMono(terrainSpawnedObject, cords);
            }
            else
            {
                terrainSpawnedObject.TerrainSpawnedObjectNotMono = foundTerrainSpawnedObjectNotMono;
                foundTerrainSpawnedObjectNotMono.OnConnectWithTerrainSpawnedObjec(terrainSpawnedObject);
            }
            return foundTerrainSpawnedObjectNotMono;
        }

        /// <summary>
        /// Load path for normal entries. Duplicates flagged by the version-42 check are discarded.
        /// Otherwise an unlinked record at the saved cords is adopted, or one is created with the
        /// saved ID, and the saved parameters are copied into it. An adopted record keeps its own
        /// ID.
        /// </summary>
        protected ObjectTypeNotMono AddTerrainSpawnedObjectFromLoad(ObjectTypeES2 terrainSpawnedObjectES2, out bool needDelete)
        {
            needDelete = CheckIsIDExistForBokenSaveVersion42(terrainSpawnedObjectES2.ID);
            if (needDelete)
            {
                return default(ObjectTypeNotMono);
            }
            StandardCords.Cords cords = new(terrainSpawnedObjectES2.cords);
            ObjectTypeNotMono foundTerrainSpawnedObjectNotMono = SearchTerrainSpawnedObject(cords);
            if (foundTerrainSpawnedObjectNotMono == null)
            {
                foundTerrainSpawnedObjectNotMono = CreateTerrainSpawnedObjectNotMono(default(ObjectType), cords, terrainSpawnedObjectES2.ID);
            }
            foundTerrainSpawnedObjectNotMono.SetParametersFromLoad(terrainSpawnedObjectES2);
            return foundTerrainSpawnedObjectNotMono;
        }

        /// <summary>
        /// Works like the plain load path but does not apply saved parameters; it only copies the
        /// reset flag. The record keeps its position and ID but starts from its default state.
        /// </summary>
        protected ObjectTypeNotMono AddTerrainSpawnedObjectFromLoadWithReset(ObjectTypeES2 terrainSpawnedObjectES2, out bool needDelete)
        {
            needDelete = CheckIsIDExistForBokenSaveVersion42(terrainSpawnedObjectES2.ID);
            if (needDelete)
            {
                return default(ObjectTypeNotMono);
            }
            StandardCords.Cords cords = new(terrainSpawnedObjectES2.cords);
            ObjectTypeNotMono foundTerrainSpawnedObjectNotMono = SearchTerrainSpawnedObject(cords);
            if (foundTerrainSpawnedObjectNotMono == null)
            {
                foundTerrainSpawnedObjectNotMono = CreateTerrainSpawnedObjectNotMono(default(ObjectType), cords, terrainSpawnedObjectES2.ID);
            }
            foundTerrainSpawnedObjectNotMono.ResetDataAfterLoad = terrainSpawnedObjectES2.resetDataAfterLoad;
            return foundTerrainSpawnedObjectNotMono;
        }

        /// <summary>
        /// The x and y buckets are created on demand, so any cords are accepted. A null object
        /// gives an unlinked record. A customID of -1 leaves the ID untouched before
        /// SaveIDManager.GetID runs. The record is not added to dataToSave here.
        /// </summary>
        protected ObjectTypeNotMono CreateTerrainSpawnedObjectNotMono(ObjectType terrainSpawnedObject, StandardCords.Cords cords, int customID = -1)
        {
            if (!terrainSpawnedObjectList.ContainsKey(cords.x))
            {
                terrainSpawnedObjectList.Add(cords.x, new Dictionary<int, List<ObjectTypeNotMono>>());
            }
            Dictionary<int, List<ObjectTypeNotMono>> dictionary = terrainSpawnedObjectList[cords.x];
            if (!dictionary.ContainsKey(cords.y))
            {
                dictionary.Add(cords.y, new List<ObjectTypeNotMono>());
            }
            List<ObjectTypeNotMono> list = dictionary[cords.y];
            ObjectTypeNotMono foundTerrainSpawnedObjectNotMono;
            if (terrainSpawnedObject != null)
            {
                foundTerrainSpawnedObjectNotMono = new ObjectTypeNotMono().Init(terrainSpawnedObject, cords, customID) as ObjectTypeNotMono;
            }
            else
            {
                foundTerrainSpawnedObjectNotMono = new ObjectTypeNotMono().Init(cords, customID) as ObjectTypeNotMono;
            }
            list.Add(foundTerrainSpawnedObjectNotMono);
            return foundTerrainSpawnedObjectNotMono;
        }

        /// <summary>
        /// Returns null when the cell is empty or every matching record is already linked. Example:
        /// a record at (10.2, 5.0, 3.9) matches a query at (10.9, 5.4, 3.1), because each
        /// difference (0.7, 0.4, 0.8) is under 1.
        /// </summary>
        protected ObjectTypeNotMono SearchTerrainSpawnedObject(StandardCords.Cords cords)
        {
            if (terrainSpawnedObjectList.ContainsKey(cords.x))
            {
                Dictionary<int, List<ObjectTypeNotMono>> dictionary = terrainSpawnedObjectList[cords.x];
                if (dictionary.ContainsKey(cords.y))
                {
                    foreach (var item in dictionary[cords.y])
                    {
                        if (Mathf.Abs(item.Cords.position.x - cords.position.x) < 1f
                            && Mathf.Abs(item.Cords.position.y - cords.position.y) < 1f
                            && Mathf.Abs(item.Cords.position.z - cords.position.z) < 1f
                            && !item.HasTerrainSpawnedObjectRefference())
                        {
                            return item;
                        }
                    }
                }
            }
            return default;
        }

        /// <summary>
        /// Looks only in the bucket for the given cords, so these must be the record's current
        /// cords or nothing is removed. Dropping the save entry shifts later indices: deleting
        /// index 2 of five entries renumbers the records at 3 and 4 to 2 and 3.
        /// </summary>
        public void DeleteTerrainSpawnedObject(StandardCords.Cords cords, ObjectTypeNotMono toDelete)
        {
            if (terrainSpawnedObjectList.ContainsKey(cords.x))
            {
                var yIndexValue = terrainSpawnedObjectList[cords.x];
                if (yIndexValue.ContainsKey(cords.y))
                {
                    var list = yIndexValue[cords.y];
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == toDelete)
                        {
                            list.RemoveAt(i);
                            if (toDelete.IdInDataToSave != -1)
                            {
                                dataToSave.RemoveAt(toDelete.IdInDataToSave);
                                ShiftSavedIndicesAfter(toDelete.IdInDataToSave);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks every record in every cell. The deleted record is already out of the lists, so it
        /// is not renumbered.
        /// </summary>
        private void ShiftSavedIndicesAfter(int removedIndex)
        {
            foreach (var yIndexValue in terrainSpawnedObjectList.Values)
            {
                foreach (var indexedList in yIndexValue.Values)
                {
                    foreach (var item in indexedList)
                    {
                        if (item.IdInDataToSave > removedIndex)
                        {
                            item.IdInDataToSave--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same removal as the overload above, but it scans every cell for callers that don't know
        /// where the record is filed. Only the first match is removed.
        /// </summary>
        public void DeleteTerrainSpawnedObject(ObjectTypeNotMono toDelete)
        {
            foreach (var xIndex in terrainSpawnedObjectList.Keys)
            {
                var yIndexValue = terrainSpawnedObjectList[xIndex];
                foreach (var yIndex in yIndexValue.Keys)
                {
                    var indexedList = yIndexValue[yIndex];
                    for (int i = 0; i < indexedList.Count; i++)
                    {
                        if (indexedList[i] == toDelete)
                        {
                            indexedList.RemoveAt(i);
                            if (toDelete.IdInDataToSave != -1)
                            {
                                dataToSave.RemoveAt(toDelete.IdInDataToSave);
                                ShiftSavedIndicesAfter(toDelete.IdInDataToSave);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the record out of the cell that holds it and files it under the bucket of the new
        /// cords. Its save entry, IdInDataToSave and NeedUpdate are not changed here.
        /// </summary>
        public void MoveTerrainSpawnedObject(ObjectTypeNotMono toMove, StandardCords.Cords newCords)
        {
            foreach (var xIndex in terrainSpawnedObjectList.Keys)
            {
                var yIndexValue = terrainSpawnedObjectList[xIndex];
                foreach (var yIndex in yIndexValue.Keys)
                {
                    var indexedList = yIndexValue[yIndex];
                    for (int i = 0; i < indexedList.Count; i++)
                    {
                        if (indexedList[i] == toMove)
                        {
                            indexedList.RemoveAt(i);
                        }
                    }
                }
            }

            toMove.Cords = newCords;

            if (!terrainSpawnedObjectList.ContainsKey(toMove.Cords.x))
            {
                terrainSpawnedObjectList.Add(toMove.Cords.x, new Dictionary<int, List<ObjectTypeNotMono>>());
            }

            Dictionary<int, List<ObjectTypeNotMono>> dictionary = terrainSpawnedObjectList[toMove.Cords.x];
            if (!dictionary.ContainsKey(toMove.Cords.y))
            {
                dictionary.Add(toMove.Cords.y, new List<ObjectTypeNotMono>());
            }
            List<ObjectTypeNotMono> list = dictionary[toMove.Cords.y];
            list.Add(toMove);
        }

        /// <summary>
        /// A record with no entry and the reset flag goes only into the reset cache, at most once.
        /// A record with no entry is appended and stores its new index. A record that already has
        /// an entry is rebuilt in place only when NeedUpdate is set.
        /// </summary>
        public virtual void AddToSave(ObjectTypeNotMono objectTypeNotMono)
        {
            if (objectTypeNotMono.IdInDataToSave == -1)
            {
                if (objectTypeNotMono.ResetDataAfterLoad)
                {
                    if (!notMonosWithResetAfterLoadCache.Contains(objectTypeNotMono))
                    {
                        notMonosWithResetAfterLoadCache.Add(objectTypeNotMono);
                    }
                    return;
                }
                dataToSave.Add(new ObjectTypeES2().Init(objectTypeNotMono) as ObjectTypeES2);
                objectTypeNotMono.IdInDataToSave = dataToSave.Count - 1;
                objectTypeNotMono.NeedUpdate = false;
            }
            else if (objectTypeNotMono.NeedUpdate)
            {
                dataToSave[objectTypeNotMono.IdInDataToSave] = new ObjectTypeES2().Init(objectTypeNotMono) as ObjectTypeES2;
                objectTypeNotMono.NeedUpdate = false;
            }
        }

        public virtual void Save()
        {
            // Records come from SaveIDManager, not from the cell index, so only records of this
            // type registered there are passed to AddToSave.
            foreach (KeyValuePair<int, TerrainSpawnedObjectNotMono> entry in MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.SaveIDManager.TerrainSpawnedObjectNotMono_ID)
            {
                if (entry.Value is ObjectTypeNotMono)
                {
                    AddToSave(entry.Value as ObjectTypeNotMono);
                }
            }

            // Index of the last persistent entry, used to cut off the temporary reset entries
            // after writing. Example: 3 persistent and 2 cached entries give 2; five entries are
            // written, then RemoveRange(3, 2) leaves three. For an empty list it is -1 and the
            // range starts at 0.
            int countWithoutCacheObjects = dataToSave.Count - 1;


            foreach (var notMonoWithResetAfterLoad in notMonosWithResetAfterLoadCache)
            {
                dataToSave.Add(new ObjectTypeES2().Init(notMonoWithResetAfterLoad) as ObjectTypeES2);
            }

            // A failed write is only logged. The trimming below still runs, so the indices into
            // dataToSave stay valid either way.
            try
            {
                ES2.Save(dataToSave, saveID);
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }

            dataToSave.RemoveRange(countWithoutCacheObjects + 1, dataToSave.Count - (countWithoutCacheObjects + 1));
            notMonosWithResetAfterLoadCache.Clear();
        }

        /// <summary>
        /// Replaces dataToSave with the stored entries and rebuilds records from them; with no
        /// stored data, dataToSave is kept as it is. Afterwards loadDone is set and each queued
        /// object runs Init again, now seeing LoadDone as true.
        /// </summary>
        public virtual void Load()
        {
            if (ES2.Exists(saveIDForLoad))
            {
                dataToSave = ES2.LoadList<ObjectTypeES2>(saveIDForLoad);
                for (int i = 0; i < dataToSave.Count; i++)
                {
                    try
                    {
                        // Normal entries stay in dataToSave, and their record's IdInDataToSave is
                        // set to the entry's position. Removing at i and stepping back keeps i on
                        // the next entry, so the positions of kept entries stay exact.
                        if (!dataToSave[i].resetDataAfterLoad)
                        {
                            ObjectTypeNotMono foundTerrainSpawnedObjectNotMono = AddTerrainSpawnedObjectFromLoad(dataToSave[i], out var deleted);
                            if (deleted)
                            {
                                dataToSave.RemoveAt(i);
                                i--;
                                continue;
                            }
                            foundTerrainSpawnedObjectNotMono.NeedUpdate = false;
                            foundTerrainSpawnedObjectNotMono.IdInDataToSave = i;
                        }
                        else
                        {
                            ObjectTypeNotMono foundTerrainSpawnedObjectNotMono = AddTerrainSpawnedObjectFromLoadWithReset(dataToSave[i], out var deleted);
                            if (deleted)
                            {
                                dataToSave.RemoveAt(i);
                                i--;
                                continue;
                            }
                            // Reset entries recreate the record but are removed from dataToSave.
                            // With no index and the reset flag set, the next AddToSave puts the
                            // record into the reset cache, so it is saved again but never holds a
                            // slot in dataToSave.
                            foundTerrainSpawnedObjectNotMono.NeedUpdate = true;
                            dataToSave.RemoveAt(i);
                            i--;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An entry that throws is dropped and logged, and the loop continues with
                        // the next one.
                        dataToSave.RemoveAt(i);
                        i--;
                        Debug.LogError("Exception caught: " + ex.Message);
                        Debug.LogError("Stack Trace: " + ex.StackTrace);
                    }
                }
            }
            loadDone = true;
            for (int i = 0; i < objectsWaitingForLoad.Count; i++)
            {
                objectsWaitingForLoad[i].Init();
            }
            objectsWaitingForLoad.Clear();
        }

        /// <summary>
        /// Sets the flag that objects check in Init, then runs LateInit on every object queued
        /// before it was set.
        /// </summary>
        public void SetIDFOrNotAssigned()
        {
            startGameClicked = true;
            for (int i = 0; i < objectsWaitingForStartGame.Count; i++)
            {
                objectsWaitingForStartGame[i].LateInit();
            }
            objectsWaitingForStartGame.Clear();
        }

        /// <summary>
        /// Records grouped by cords.x, then by cords.y; each inner list holds every record filed in
        /// that cell.
        /// </summary>
        protected Dictionary<int, Dictionary<int, List<ObjectTypeNotMono>>> terrainSpawnedObjectList = new Dictionary<int, Dictionary<int, List<ObjectTypeNotMono>>>();
        protected List<ObjectTypeES2> dataToSave = new List<ObjectTypeES2>();
        protected List<ObjectType> objectsWaitingForLoad = new List<ObjectType>();
        protected List<ObjectType> objectsWaitingForStartGame = new List<ObjectType>();

        /// <summary>
        /// Key that Save writes to. saveIDForLoad is the key Load reads from, which a subclass may
        /// point at an older location.
        /// </summary>
        protected string saveID;
        protected string saveIDForLoad;
        protected bool loadDone;
        protected bool startGameClicked;

        /// <summary>
        /// Records with the reset flag and no slot in dataToSave; they are appended only for the
        /// length of one Save.
        /// </summary>
        protected List<ObjectTypeNotMono> notMonosWithResetAfterLoadCache = new List<ObjectTypeNotMono>();
    }
}
