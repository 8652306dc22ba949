/*
 * Snapshots one light rover and serializes it with ES2: its transform, driving and light state,
 * vitals, destruction debris, board status, towing link, id and unlock flag. The base serializer
 * writes every field in a fixed order. On load it always reads the older block, and reads id and
 * isUnlocked only when the save file reports version 14 or later. The motocross serializer reuses
 * that layout and only swaps the created type. The quad serializer appends two upgrade records
 * after the base fields on both write and read.
 */
using System;
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;
using Evlemex.OccupyMars.Rover;

/// <summary>
/// Base record shared by MotocrossDataES2 and QuadDataES2. Subclasses add their own fields after
/// these in the stream.
/// Saved snapshot of one rover. The empty constructor creates an instance without needing a live
/// rover.
/// </summary>
[System.Serializable]
public class LightVehicleDataES2: SaveObject
{
    public Vector3 position;
    public Quaternion rotation;
    
    public bool driving;
    public bool lightsTurnedOn;
    
    public float batteryLevel;
    public float dirtValue;
    public float smogValue;
    public float iceValue;
    
    public float hp;
    public float repairHp;
    public bool isDestroyed;
    
    public Vector3[] trashPositions;
    public Vector3[] trashRotations;
    
    public bool isBoardInstalled;
    public bool isBoardBroken;
    
    /// <summary>
    /// Sentinel text for no towing link; both the setter and IsAttachedToAnotherVehicle compare
    /// against it.
    /// </summary>
    private const string ATTACHED_TO_ANOTHER_VEHICLE_NONE = "-1";

    public string attachedToAnotherVehicleId = "-1";
    
    public int id;
    public bool isUnlocked;

    /// <summary>
    /// Turns the enabler's integer link into the stored string: -1 becomes the sentinel, and any
    /// other value becomes its decimal text, so 7 is saved as "7".
    /// </summary>
    private void SetAttachedToAnotherVehicle(int connectedToVehicleId)
    {
        if (connectedToVehicleId == -1)
        {
            attachedToAnotherVehicleId = ATTACHED_TO_ANOTHER_VEHICLE_NONE;
        }
        else
        {
            attachedToAnotherVehicleId = connectedToVehicleId.ToString();
        }
    }

    public bool IsAttachedToAnotherVehicle()
    {
        // String comparison, so only text exactly equal to the sentinel counts as not attached; a
        // value read from a save keeps whatever text was written.
        return !attachedToAnotherVehicleId.Equals(ATTACHED_TO_ANOTHER_VEHICLE_NONE);
    }

    public LightVehicleDataES2()
    {

    }

    public LightVehicleDataES2(Transform vehicle,
        bool driving,
        UnityStandardAssets.Vehicles.Car.LightVehicleBatteryController batteryController,
        UnitVitals unitVitals,
        LightVehicleEnabler enabler,
        UnityStandardAssets.Vehicles.Car.QuadBoardController boardController,
        int id, bool isUnlocked)
    {
        this.position = vehicle.position;
        this.rotation = vehicle.rotation;
        this.driving = driving;
        this.lightsTurnedOn = enabler.lightsTurnedOn;
        this.batteryLevel = batteryController.GetCurrentEnergyInRover();
        this.dirtValue = unitVitals.DirtLevel;
        this.smogValue = unitVitals.smogLevel;
        this.iceValue = unitVitals.iceLevel;
        this.hp = unitVitals.Entity.Health.Get();
        this.isBoardInstalled = boardController.isInstalled;
        this.isBoardBroken = boardController.isBroken;



        if (enabler.isDestroyed == true)
        {
            isDestroyed = true;
            // Both arrays are sized from the debris list, so index i of each describes the same
            // debris object.
            trashPositions = new Vector3[enabler.trashAfterDestroy.Count];
            trashRotations = new Vector3[enabler.trashAfterDestroy.Count];
            int i = 0;

            foreach (GameObject trashObject in enabler.trashAfterDestroy)
            {
                trashPositions[i] = trashObject.transform.position;
                trashRotations[i] = trashObject.transform.eulerAngles;

                // If more than one debris object carries a RoverRepairer, the last one in the list
                // sets repairHp; with none, repairHp keeps its default of zero.
                if (trashObject.GetComponent<RoverRepairer>())
                {
                    repairHp = trashObject.GetComponent<RoverRepairer>().hp;
                }

                i++;
            }
        }
        else
        {
            isDestroyed = false;
            // Zero-length arrays instead of null, so the writer has arrays to store for an intact
            // rover.
            trashPositions = new Vector3[] { };
            trashRotations = new Vector3[] { };
        }


        SetAttachedToAnotherVehicle(enabler.attachedToAnotherVehicleId);

        this.id = id;
        this.isUnlocked = isUnlocked;
    }
}

//DATA CONVERTERS

