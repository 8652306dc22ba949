/*
 * Turns on this object's ItemPickup component when SetActive is called.
 */
using UltimateSurvival;
using UnityEngine;

public class PickRockActivator : MonoBehaviour
{
    public void SetActive()
    {
        GetComponent<ItemPickup>().enabled = true;
    }
}
