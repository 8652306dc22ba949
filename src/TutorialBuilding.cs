/*
 * Puts a building piece in its finished state: invokeAfterStart marks the BuildingPiece as built,
 * maxes its BuildStepByStep and creates its BuildingData from the piece's ID, transform and color.
 * afterStartEnumerator does this one frame later. OnBuildingLoaded logs an error and destroys the
 * object.
 */
using System.Collections;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using System.Collections.Generic;


public class TutorialBuilding : MonoBehaviour
{
    public CrusherTargets crusherTargets;

    public bool setPowerToMax;



    public string prefabNameToSpawn;
    string id;


    void Start()
    {
    }

    void OnBuildingLoaded()
    {

        Debug.LogError("REWORK TO WORK WITH SAVE ID");
        Destroy(this.gameObject);

    }
    IEnumerator afterStartEnumerator()
    {
        // Waits one frame before finishing the piece.
        yield return null;
        invokeAfterStart();

    }

    public void invokeAfterStart()
    {
        BuildingPiece piece = GetComponent<BuildingPiece>();

        piece.SetState(PieceState.Builded, false, true);
        GetComponent<BuildStepByStep>().setToMax();

        BuildingData.CreateData(piece.ID, piece.transform, piece.buildingColor);
    }


    private void OnDestroy()
    {
        DataManager.OnLoadDataAfter2xBuildings -= OnBuildingLoaded;
    }



}
