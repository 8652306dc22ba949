using Evlemex.OccupyMars.Rover;
using UnityEngine;

/// <summary>
/// Saved snapshot of one rover. The empty constructor creates an instance without needing a live
/// rover.
/// </summary>
public class LightVehicleDataES2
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
    /// "-1" means no link to another vehicle. IsAttachedToAnotherVehicle compares against this
    /// exact text.
    /// </summary>
    private const string ATTACHED_TO_ANOTHER_VEHICLE_NONE = "-1";

    public string attachedToAnotherVehicleId = "-1";

    public int id;

    public bool isUnlocked;

    private void SetAttachedToAnotherVehicle(int connectedToVehicleId)
    {
        // -1 maps to the sentinel. Any other id is stored as its text, so 7 becomes "7".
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
        // Any stored text other than "-1" counts as attached.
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
        this.batteryLevel = batteryController.GetBatteryLevel();
        this.dirtValue = unitVitals.DirtLevel;
        this.smogValue = unitVitals.smogLevel;
        this.iceValue = unitVitals.iceLevel;
        this.hp = unitVitals.Entity.Health.Get();
        this.isBoardInstalled = boardController.isInstalled;
        this.isBoardBroken = boardController.isBroken;



        // Trash arrays are filled only for a destroyed rover. Otherwise both are set to empty, so
        // they are never null after this constructor.
        if (enabler.isDestroyed == true)
        {
            isDestroyed = true;
            trashPositions = new Vector3[enabler.trashAfterDestroy.Count];
            trashRotations = new Vector3[enabler.trashAfterDestroy.Count];
            int i = 0;

            foreach (GameObject trashObject in enabler.trashAfterDestroy)
            {
                trashPositions[i] = trashObject.transform.position;
                // Position and rotation of a piece share index i, so the two arrays must stay the
                // same length and order. Rotations are Euler angles here, unlike the rover's
                // Quaternion.
                trashRotations[i] = trashObject.transform.eulerAngles;

                // If several pieces have a RoverRepairer, the last one wins. If none does,
                // repairHp stays 0.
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
            trashPositions = new Vector3[] { };
            trashRotations = new Vector3[] { };
        }


        SetAttachedToAnotherVehicle(enabler.attachedToAnotherVehicleId);

        this.id = id;
        this.isUnlocked = isUnlocked;
    }
}
