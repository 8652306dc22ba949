namespace Evlemex.OccupyMars.QuestEventSystem.Hacking{
    using System.Collections.Generic;
    using TMPro;
    using UltimateSurvival;
    using UnityEngine;
    using UnityEngine.AddressableAssets.ResourceLocators;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Save record for MinigameObjectNotMono. Init copies the live state into public fields, and
    /// SetParametersFromLoad reads the same fields back.
    /// </summary>
    public class MinigameObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {

        public int triesRemaining;
        public List<int> UIOrderInt;
        public List<OneOrderES2> GuessedOrders;
        public OneOrderES2 correctOrder;
        public OneOrderES2 tempOrder;
        public int rewardID;
        public bool gameWon;
        public float delay;
        public bool prizePicked;

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            // The base copies its shared fields first. The cast assumes the argument is a
            // MinigameObjectNotMono.
            base.Init(terrainSpawnedObjectNotMono);

            MinigameObjectNotMono minigameObjectData = terrainSpawnedObjectNotMono as MinigameObjectNotMono;
            triesRemaining = minigameObjectData.TriesRemaining;
            // Stores the live icon order list itself. The guesses and orders are wrapped in new
            // OneOrderES2 objects.
            UIOrderInt = minigameObjectData.UIOrderInt;
            GuessedOrders = new List<OneOrderES2>();
            delay = minigameObjectData.Delay;
            prizePicked = minigameObjectData.PrizePicked;
            for (int i = 0; i < minigameObjectData.AllGuesedOrders.Count; i++)
            {
                GuessedOrders.Add(new OneOrderES2(minigameObjectData.AllGuesedOrders[i]));
            }

            correctOrder = new OneOrderES2(minigameObjectData.CorrectOrder);
            tempOrder = new OneOrderES2(minigameObjectData.TempOrder);

            rewardID = minigameObjectData.RewardID;
            gameWon = minigameObjectData.GameWon;

            // Returns this object so the call can be used as the finished save record.
            return this;
        }
    }

}
