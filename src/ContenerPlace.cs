/*
 * Tracks one trailer slot of a hangar through physics trigger callbacks. On entry, an object
 * tagged as a rover pickup element with SemiTrailerData is parented to the anchor for its trailer
 * type, and the slot records that type and marks itself occupied. Stay and exit set or clear
 * occupancy for any collider outside the excluded layers. Separately, any collider with a
 * UnitVitals in its parent chain is added to or removed from the hangar's inside list, whatever
 * the occupancy.
 */
using TMPro;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class ContenerPlace : MonoBehaviour
{
    /// <summary>
    /// Anchor transforms, one per trailer type; an entering trailer is re-parented under the
    /// matching one.
    /// </summary>
    public Transform TipperSpace;
    public Transform ContenerSpace;
    public Transform TankSpace;
    public Transform Tank3in1Space;
    /// <summary>
    /// Set on entry to the anchor in use. Exit does not reset it or currentType.
    /// </summary>
    public Transform CurrentOcuppySpace;
    public Trailer.SemiTruckType currentType;
    public bool isOccupy = false;

    [SerializeField] private Hangar hangar;

    /// <summary>
    /// Runs every physics step while a collider overlaps. It keeps isOccupy true for any collider
    /// outside the five excluded layers, even if a different collider's exit cleared it.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer != Values.LayerValue.MAPMAGIC &&
            other.gameObject.layer != Values.LayerValue.BUILDING_PIECE &&
            other.gameObject.layer != Values.LayerValue.DEFAULT &&
            other.gameObject.layer != Values.LayerValue.PLAYER_LAYER &&
            other.gameObject.layer != Values.LayerValue.IGNORE_RAYCAST) 
        { 
            isOccupy = true;
        }
    }

    /// <summary>
    /// Any non-excluded collider leaving clears isOccupy, even if another one is still inside. The
    /// next OnTriggerStay sets it again.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != Values.LayerValue.MAPMAGIC &&
            other.gameObject.layer != Values.LayerValue.BUILDING_PIECE &&
            other.gameObject.layer != Values.LayerValue.DEFAULT &&
            other.gameObject.layer != Values.LayerValue.PLAYER_LAYER &&
            other.gameObject.layer != Values.LayerValue.IGNORE_RAYCAST)
        { 
            isOccupy = false;
        }

        UnitVitals unitVitals = other.GetComponentInParent<UnitVitals>();
        if (unitVitals)
        {
            hangar.removeObjectToInsideList(unitVitals);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // A trailer is only docked when the slot is free. A type outside the four cases, such as
        // None, falls to default and changes nothing.
        if (other.CompareTag("RoverPickupElement") && !isOccupy)
        {
            if (other.TryGetComponent<SemiTrailerData>(out var data))
            {
                switch (data.semiTrailerType)
                {
                    case Trailer.SemiTruckType.Tipper:
                        other.transform.SetParent(TipperSpace);
                        CurrentOcuppySpace = TipperSpace;
                        currentType = Trailer.SemiTruckType.Tipper;
                        isOccupy = true;
                        break;
                    case Trailer.SemiTruckType.Tank:
                        other.transform.SetParent(TankSpace);
                        CurrentOcuppySpace = TankSpace;
                        currentType = Trailer.SemiTruckType.Tank;
                        isOccupy = true;
                        break;
                    case Trailer.SemiTruckType.Tank3in1:
                        other.transform.SetParent(Tank3in1Space);
                        CurrentOcuppySpace = Tank3in1Space;
                        currentType = Trailer.SemiTruckType.Tank3in1;
                        isOccupy = true;
                        break;
                    case Trailer.SemiTruckType.Container:
                        other.transform.SetParent(ContenerSpace);
                        CurrentOcuppySpace = ContenerSpace;
                        currentType = Trailer.SemiTruckType.Container;
                        isOccupy = true;
                        break;
                    default:
                        break;
                }
            }
        }
        
        // This runs whether or not a trailer was docked, so units entering the slot are always
        // reported to the hangar.
        UnitVitals unitVitals = other.GetComponentInParent<UnitVitals>();
        if (unitVitals)
        {
            hangar.addObjectToInsideList(unitVitals);
        }
    }
}
