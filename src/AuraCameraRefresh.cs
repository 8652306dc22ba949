/*
 * Turns the world camera's AuraCamera component off and back on every time this object is enabled.
 */
using UnityEngine;

public class AuraCameraRefresh : MonoBehaviour
{
    void Start()
    {

    }

    private void OnEnable()
    {
        UltimateSurvival.GameController.WorldCamera.GetComponent<Aura2API.AuraCamera>().enabled = false;
        UltimateSurvival.GameController.WorldCamera.GetComponent<Aura2API.AuraCamera>().enabled = true;
    }
}
