/*
 * Holds the lasting state of one terrain-spawned hacking minigame apart from its MinigameObject:
 * tries left, guessed orders, the correct order, a shuffled icon order, a reward index and a
 * cooldown. OnConnectWithTerrainSpawnedObjec binds the MinigameObject, whose difficulty and
 * hacking data ResetGame, WinGame and LoseGame read, so those need the binding first. WinGame or
 * LoseGame end a round and start the cooldown, which CheckDelay counts down until it calls
 * ResetGame. State is written out through MinigameObjectNotMonoES2 and read back in
 * SetParametersFromLoad, and every state change sets the inherited needUpdate flag.
 */
namespace Evlemex.OccupyMars.QuestEventSystem.Hacking{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UltimateSurvival;
    using UnityEngine;
    using UnityEngine.AddressableAssets.ResourceLocators;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [System.Serializable]
    public class MinigameObjectNotMono : TerrainSpawnedObjectNotMono
    {
        protected MinigameObject minigameObject;
        private bool prizePicked = true;
        private bool gameWon;
        private int triesRemaining;     
        private int rewardID;
        private List<int> uiOrderInt = new List<int>();
        private List<OneOrder> allGuesedOrders = new List<OneOrder>();
        private OneOrder correctOrder = new OneOrder();
        private OneOrder tempOrder = new OneOrder();
        private float delay;


        public bool GameWon { get => gameWon; }
        public int TriesRemaining { get => triesRemaining;}
        public int RewardID { get => rewardID; }
        public float Delay { get => delay; set => delay = value; }
        public bool PrizePicked { get => prizePicked; }
        public List<int> UIOrderInt { get => uiOrderInt; }
        public List<OneOrder> AllGuesedOrders { get => allGuesedOrders; }
        public OneOrder CorrectOrder { get => correctOrder; }
        public OneOrder TempOrder { get => tempOrder; }

        /// <summary>
        /// Shuffles in place by walking n down from the last index and swapping it with an index k
        /// from 0 to n-1, since Unity's integer Range excludes its maximum. With three items, index
        /// 2 swaps with 0 or 1, then index 1 swaps with 0. Lists of zero or one item are left as
        /// they are.
        /// </summary>
        public void Shuffle<T>(ref List<T> listToShuffle)
        {
            int n = listToShuffle.Count;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n);
                (listToShuffle[k], listToShuffle[n]) = (listToShuffle[n], listToShuffle[k]);
            }
        }

        /// <summary>
        /// Spends one try per submitted guess and stores a new OneOrder built from the argument. It
        /// does not check for zero tries, so a count at 0 becomes -1.
        /// </summary>
        public void AddFinalOrder(OneOrder order)
        {
            triesRemaining--;
            allGuesedOrders.Add(new OneOrder(order));
            needUpdate = true;
        }

        /// <summary>
        /// Replaces the in-progress guess with a new OneOrder built from the argument. Unlike
        /// AddFinalOrder, it leaves the tries count alone.
        /// </summary>
        public void AddTempOrder(OneOrder order)
        {
            tempOrder = new OneOrder(order);
            needUpdate = true;
        }

        /// <summary>
        /// Only the first connection binds. Later calls keep the existing object. A freshly spawned
        /// game builds icon indices 0..iconsNumber-1 and starts a round. A game created by load
        /// keeps the state restored in SetParametersFromLoad, unless its cooldown ran out with no
        /// tries left, in which case it starts a new round.
        /// </summary>
        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            if (minigameObject != null)
            {
                return;
            }

            minigameObject = terrainSpawnedObject as MinigameObject;
            if (!createdByLoad)
            {
                uiOrderInt = new List<int>();
                for (int i = 0; i < minigameObject.CurrentDifficulty.iconsNumber; i++)
                {
                    uiOrderInt.Add(i);
                }

                ResetGame();
            }
            else if (triesRemaining <= 0 && delay <= 0)
            {
                ResetGame();
            }
        }

        public override bool HasTerrainSpawnedObjectRefference()
        {
            return minigameObject != null;
        }


        /// <summary>
        /// Each call removes one unit of cooldown and starts a new round once it reaches zero or
        /// below and the game object is bound. A cooldown of 3 resets on the third call. A call
        /// made while the cooldown is already 0 resets at once.
        /// </summary>
        public void CheckDelay()
        {
            delay --;
            needUpdate = true;
            if (delay <= 0 && minigameObject != null)
            {
                ResetGame();
            }
        }

        public override void UpdateValueOnDestroy()
        {
            // The singleton is checked through Unity's object truth test, so nothing is queued for
            // saving when the game controller is missing or destroyed.
            if (UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance)
            {
                UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MinigameObjectController.AddToSave(this);
            }
        }

        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            // The base loads its own fields first. The cast assumes the save entry is a
            // MinigameObjectNotMonoES2.
            base.SetParametersFromLoad(fromES2);
            MinigameObjectNotMonoES2 dataFromLoad = fromES2 as MinigameObjectNotMonoES2;
            ID = dataFromLoad.ID;
            // Runs after the loaded ID is assigned, so the save ID manager is given the restored
            // ID.
            UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.SaveIDManager.GetID(this);
            gameWon = dataFromLoad.gameWon;
            triesRemaining = dataFromLoad.triesRemaining;     
            rewardID = dataFromLoad.rewardID;
            delay = dataFromLoad.delay;
            prizePicked = dataFromLoad.prizePicked;
            // The icon order takes the loaded list as is, while the guessed, correct and temporary
            // orders are rebuilt as new OneOrder objects from each saved order.
            uiOrderInt = dataFromLoad.UIOrderInt;
            allGuesedOrders = new List<OneOrder>();
            for (int i = 0; i < dataFromLoad.GuessedOrders.Count; i++)
            {
                allGuesedOrders.Add(new OneOrder(dataFromLoad.GuessedOrders[i].order));
            }
            correctOrder =new OneOrder(dataFromLoad.correctOrder.order);
            tempOrder = new OneOrder(dataFromLoad.tempOrder.order);
        }


        public void ResetGame()
        {
            // Any exception, such as no bound MinigameObject, is logged and not rethrown, so the
            // fields set before the failing step keep their new values.
            try
            {

                gameWon = false;
                triesRemaining = minigameObject.CurrentDifficulty.triesNumber;
                // Picks a reward index below the equipment list's count: with four entries it is 0
                // to 3.
                rewardID = UnityEngine.Random.Range(0, minigameObject.HackingData.possibleEquipmentToGet.Count);
                delay = 0;
                this.Shuffle<int>(ref uiOrderInt);
                allGuesedOrders.Clear();

                correctOrder.ClearOrder();
                // The order is cleared before CreateRandomOrder is called with 3 and the
                // difficulty's icon count.
                correctOrder.CreateRandomOrder(3, minigameObject.CurrentDifficulty.iconsNumber);
                tempOrder.ClearOrder();
                needUpdate = true;
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        public void WinGame()
        {
            gameWon = true;
            triesRemaining = 0;
            // Winning and losing differ only in gameWon. Both set tries to 0 and start the
            // cooldown at the in-game-hour delay, so CheckDelay later resets the round.
            delay = minigameObject.HackingData.minigameDelayInGameHours;
            needUpdate = true;
        }

        public void LoseGame()
        {
            gameWon = false;
            triesRemaining = 0;
            delay = minigameObject.HackingData.minigameDelayInGameHours;
            needUpdate = true;
        }
    }
}