public class ES2UserType_LightVehicleDataES2 : ES2Type
{
    /// <summary>
    /// Lets the subclass serializers register their own data type while inheriting this field
    /// layout.
    /// </summary>
    public ES2UserType_LightVehicleDataES2(Type t) : base(t)
    {

    }
    public override void Write(object obj, ES2Writer writer)
    {
        LightVehicleDataES2 data = (LightVehicleDataES2)obj;
		
        writer.Write(data.position);
        writer.Write(data.rotation);

        writer.Write(data.driving);
        writer.Write(data.lightsTurnedOn);
		
        writer.Write(data.batteryLevel);
        writer.Write(data.dirtValue);
        writer.Write(data.smogValue);
        writer.Write(data.iceValue);
 
        writer.Write(data.hp);
        writer.Write(data.repairHp);
        writer.Write(data.isDestroyed);
		
        writer.Write(data.trashPositions);
        writer.Write(data.trashRotations);
		
        writer.Write(data.isBoardInstalled);
        writer.Write(data.isBoardBroken);
		
        writer.Write(data.attachedToAnotherVehicleId);
        
        
       // id and isUnlocked are written on every save, but Read only consumes them when the save
       // version is 14 or more.
       writer.Write(data.id);
       writer.Write(data.isUnlocked);
    }
    public override object Read(ES2Reader reader)
    {
        LightVehicleDataES2 data = new LightVehicleDataES2();
        Read(reader, data);
        return data;
    }
    public override void Read(ES2Reader reader, object c)
    {
       // The version comes from the save file manager; a null version is handled like an old save
       // and stops after Read_V4.
       System.Nullable<int> saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
       
       if (saveVersion != null)
       {
           LightVehicleDataES2 data = (LightVehicleDataES2)c;
           Read_V4(reader, data);

           
           // Example: a version-13 file reads only the Read_V4 block, so id and isUnlocked keep
           // their defaults of 0 and false.
           if (saveVersion >= 14)
           {
               Read_V14(reader, data);
           }
       
       }
       else
       {
           LightVehicleDataES2 data = (LightVehicleDataES2)c;
           Read_V4(reader, data);
       } 
    }

    /// <summary>
    /// Field order and types must mirror Write exactly; a mismatch shifts every later value in the
    /// stream.
    /// </summary>
    void Read_V4(ES2Reader reader, LightVehicleDataES2 data)
    {
        data.position = reader.Read<Vector3>();
        data.rotation = reader.Read<Quaternion>();

        data.driving = reader.Read<bool>();
        data.lightsTurnedOn = reader.Read<bool>();
		
        data.batteryLevel = reader.Read<float>();
        data.dirtValue = reader.Read<float>();
        data.smogValue = reader.Read<float>();
        data.iceValue = reader.Read<float>();
 
        data.hp = reader.Read<float>();
        data.repairHp = reader.Read<float>();
        data.isDestroyed = reader.Read<bool>();
		
        data.trashPositions = reader.ReadArray<Vector3>();
        data.trashRotations = reader.ReadArray<Vector3>();
		
        data.isBoardInstalled = reader.Read<bool>();
        data.isBoardBroken = reader.Read<bool>();
		
        data.attachedToAnotherVehicleId = reader.Read<string>();
    }

    void Read_V14(ES2Reader reader, LightVehicleDataES2 data)
    {
        data.id = reader.Read<int>();
        data.isUnlocked = reader.Read<bool>();
    }

    public ES2UserType_LightVehicleDataES2() : base(typeof(LightVehicleDataES2))
    {
    }

}
public class ES2UserType_MotocrossDataES2 : ES2UserType_LightVehicleDataES2
{
    /// <summary>
    /// Only the created instance differs; Write and Read(reader, c) are inherited, so a motocross
    /// record uses the base layout unchanged.
    /// </summary>
    public override object Read(ES2Reader reader)
    {
		MotocrossDataES2 data = new MotocrossDataES2();
		Read(reader, data);
		return data;	
    }

    public ES2UserType_MotocrossDataES2():base(typeof(MotocrossDataES2))
    {
    }
}
	
public class ES2UserType_QuadDataES2 : ES2UserType_LightVehicleDataES2
{
	public override void Write(object obj, ES2Writer writer)
	{
        // Base fields come first, so the upgrade records sit after id and isUnlocked in the
        // stream.
        base.Write(obj, writer);
        
		QuadDataES2 data = (QuadDataES2)obj;
		writer.Write(data.rocketEngineUpgrade);
		writer.Write(data.crateUpgrade);
	}
	
	public override object Read(ES2Reader reader)
	{
		QuadDataES2 data = new QuadDataES2();
		Read(reader, data);
		return data;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
           // The two upgrade records are read right after whatever the base read consumed,
           // matching the order Write used.
           base.Read(reader, c);
           
		QuadDataES2 data = (QuadDataES2)c;
		
		data.rocketEngineUpgrade = reader.Read<DragBuilderStaticES2>();
		data.crateUpgrade = reader.Read<DragBuilderStaticES2>();
	}

	public ES2UserType_QuadDataES2():base(typeof(QuadDataES2))
	{
		
	}

}
