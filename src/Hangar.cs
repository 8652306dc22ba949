/*
 * Runs a hangar building. It keeps paired pistons aimed at each other while the door moves, and
 * saves and restores the door's rotation and open state per building ID. It also reference-counts
 * the UnitVitals inside, so they can be flagged safe from unintentional damage while the door is
 * closed. DoorOpenerCollisions calls setObjectsInsideHangar when the door state changes. Start
 * subscribes to the DataManager save and load events, and OnDestroy removes those subscriptions
 * and clears the flags.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingRoomSystem;
using System;
using Evlemex.OccupyMars.Rover;

public class Hangar : MonoBehaviour
{
    public Transform[] pistonsA;
    public Transform[] pistonsB;
    public GameObject Rover;
    public GameObject Tyl;
    /// <summary>
    /// Holds a count per unit: adding increments it and removing decrements it, so a unit added
    /// twice needs two removals before it leaves the dictionary.
    /// </summary>
    private Dictionary<UnitVitals, int> unitVitalsInside = new Dictionary<UnitVitals, int>();
    [SerializeField]
    protected Transform roverSpawnPosition;
    [SerializeField]
    protected Transform trailerSpawnPosition;
    [SerializeField]
    private HangarGantry hangarGantry;
    [SerializeField]
    private List<RoverDrivingColliderIgnore> collidersToIgnoreAfterExceedingTheAngle = new List<RoverDrivingColliderIgnore>();
    public DoorOpenerCollisions doorOpener;
    [SerializeField]
    private PieceParameters pieceParameters;
    [SerializeField]

    private float gateAngleToToggleIgnoreColliders;
    public PieceParameters PieceParameters => pieceParameters;

    private void Start()
    {
        DataManager.OnSaveData += Save;
        DataManager.OnLoadDataAfterBuildings += Load;

        MonoSingleton<CrainManipulation>.Instance.AddTriggerToIgnor(doorOpener.Trigger);
        CollisionDamageIgnore();
    }


    public void LateUpdate()
    {
        // Pistons are re-aimed only while a door step is in progress.
        if (doorOpener.isMoving())
        {
            SetPistonsRotation();
            CollisionDamageIgnore();
        }
    }

    private void CollisionDamageIgnore()
    {
    }


    private void OnDestroy()
    {
        DataManager.OnSaveData -= Save;
        DataManager.OnLoadDataAfterBuildings -= Load;
        setObjectsInsideHangar(false);
    }

    public void Save()
    {
        try
        {
            HangarES2 hangarSaveData = new HangarES2(doorOpener.DoorObject.rotation, doorOpener.IsOpen);
            // The key joins a fixed prefix and the building ID, and Load must build the identical
            // string to find this entry. Exceptions here are logged and not rethrown.
            ES2.Save(hangarSaveData, "BuildingSpecificData?tag=Hangar" + pieceParameters.BuildingPiece.ID);

        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }

    }
    private void Load()
    {
        try
        {
            if (ES2.Exists("BuildingSpecificData?tag=Hangar" + pieceParameters.BuildingPiece.ID))
            {
                var hangarSaveData = ES2.Load<HangarES2>("BuildingSpecificData?tag=Hangar" + pieceParameters.BuildingPiece.ID);
                doorOpener.DoorObject.rotation = hangarSaveData.doorsRotation;

                // An open door is restored through OnDoorOpened, so the room flags and event
                // apply. A closed door only sets IsOpen and marks contents safe, without calling
                // OnDoorClosed.
                if (hangarSaveData.isOpen)
                {
                    doorOpener.OnDoorOpened();
                    doorOpener.SetLeverRotationByDoorRotation();
                }
                else
                {
                    doorOpener.IsOpen = hangarSaveData.isOpen;
                    setObjectsInsideHangar(true);
                }


                SetPistonsRotation();
                CollisionDamageIgnore();
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }

    }

    protected void SetPistonsRotation()
    {
        // pistonsB is indexed in step with pistonsA, so it needs at least as many elements.
        for (int x = 0; x < pistonsA.Length; x++)
        {
            pistonsA[x].LookAt(pistonsB[x], Vector3.up);
            pistonsB[x].LookAt(pistonsA[x], Vector3.up);
        }
    }

    public void setObjectsInsideHangar(bool value)
    {
        // Entries whose key compares equal to null are dropped for good before the remaining units
        // get the flag.
        unitVitalsInside = unitVitalsInside.Where(f => f.Key != null).ToDictionary(x => x.Key, x => x.Value);
        foreach (var item in unitVitalsInside)
        {
            item.Key.SafeFromNotIntentionalDamage = value;
        }
    }

    public void addObjectToInsideList(UnitVitals unitVitals)
    {
        if (unitVitalsInside.ContainsKey(unitVitals))
            unitVitalsInside[unitVitals]++;
        else
            unitVitalsInside.Add(unitVitals, 1);
    }

    public void removeObjectToInsideList(UnitVitals unitVitals)
    {
        if (unitVitalsInside.ContainsKey(unitVitals))
        {
            // A count of 2 drops to 1 and a count of 1 removes the entry; units not in the
            // dictionary are ignored.
            if (unitVitalsInside[unitVitals] > 1)
                unitVitalsInside[unitVitals]--;
            else
                unitVitalsInside.Remove(unitVitals);
        }
    }

    public void HangarDeathByRover()
    {
        // Acts only while the player is in a vehicle. If the player's current piece is this hangar
        // and the door is shut, the room controller marks the player outside, and Vehicle is then
        // written back as the state.
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle)
            return;
        if (MonoSingleton<PlayerBuildingLightEnabler>.Instance.CurrentPieceParams == pieceParameters && !doorOpener.IsOpen)
        {
            MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.SetPlayerOutside();
            MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Vehicle;
        }
    }


}
