/*
 * Clears the Canvas sorting override each time this object is enabled.
 */
using UnityEngine;

public class CanvasSortingOrderChanger : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<Canvas>().overrideSorting = false;
    }
}
