/*
 * Gives the vehicle a damaged look at start. If a board controller is assigned, its structure HP
 * is set to 0.4 and BreakBoard is called. Every listed renderer's first material gets crack and
 * smog shader values.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class BrokenQuadEnabler : MonoBehaviour
{

    [SerializeField]
    QuadBoardController boardController;
    [SerializeField]
    MeshRenderer[] renderers;

    void Start()
    {
        if (boardController != null)
        {
            BreakBoard();
        }
        
        foreach (var renderer in renderers)
        {
            InitializeMaterial(renderer.materials[0]);
        }
    }

    private void BreakBoard()
    {
        boardController.structureHPPercent = 0.4f;

        boardController.BreakBoard();
    }

    void InitializeMaterial(Material material)
    {
        material.SetFloat("_Cracks_Intense", 0.6f);
        material.SetFloat("_Smog_Int", 1f);
    }


}
