using UnityEngine;
using Evlemex.UI.View;
using Evlemex.OccupyMars.QuestEventSystem;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop
{
    /// <summary>
    /// Save record for a supply drop without a finished flag; older saves use this shape.
    /// Stored with ID first, while the _V42 layout stores ID last, so neither serializer can read
    /// the other's records.
    /// </summary>
    [System.Serializable]
    public class SupplyDropObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public int ContainerID;

        public SupplyDropObjectNotMonoES2() { }

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);

            SupplyDropObjectNotMono noto = terrainSpawnedObjectNotMono as SupplyDropObjectNotMono;
            ContainerID = noto.ContainerID;

            return this;
        }
    }

    #region v4.2

    /// <summary>
    /// 4.2 record, which adds the finished flag.
    /// Adds finished at the front of the stored record and moves ID to the end, after
    /// resetDataAfterLoad.
    /// </summary>
    [System.Serializable]
    public class SupplyDropObjectNotMonoES2_V42 : SupplyDropObjectNotMonoES2
    {
        public bool finished;

        public SupplyDropObjectNotMonoES2_V42() { }

        /// <summary>
        /// Upgrades an older record. Finished starts false, so on load only the crate's health or
        /// absence can end the event.
        /// </summary>
        public SupplyDropObjectNotMonoES2_V42(SupplyDropObjectNotMonoES2 oldES2)
        {
            cords = oldES2.cords;
            resetDataAfterLoad = oldES2.resetDataAfterLoad;
            ID = oldES2.ID;
            ContainerID = oldES2.ContainerID;
            finished = false;
        }

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            // The base call already copies ContainerID.
            base.Init(terrainSpawnedObjectNotMono);

            SupplyDropObjectNotMono noto = terrainSpawnedObjectNotMono as SupplyDropObjectNotMono;
            finished = noto.Finished;

            return this;
        }
    }
    #endregion
}
