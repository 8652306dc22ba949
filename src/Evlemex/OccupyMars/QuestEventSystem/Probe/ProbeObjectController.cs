/*
 * Manages probe event records and their saving, using the V42 save type, which adds a finished
 * flag. The constructor picks the save keys, AddCustomNotMono creates records placed on a tile,
 * and Load upgrades older saved lists to the V42 form before the base load runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvivalMod;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestEventSystem.Probe;
using Evlemex.OccupyMars.UI;

namespace Evlemex.OccupyMars.QuestEventSystem.Probe
{
    public class ProbeObjectController : TerrainSpawnedObjectController<ProbeObject, ProbeObjectNotMono, ProbeObjectNotMonoES2_V42>, ISpawnedEventController
    {
        public ProbeObjectController() : base()
        {
            // Saves before version 41 stored probe data under the EnviroData key, while every
            // write goes to the TerrainObjectData key.
            if (DataManager.Instance.SaveFileManager.SaveVersion < 41)
            {
                saveIDForLoad = "EnviroData?tag=ProbeObject";
            }
            else
            {
                saveIDForLoad = "TerrainObjectData?tag=ProbeObject";
            }
            saveID = "TerrainObjectData?tag=ProbeObject";
        }

        /// <summary>
        /// Creates a record with no scene object at the tile's position, flags it for update and
        /// for a reset after load, and returns its ID.
        /// </summary>
        public int AddCustomNotMono(Vector2 tile)
        {
            StandardCords.Cords position = StandardCords.GetCordsPosition(MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.GetTilePosition(tile));

            ProbeObjectNotMono notMono = CreateTerrainSpawnedObjectNotMono(null, position);
            notMono.NeedUpdate = true;
            notMono.ResetDataAfterLoad = true;

            return notMono.ID;
        }

        public void MoveTerrainSpawnedObjectISpawned(ISpawnedEventNotMono notMono, StandardCords.Cords newCords)
        {
            MoveTerrainSpawnedObject(notMono as ProbeObjectNotMono, newCords);
        }

        public override void Load()
        {
            // Saves before version 42 hold plain ProbeObjectNotMonoES2 entries. These are read
            // from the load key, wrapped as V42 entries with finished set to false, and written
            // back under saveID. The load key is then switched so base.Load reads the converted
            // list. If nothing exists under the load key, base.Load runs with the key unchanged.
            if (DataManager.Instance.SaveFileManager.SaveVersion < 42)
            {
                if(ES2.Exists(saveIDForLoad))
                {
                    List<ProbeObjectNotMonoES2> taken = ES2.LoadList<ProbeObjectNotMonoES2>(saveIDForLoad);
                    List<ProbeObjectNotMonoES2_V42> translated = new List<ProbeObjectNotMonoES2_V42>();
                    for (int i = 0; i < taken.Count; i++)
                    {
                        translated.Add(new ProbeObjectNotMonoES2_V42(taken[i]));
                    }
                    ES2.Save(translated, saveID);
                    saveIDForLoad = saveID;
                }
            }
            base.Load();
        }
    }
}
