/*
 * Sets a ramp shader's start height from the ramp's clearance above terrain, measured once in
 * Start.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class Ramp : MonoBehaviour
{
    public float H;
    private MeshRenderer _mesh;

    private void Start()
    {
        _mesh = GetComponent<MeshRenderer>();
        RaycastHit hit;
        // The ray starts 0.12 above the pivot and looks up to 10 units down on the MAPMAGIC layer;
        // a 1.0 hit gives H = -0.85. If nothing is hit, the inspector value of H is used.
        if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 0.12f, transform.position.z),
            Vector3.down, out hit, 10, 1 << Values.LayerValue.MAPMAGIC))
            H = -hit.distance + 0.15f;
        _mesh.material.SetFloat("_PunktStartowy0domyslny", H);
    }

    [ContextMenu("Ustaw wysokość")]
    private void Setter() { _mesh.material.SetFloat("_PunktStartowy0domyslny", 2); }
}
