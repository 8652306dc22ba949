/*
 * While another collider stays in this trigger, any ShowInMap on it is revealed on the minimap
 * each physics step.
 */
using Evlemex.OpenCoop.EntityObject;
using UnityEngine;

public class OrbitalProbeFinder : MonoBehaviour
{
    
    private void OnTriggerStay(Collider other)
    {
        if (other.GetComponent<ShowInMap>())
            other.GetComponent<ShowInMap>().Show();
    }
   
}
