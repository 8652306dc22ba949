/*
 * Supply-drop version of the terrain object controller that copes with older save layouts. The
 * constructor picks the key to read from, while saving always writes to the newer key. Load
 * converts records from saves before version 42 to the V42 format in place, then runs the shared
 * loading.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop
{
    public class SupplyDropObjectController : TerrainSpawnedObjectController<SupplyDropObject, SupplyDropObjectNotMono, SupplyDropObjectNotMonoES2_V42>, ISpawnedEventController
    {

        public SupplyDropObjectController()
        {
            // Saves before version 41 stored these records under the older key; a missing save
            // version is treated like a current one.
            if (DataManager.Instance.SaveFileManager.SaveVersion.HasValue && DataManager.Instance.SaveFileManager.SaveVersion.Value < 41)
            {
                saveIDForLoad = "EnviroData?tag=SupplyDropObject";
            }
            else
            {
                saveIDForLoad = "TerrainObjectData?tag=SupplyDropObject";
            }
            saveID = "TerrainObjectData?tag=SupplyDropObject";
        }

        /// <summary>
        /// Creates a record with no scene object at the tile's position and returns its ID. The
        /// reset flag means the record is saved but comes back on the next load without its saved
        /// state.
        /// </summary>
        public int AddCustomNotMono(Vector2 tile)
        {
            StandardCords.Cords cords = StandardCords.GetCordsPosition(MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.GetTilePosition(tile), false);
            SupplyDropObjectNotMono notMono = CreateTerrainSpawnedObjectNotMono(null, cords);
            notMono.NeedUpdate = true;
            notMono.ResetDataAfterLoad = true;
            return notMono.ID;
        }

        public void MoveTerrainSpawnedObjectISpawned(ISpawnedEventNotMono notMono, StandardCords.Cords newCords)
        {
            MoveTerrainSpawnedObject(notMono as SupplyDropObjectNotMono, newCords);
        }
        public override void Load()
        {
            if (DataManager.Instance.SaveFileManager.SaveVersion.HasValue && DataManager.Instance.SaveFileManager.SaveVersion.Value < 42
                && ES2.Exists(saveIDForLoad))
            {
                // Reads the older records, converts each one, and overwrites the same key so
                // base.Load can read it in the V42 format.
                var loadLegacy = ES2.LoadList<SupplyDropObjectNotMonoES2>(saveIDForLoad);
                List<SupplyDropObjectNotMonoES2_V42> temp42 = new List<SupplyDropObjectNotMonoES2_V42>();
                for (int i = 0; i < loadLegacy.Count; i++)
                {
                    temp42.Add(new SupplyDropObjectNotMonoES2_V42(loadLegacy[i]));
                }
                ES2.Save(temp42, saveIDForLoad);
            }
            base.Load();
        }
    }
}
