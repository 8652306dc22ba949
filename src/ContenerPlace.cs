using TMPro;
using UnityEngine;

/// <summary>
/// Hangar slot that parks an incoming trailer under the transform for its type and tells the hangar
/// which units are inside.
/// </summary>
public class ContenerPlace : MonoBehaviour
{
    public Transform TipperSpace;
    public Transform ContenerSpace;
    public Transform TankSpace;
    public Transform Tank3in1Space;
    public Transform CurrentOcuppySpace;
    public Trailer.SemiTruckType currentType;
    public bool isOccupy = false;

    [SerializeField] private Hangar hangar;

    private void OnTriggerStay(Collider other)
    {
        // Colliders on layers 22, 14, 0, 24 and 2 are ignored. Any other collider staying inside
        // marks the slot occupied on every physics step.
        if (other.gameObject.layer != 22 &&
            other.gameObject.layer != 14 &&
            other.gameObject.layer != 0 &&
            other.gameObject.layer != 24 &&
            other.gameObject.layer != 2) 
        { 
            isOccupy = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != 22 &&
            other.gameObject.layer != 14 &&
            other.gameObject.layer != 0 &&
            other.gameObject.layer != 24 &&
            other.gameObject.layer != 2)
        { 
            // Any non-ignored collider leaving clears the flag. A collider still inside sets it
            // again on its next OnTriggerStay.
            isOccupy = false;
        }

        // This lookup runs for every collider leaving, whatever its layer or tag.
        UnitVitals unitVitals = other.GetComponentInParent<UnitVitals>();
        if (unitVitals)
        {
            hangar.removeObjectToInsideList(unitVitals);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the tagged pickup element is accepted, and only while the slot is free. isOccupy is
        // set straight away, so a second trailer entering afterwards is refused.
        if (other.CompareTag("RoverPickupElement") && !isOccupy)
        {
            if (other.TryGetComponent<SemiTrailerData>(out var data))
            {
                switch (data.semiTrailerType)
                {
                    case Trailer.SemiTruckType.Tipper:
                        // SetParent keeps the trailer's world position. Only its place in the
                        // hierarchy changes.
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
                    // Other types leave the slot untouched.
                    default:
                        break;
                }
            }
        }
        
        UnitVitals unitVitals = other.GetComponentInParent<UnitVitals>();
        if (unitVitals)
        {
            hangar.addObjectToInsideList(unitVitals);
        }
    }
}
