/*
 * Captures a robot's saved state as a plain serializable snapshot and defines how the ES2 save
 * system writes and reads it. The SpottyAI constructor copies the transform, health, battery,
 * identity and the index of the current state machine state. Depending on that state, it also
 * copies the item ids, amount and chance of the robot's task. ES2UserType_SpottyDataES2 then
 * streams the fields one at a time in a fixed order. Write and Read must keep the same order and
 * types, or saved values are read back into the wrong fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UltimateSurvival;
using UMA;

[System.Serializable]
public class SpottyDataES2 : SaveObject
{

    /// <summary>
    /// Stored through StandardCords so that SpottyData can turn it back into a world position with
    /// GetRelativePosition on load.
    /// </summary>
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

    /// <summary>
    /// Needed by the ES2 Read path, which creates an empty object and then fills its fields.
    /// </summary>
    public SpottyDataES2(){}

    public SpottyDataES2(SpottyAI spottyAI)
    {
        position = new CordsES2(StandardCords.GetCordsPosition(spottyAI.transform.position, false));
        rotation = spottyAI.transform.rotation;
        currentHP = spottyAI.CurrentHP;
        currentBattery = spottyAI.CurrentBattery;
        robotID = spottyAI.RobotType.RobotID;
        robotName = spottyAI.RobotType.RobotName;
        targetItemsID = new List<int>();
        // IndexOf returns -1 when the current state is not among the values. On load this index is
        // passed to SpottyAI.Init, so it only means something while AvailableStates lists its
        // states in the same order.
        currentState = spottyAI.FSM.AvailableStates.Values.ToList().IndexOf(spottyAI.FSM.CurrentState);
        // Mine and BringItem store exactly one id and Pickup stores every target id. Any other
        // state leaves the list empty, with amount and chance at zero. The loader reads element 0
        // for the first two.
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

public class ES2UserType_SpottyDataES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        SpottyDataES2 data = (SpottyDataES2)obj;
        
        writer.Write(data.position);
        writer.Write(data.rotation);
        
        writer.Write(data.currentHP);
        writer.Write(data.currentBattery);
        
        writer.Write(data.robotID);
        writer.Write(data.robotName);
        
        writer.Write(data.currentState);
        writer.Write(data.targetItemsID);
        writer.Write(data.targetItemAmount);
        writer.Write(data.targetItemChance);
    }
    public override object Read(ES2Reader reader)
    {
        SpottyDataES2 data = new SpottyDataES2();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
        SpottyDataES2 data = (SpottyDataES2)c;
        
        data.position = reader.Read<CordsES2>();
        data.rotation = reader.Read<Quaternion>();
        
        data.currentHP = reader.Read<float>();
        data.currentBattery = reader.Read<float>();
        
        data.robotID = reader.Read<int>();
        data.robotName = reader.Read<string>();
        
        data.currentState = reader.Read<int>();
        data.targetItemsID = reader.ReadList<int>();
        data.targetItemAmount = reader.Read<int>();
        data.targetItemChance = reader.Read<float>();
    }

    public ES2UserType_SpottyDataES2() : base(typeof(SpottyDataES2))
    {
    }
}
