/*
 * Scene-side meteorite event object that pairs with a data record held by the meteorite
 * controller. The MeteoriteObjectNotMono property registers this object with the controller the
 * first time it is read. Init delays setup: while a save is still loading, the object joins the
 * controller's load queue, and before the game starts, objects not created by load wait in a
 * start-game queue. Otherwise LateInit links the record to this object. The create, save and load
 * methods pass the call on to the record.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.Meteorite
{
	public class MeteoriteObject : TerrainSpawnedObject, ISpawnedEvent
	{
		[field: SerializeField] public GameObject CraterPrefab { get; private set; }
		[field: SerializeField] public BaseRockDestroyer RockPrefab { get; private set; }

		public MeteoriteObjectNotMono MeteoriteObjectNotMono
		{
			get
			{
				// The first read registers this object with the controller, and the result is
				// cached in the inherited field so later reads reuse it.
				if (terrainSpawnedObjectNotMono == null)
				{
					terrainSpawnedObjectNotMono = UltimateSurvivalMod.GameControllerSecond.Instance.MeteoriteEventSystemObjectController.AddTerrainSpawnedObject(this);
				}

				// Registration can return null, in which case callers also get null.
				if (terrainSpawnedObjectNotMono == null)
				{
                    return null;
                }
                return terrainSpawnedObjectNotMono as MeteoriteObjectNotMono;
            }
		}

        public override void Init()
        {
            base.Init();

            if (DataManager.isLoadData && UltimateSurvivalMod.GameControllerSecond.Instance.MeteoriteEventSystemObjectController.LoadDone == false)
            {
                UltimateSurvivalMod.GameControllerSecond.Instance.MeteoriteEventSystemObjectController.ObjectsWaitingForLoad.Add(this);
                return;
            }

            // Reading CreatedByLoad goes through the property, so this check also registers the
            // object if it has no record yet.
            if (UltimateSurvivalMod.GameControllerSecond.Instance.MeteoriteEventSystemObjectController.StartGameClicked == false && this.MeteoriteObjectNotMono.CreatedByLoad == false)
            {
                UltimateSurvivalMod.GameControllerSecond.Instance.MeteoriteEventSystemObjectController.ObjectsWaitingForStartGame.Add(this);
                return;
            }

            LateInit();
        }

        public override void LateInit()
        {
            base.LateInit();
            // Links the data record back to this scene object once the base setup has run.
            this.MeteoriteObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }

        public void CreateMeteorite()
        {
            this.MeteoriteObjectNotMono.CreateMeteorite(this, transform.position);
        }

        public void SaveMeteorite()
        {
            this.MeteoriteObjectNotMono.Save();
        }

        public void LoadMeteorite()
        {
            this.MeteoriteObjectNotMono.Load();
        }

        //ISpawnedEvent
        public ISpawnedEventController GetController()
        {
            return UltimateSurvivalMod.GameControllerSecond.Instance.MeteoriteEventSystemObjectController;
        }
	}
}
