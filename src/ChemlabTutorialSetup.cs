/*
 * Holds a chemlab reference and a handler that makes the local player interact with it. OnDestroy
 * unsubscribes that handler from DataManager.OnStartButtonClick.
 */
using Opsive.ThirdPersonController;
using UltimateSurvival;
using UnityEngine;

public class ChemlabTutorialSetup : MonoBehaviour
{
    WBench.ChemlabEnable chemlab;

    // Start is called before the first frame update
    void Start()
    {

    }

    private void StartUsingChemlab()
    {
        chemlab.OnInteract(GameController.LocalPlayer);
    }

    private void OnDestroy()
    {
        DataManager.OnStartButtonClick -= StartUsingChemlab;
    }
}
