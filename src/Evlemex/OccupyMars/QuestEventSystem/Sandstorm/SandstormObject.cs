/*
 * Connects a sandstorm scene object to its data object and supplies the controller that saves
 * them. Init holds the object back while a save is still loading, adding it to
 * ObjectsWaitingForLoad. It also holds it back before the game has started, adding it to
 * ObjectsWaitingForStartGame, unless its data came from a load. In every other case LateInit
 * connects it at once. The controller picks the key to read saves from based on the save file
 * version.
 */
using UnityEngine;
using Evlemex.OccupyMars.Core;
using UltimateSurvivalMod;
using Evlemex.DevConsole;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm
{
    public class SandstormObject : TerrainSpawnedObject, IConditionEvent
    {
        protected bool intentionalDestroyed;
        SandstormObjectNotMonoES2 data;
        /// <summary>
        /// On first access the object registers itself with the controller. The property returns
        /// null if registration yields nothing or a data object of another type.
        /// </summary>
        public SandstormObjectNotMono SandstormObjectNotMono
        {
            get
            {
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = GameControllerSecond.Instance.SandstormObjectController.AddTerrainSpawnedObject(this);
                }
                if (terrainSpawnedObjectNotMono == null)
                {
                    return null;
                }
                return terrainSpawnedObjectNotMono as SandstormObjectNotMono;
            }
        }
        public override void Init()
        {
            base.Init();
            if (DataManager.isLoadData && !GameControllerSecond.Instance.SandstormObjectController.LoadDone)
            {
                GameControllerSecond.Instance.SandstormObjectController.ObjectsWaitingForLoad.Add(this);
                return;
            }
            else
            if (!GameControllerSecond.Instance.SandstormObjectController.StartGameClicked && !SandstormObjectNotMono.CreatedByLoad)
            {
                GameControllerSecond.Instance.SandstormObjectController.ObjectsWaitingForStartGame.Add(this);
                return;
            }
            LateInit();
        }
        public override void LateInit()
        {
            base.LateInit();
            SandstormObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }
        public void Save()
        {
            data = new SandstormObjectNotMonoES2();
            data.Init(SandstormObjectNotMono);
        }
        public void Load()
        {
            // Only marks the data object for update.
            SandstormObjectNotMono.NeedUpdate = true;
        }

        /// <summary>
        /// Setting intentionalDestroyed skips the base tile-destruction handling.
        /// </summary>
        protected override void OnDestroyTile()
        {
            if (!intentionalDestroyed)
            {
                base.OnDestroyTile();
            }
        }
        /// <summary>
        /// Spawning is allowed only while no special weather event is running and the current
        /// weather is a sandstorm.
        /// </summary>
        public bool CanBeSpawned()
        {
            return WeatherEventSystem.Instance.SpecialEventController.WeatherSpecialEvent == null && WeatherEventSystem.Instance.CurrentEvent == WeatherType.SAND_STORM;
        }
    }
    public class SandstormObjectController : TerrainSpawnedObjectController<SandstormObject, SandstormObjectNotMono, SandstormObjectNotMonoES2>
    {
        /// <summary>
        /// Reading depends on the save version. Version 40 reads from the EnviroData key, 41 reads
        /// from TerrainObjectData, and a save with no version also uses TerrainObjectData because
        /// HasValue is false. Writing always uses TerrainObjectData.
        /// </summary>
        public SandstormObjectController()
        {
            if (DataManager.Instance.SaveFileManager.SaveVersion.HasValue && DataManager.Instance.SaveFileManager.SaveVersion <= 40)
            {
                saveIDForLoad = "EnviroData?tag=SandstormObject";
            }
            else
            {
                saveIDForLoad = "TerrainObjectData?tag=SandstormObject";
            }
            saveID = "TerrainObjectData?tag=SandstormObject";
        }
    }
}
