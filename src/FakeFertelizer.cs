using UnityEngine;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

public class FakeFertelizer : MonoBehaviour
{
    [SerializeField]
    private Fertelizer fertelizer;
    [SerializeField]
    private GreenHouse greenHouse;
    // Start is called before the first frame update
    void Start()
    {
        // Links the pre-placed fertilizer to its greenhouse at scene start. Both serialized
        // references must be set.
        fertelizer.AssignBuildingWithPlants(greenHouse);
    }
}
