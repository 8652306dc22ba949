using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UltimateSurvival;

public class SpottyDataES2
{

    public CordsES2 position;
    public Quaternion rotation;
    public float currentHP, currentBattery;
    public int robotID;
    public string robotName;
    public int currentState;

    //Item data
    public List<int> targetItemsID;
    public int targetItemAmount;
    public float targetItemChance;

    public SpottyDataES2(){}

    public SpottyDataES2(SpottyAI spottyAI)
    {
        // Stored in cords form; SpawnSpotty converts it back with GetRelativePosition.
        position = new CordsES2(StandardCords.GetCordsPosition(spottyAI.transform.position, false));
        rotation = spottyAI.transform.rotation;
        currentHP = spottyAI.CurrentHP;
        currentBattery = spottyAI.CurrentBattery;
        robotID = spottyAI.RobotType.RobotID;
        robotName = spottyAI.RobotType.RobotName;
        // Mine and BringItem store one id, Pickup stores one per target, and other states store
        // none.
        targetItemsID = new List<int>();
        // Index in AvailableStates' value order, or -1 if absent. Loading passes it to Init, so
        // the state order must match between save and load.
        currentState = spottyAI.FSM.AvailableStates.Values.ToList().IndexOf(spottyAI.FSM.CurrentState);
        if(spottyAI.FSM.CurrentState is FSM.Spotty.MineState)
        {
            
            targetItemsID.Add(spottyAI.Mine.TargetItemData.Id);
            targetItemAmount = spottyAI.Mine.RocksAmount;
            targetItemChance = spottyAI.Mine.MineRockChance;
        }
        else if(spottyAI.FSM.CurrentState is FSM.Spotty.BringItemState)
        {
            targetItemsID.Add(spottyAI.BringItem.TargetItemData.Id);
            targetItemAmount = spottyAI.BringItem.TargetAmount;
        }
        else if(spottyAI.FSM.CurrentState is FSM.Spotty.PickupState)
        {
            foreach (ItemData targetItemsData in spottyAI.Pickup.TargetItemsData)
            {
                targetItemsID.Add(targetItemsData.Id);
            }
        }
    }
}
