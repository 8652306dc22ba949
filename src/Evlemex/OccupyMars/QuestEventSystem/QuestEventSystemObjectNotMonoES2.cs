/*
 * Builds the save entry for a quest-event terrain object. After the base fields are copied, it
 * also records the linked building piece's ID, transform and color when both the quest object and
 * its piece exist; otherwise buildingData is set to null.
 */
using ES2Types;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class QuestEventSystemObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public BuildingDataES2 buildingData;

        public QuestEventSystemObjectNotMonoES2()
        {
        }

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);
            QuestEventSystemObjectNotMono notMono = terrainSpawnedObjectNotMono as QuestEventSystemObjectNotMono;
            // Unity's object truthiness treats destroyed objects as missing, so a piece that was
            // destroyed earlier leaves buildingData null.
            if (notMono.QuestEventSystemObject && notMono.QuestEventSystemObject.PieceVitalsSelfExisted)
            {
                buildingData = new BuildingDataES2(notMono.QuestEventSystemObject.PieceVitalsSelfExisted.BuildingPiece.ID,
                    notMono.QuestEventSystemObject.PieceVitalsSelfExisted.transform,
                    notMono.QuestEventSystemObject.PieceVitalsSelfExisted.BuildingPiece.buildingColor);
            }
            else
            {
                buildingData = null;
            }
            return this;
        }
    }
}
