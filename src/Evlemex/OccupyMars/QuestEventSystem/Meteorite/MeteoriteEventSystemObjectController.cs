/*
 * Registers meteorite event objects with the shared terrain-spawned object system and chooses
 * which keys their save data is read from and written to. Event spawners call AddCustomNotMono to
 * create a data-only record at a tile, and MoveTerrainSpawnedObjectISpawned to move one through
 * the spawned-event interface.
 */
using UltimateSurvivalMod;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.QuestEventSystem.Meteorite;

namespace Evlemex.OccupyMars.QuestEventSystem.Meteorite
{
	public class MeteoriteEventSystemObjectController : TerrainSpawnedObjectController<MeteoriteObject, MeteoriteObjectNotMono, MeteoriteObjectNotMonoES2>, ISpawnedEventController
	{

		public MeteoriteEventSystemObjectController() : base()
        {
            // Saves older than version 41 kept this data under the EnviroData key, so loading
            // reads from there, while writes always go to the TerrainObjectData key. For example,
            // a version 40 save loads from the old key and is written back under the new one.
            if (DataManager.Instance.SaveFileManager.SaveVersion < 41)
            {
                saveIDForLoad = "EnviroData?tag=MeteoriteObject";
            }
            else
            {
                saveIDForLoad = "TerrainObjectData?tag=MeteoriteObject";
            }
            saveID = "TerrainObjectData?tag=MeteoriteObject";
        }


        /// <summary>
        /// Builds the record with no scene object attached, flags it for update and for a reset
        /// after load, and returns its ID so the caller can track it.
        /// </summary>
        public int AddCustomNotMono(Vector2 tile)
        {
            StandardCords.Cords position = StandardCords.GetCordsPosition(MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.GetTilePosition(tile));

            MeteoriteObjectNotMono notMono = CreateTerrainSpawnedObjectNotMono(null, position);
            notMono.NeedUpdate = true;
            notMono.ResetDataAfterLoad = true;

            return notMono.ID;
        }

        public void MoveTerrainSpawnedObjectISpawned(ISpawnedEventNotMono notMono, StandardCords.Cords newCords)
        {
            MoveTerrainSpawnedObject(notMono as MeteoriteObjectNotMono, newCords);
        }
    }
}
