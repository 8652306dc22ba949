/*
 * Terrain-spawned hacking object that links a scene object to its non-MonoBehaviour record kept by
 * MinigameObjectController. Init picks the difficulty entry and then takes one of three paths:
 * wait until save loading finishes, wait until the game start is clicked, or connect at once
 * through LateInit. SetupMinigame switches the player to the touchscreen's hacking panel. The
 * prize comes from the record's RewardID, and saved container items go through the serialized
 * containerData.
 */
using System.Collections.Generic;
using Freeplay.Data;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace  Evlemex.OccupyMars.QuestEventSystem.Hacking
{
    public class MinigameObject : TerrainSpawnedObject
    {
        [SerializeField] private HackingScriptable hackingData;
        
        [SerializeField] private RewardContainerData containerData;

        private HackingDifficultyData currentDifficulty;

        public HackingScriptable HackingData => hackingData;
        public HackingDifficultyData CurrentDifficulty => currentDifficulty;

        /// <summary>
        /// On first access this registers the object with the controller. Later reads return the
        /// cached record cast to MinigameObjectNotMono, or null if the stored record is of another
        /// type.
        /// </summary>
        public MinigameObjectNotMono MinigameObjectNotMono
        {
            get { 
                if (terrainSpawnedObjectNotMono == null)
                    terrainSpawnedObjectNotMono = GameControllerSecond.Instance.MinigameObjectController.AddTerrainSpawnedObject(this);

                return terrainSpawnedObjectNotMono == null ? null : terrainSpawnedObjectNotMono as MinigameObjectNotMono;
            }
        }

        public override void Init()
        {
            // DIFFICULTY_LEVEL is used directly as an index, so difficultyVersions needs an entry
            // for every level that can be selected.
            currentDifficulty = hackingData.difficultyVersions[FreeplayStartConditions.DIFFICULTY_LEVEL];
            
            base.Init();
            
            // While a save is loading, the object is queued until the controller reports LoadDone.
            if (DataManager.isLoadData && !GameControllerSecond.Instance.MinigameObjectController.LoadDone)
            {
                GameControllerSecond.Instance.MinigameObjectController.ObjectsWaitingForLoad.Add(this);
                return;
            }
            // Objects created by a load skip the start-game wait; all others are queued until
            // StartGameClicked is set. Reading MinigameObjectNotMono here also registers the
            // object if it is not registered yet.
            if (!GameControllerSecond.Instance.MinigameObjectController.StartGameClicked && !MinigameObjectNotMono.CreatedByLoad)
            {
                GameControllerSecond.Instance.MinigameObjectController.ObjectsWaitingForStartGame.Add(this);
                return;
            }
            
            LateInit();
        }
        
        public override void LateInit()
        {
            base.LateInit();
            MinigameObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }

        public void SetupMinigame()
        {
            // Blocks further interaction and clears the crosshair hint before the panel opens. In
            // third-person mode, the camera toggler switches the camera type first.
            GameControllerSecond.Instance.CanInteract = false;
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
            if(GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                GameControllerSecond.cameraTypeToggler.changeCamera();
            MonoSingleton<PlayerTouchscreen>.Instance.Show();
            MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup("Hacking");
            GameControllerSecond.Instance.PipboyGUI.HackingPanel.InitPanel(this);
        }

        public EquipmentData GetPrize()
        {
            // RewardID indexes possibleEquipmentToGet, so it must be within that list's range.
            return hackingData.possibleEquipmentToGet[MinigameObjectNotMono.RewardID];
        }

        protected override void OnDestroyTile()
        {
            base.OnDestroyTile();
        }
        
        public void SaveData(List<OneRewardData> rewardData)
        {
            containerData.SetDataToSave(rewardData);
        }
        
        public List<SavableItem> GetData()
        {
            return containerData.GetSavedItems();
        }
    }
}
