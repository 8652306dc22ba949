/*
 * Save entries for probe records. The base entry stores the rocket's active state, read from the
 * live view. The V42 entry adds a finished flag and can be built from a base entry when older
 * saves are upgraded.
 */
using UnityEngine;
using Evlemex.UI.View;
using Evlemex.OccupyMars.QuestEventSystem;

namespace Evlemex.OccupyMars.QuestEventSystem.Probe
{
    public class ProbeObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public bool WasRocketActive;

        public ProbeObjectNotMonoES2() { }

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);

            ProbeObjectNotMono noto = terrainSpawnedObjectNotMono as ProbeObjectNotMono;

            // With no spawned view, WasRocketActive keeps its default of false.
            if(noto.ProbeObjectPrefab)
            {
                WasRocketActive = noto.ProbeObjectPrefab.IsRockerActive();
            }
            return this;
        }
    }

    #region v4.2

    public class ProbeObjectNotMonoES2_V42 : ProbeObjectNotMonoES2
    {
        public bool finished;

        public ProbeObjectNotMonoES2_V42() { }

        /// <summary>
        /// Copies the shared fields from an older entry. finished starts as false because old saves
        /// did not record it.
        /// </summary>
        public ProbeObjectNotMonoES2_V42(ProbeObjectNotMonoES2 oldES2)
        {
            cords = oldES2.cords;
            resetDataAfterLoad = oldES2.resetDataAfterLoad;
            ID = oldES2.ID;
            WasRocketActive = oldES2.WasRocketActive;
            finished = false;
        }

        /// <summary>
        /// Runs the base capture first, then records whether the event has finished.
        /// </summary>
        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);

            ProbeObjectNotMono noto = terrainSpawnedObjectNotMono as ProbeObjectNotMono;
            finished = noto.Finished;

            return this;
        }
    }

    #endregion
}
