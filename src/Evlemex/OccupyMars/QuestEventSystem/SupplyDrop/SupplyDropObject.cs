/*
 * Scene component for a supply drop that pairs itself with a saved supply-drop record kept by the
 * supply-drop controller. Init puts off linking until that controller has finished loading or the
 * game has started; LateInit then connects the record to this object.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop
{
    public class SupplyDropObject : TerrainSpawnedObject, ISpawnedEvent
    {
        [field: SerializeField]
        public BuildingPiece SupplyDropPrefab { get; private set; }

        public SupplyDropObjectNotMono SupplyDropObjectNotMono
        {
            get
            {
                // On first access the object registers with the controller, which either adopts an
                // unlinked record near this position or creates a new linked one.
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.AddTerrainSpawnedObject(this);
                }
                if (terrainSpawnedObjectNotMono == null)
                {
                    return null;
                }
                return terrainSpawnedObjectNotMono as SupplyDropObjectNotMono;
            }
        }

        public override void Init()
        {
            base.Init();
            // There are three cases. While a load is still pending, the object is queued so the
            // controller's Load calls Init again. Before the game starts, records not created by
            // load are queued for SetIDFOrNotAssigned to call LateInit. Otherwise the object links
            // at once.
            if (DataManager.isLoadData && !MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.LoadDone)
            {
                MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.ObjectsWaitingForLoad.Add(this);
            }
            else if (!MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.StartGameClicked && !SupplyDropObjectNotMono.CreatedByLoad)
            {
                MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.ObjectsWaitingForStartGame.Add(this);
            }
            else
            {
                LateInit();
            }
        }

        public override void LateInit()
        {
            base.LateInit();

            SupplyDropObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }

        public ISpawnedEventController GetController()
        {
            return MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController;
        }

    }
}
