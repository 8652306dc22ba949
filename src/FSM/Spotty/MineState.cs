/*
 * Sends Spotty to dig at nearby terrain. On entry it finds the closest point on MapMagic terrain,
 * wraps it in a target point and makes that the navigation target; LogicUpdate walks there and
 * starts the digging animation. The haul is reported from outside: another component sets
 * IsRocksAdded, and the next update reports the mineral and returns to following. RocksAmount is
 * checked each frame to decide whether the inventory can hold the haul.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty mines rocks, sands, etc on terrain
    /// Is changed when Spotty receives order to mine rock/sand/etc 
    /// </summary>
    public class MineState : SpottyState
    {
        private ItemData targetItemData;
        /// <summary>
        /// Written only from outside through IsRocksAdded, and reset to false on every entry.
        /// </summary>
        private bool isRocksAdded;
        private float mineRockChance;
        private int rocksAmount;

        /// <summary>
        /// The task panel always shows an amount of 1 for a mining order.
        /// </summary>
        public ItemData TargetItemData 
        {
            get => targetItemData; 
            set
            {
                if (value != targetItemData)
                {
                    targetItemData = value;
                    GameControllerSecond.RobotTaskPanel.SetTargetText(Language.Get(targetItemData.TranslationName), 1, spottyAI.RobotType);
                }
            }
        }

        public bool IsRocksAdded { set => isRocksAdded = value; }
        public float MineRockChance { get => mineRockChance; set => mineRockChance = value; }
        public int RocksAmount { get => rocksAmount; set => rocksAmount = value; }

        public MineState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyMineState);
            this.taskDisplayName = Language.Get(KeyTranslation.SpottyMineTaskDisc);
            this.isCanRecharge = false;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
         
            // Finds the terrain point closest to Spotty using the "MapMagic" filter and the
            // Terrain type, then turns it into a target object for navigation.
            Vector3 terrainPoint = spottyAI.STC.GetClosestPoint(spottyAI.transform.position, new string[] { "MapMagic" }, 25f, 1f, 25f, true, new System.Type[] { typeof(Terrain) });
            spottyAI.STC.SetTarget(spottyAI.STC.CreateSpottyTargetPoint(terrainPoint, Vector3.zero), true, true);

            if (targetItemData != null)
            {
                GameControllerSecond.RobotTaskPanel.SetTargetText(Language.Get(targetItemData.TranslationName), 1, spottyAI.RobotType);
            }

            isRocksAdded = false;

            // A 1.25-unit stop distance brings Spotty close enough to dig at the point.
            spottyAI.StopDistance = 1.25f;
            powerConsumption = 0.015f;
        }
       
        public override System.Type LogicUpdate()
        {
            // Refreshed before the base update, so the full-inventory check below uses this
            // frame's rocksAmount.
            spottyAI.IsInventoryFull = !spottyAI.IsItemCanBeAdded(targetItemData, rocksAmount);

            System.Type result = base.LogicUpdate();
            if (result != null)
                return result;

            // A finished haul is reported before the full-inventory check, so a haul that fills
            // the inventory still counts as found.
            if (isRocksAdded)
            {
                return MineralFound(targetItemData);
            }

            if (spottyAI.IsInventoryFull)
            {
                return FullInventory();
            }

            if (spottyAI.STC.Target == null)
            {
                return NoTerrainFound();
            }

            spottyAI.STC.GoToTarget(spottyAI.STC.Target);

            if (spottyAI.AgentML.IsAtTarget() && spottyAI.IsSpottyAvailable())
            {
                spottyAI.STC.FaceToTarget(spottyAI.STC.Target.transform);
                // IsAnimationCalled keeps the digging animation from restarting on every frame
                // while Spotty stands at the point.
                if (!spottyAI.IsAnimationCalled)
                {
                    spottyAI.PlayAnimation(1, "Spotty|DiggingStart", false);
                }
            }

            return null;
        }
       
        public override void OnStateExit()
        {
            GameControllerSecond.RobotTaskPanel.ClearTargetText(spottyAI.RobotType);
            base.OnStateExit();          
        }
    }
}
