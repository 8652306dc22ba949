/*
 * Controller for hacking objects, built on the generic terrain-spawned object controller. The
 * constructor chooses which save key to load from based on the save version, and always saves
 * under the TerrainObjectData key. AfterHourUpdate checks the delay of each registered hacking
 * record that still has one.
 */
using UltimateSurvival;
using UltimateSurvivalMod;

namespace  Evlemex.OccupyMars.QuestEventSystem.Hacking
{
    public class MinigameObjectController : TerrainSpawnedObjectController<MinigameObject, MinigameObjectNotMono, MinigameObjectNotMonoES2>
    {
        public MinigameObjectController()
        {
            int? save = DataManager.Instance.SaveFileManager.SaveVersion;
            
            // Saves of version 40 or lower load from the EnviroData key. Newer saves, and saves
            // with no version, use TerrainObjectData.
            if(save != null && save <= 40)
                saveIDForLoad = "EnviroData?tag=HackingObject";
            else
                saveIDForLoad = "TerrainObjectData?tag=HackingObject";
            
            saveID = "TerrainObjectData?tag=HackingObject";
        }
        
        public void AfterHourUpdate()
        {
            foreach (var item in GameControllerSecond.Instance.SaveIDManager.TerrainSpawnedObjectNotMono_ID)
            {
                // The shared ID table also holds other kinds of terrain objects, so only
                // MinigameObjectNotMono entries with a Delay above zero are checked.
                if (item.Value is MinigameObjectNotMono)
                {
                    MinigameObjectNotMono minigameObjectNotMono = item.Value as MinigameObjectNotMono;
                    if(minigameObjectNotMono.Delay > 0)
                        minigameObjectNotMono.CheckDelay();
                }
            }
        }
    }
}
