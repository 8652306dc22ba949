/*
 * Applies the terrain material and heightmap pixel error chosen by the graphics settings. When
 * setInMapMagic is on, both go to the MapMagic object if the game controller has one, or otherwise
 * to every Terrain in the scene. The listed renderers get the same material in every case. The
 * material is picked by indexing QualityLevelMaterials with TERRAIN_DETAILS, so the list needs an
 * entry for each detail value used.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.GameSettings;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class MaterialsQualityChange : MonoBehaviour
{
    // --TERRAIN-- \\
    [SerializeField]
    private List<Material> QualityLevelMaterials;
    [SerializeField]
    private List<Renderer> MaterialsToChange;
    // --BOTH--\\
    [SerializeField]
    private bool setInMapMagic;


    private void Start()
    {
        ChangeMaterials();
    }
    
    public void ChangeMaterials()
    {
        if (setInMapMagic)
        {
            if (GameControllerSecond.Instance && GameControllerSecond.Instance.MapMagicObject)
            {
                GameControllerSecond.Instance.MapMagicObject.terrainSettings.material = QualityLevelMaterials[Values.Graphics.TERRAIN_DETAILS];
                GameControllerSecond.Instance.MapMagicObject.ApplyTerrainSettings();
            }
            else
            {
                foreach (Terrain myTerrain in FindObjectsOfType<Terrain>())
                {
                    myTerrain.materialTemplate = QualityLevelMaterials[Values.Graphics.TERRAIN_DETAILS];
                }
            }

            int qualityVal;

            // A higher pixel error lets the terrain draw with fewer triangles, so level 0 is the
            // coarsest at 24 and level 3 the finest at 4. Unknown levels fall back to 8, the same
            // as level 2.
            switch (Values.Graphics.TERRAIN_LEVEL)
            {
                case 0:
                    qualityVal = 24;
                    break;
                case 1:
                    qualityVal = 16;
                    break;
                case 2:
                    qualityVal = 8;
                    break;
                case 3:
                    qualityVal = 4;
                    break;
                default:
                    qualityVal = 8;
                    break;
            }

            if (GameControllerSecond.Instance && GameControllerSecond.Instance.MapMagicObject)
            {
                GameControllerSecond.Instance.MapMagicObject.terrainSettings.pixelError = qualityVal;
                GameControllerSecond.Instance.MapMagicObject.ApplyTerrainSettings();
            }
            else
            {
                foreach (Terrain myTerrain in FindObjectsOfType<Terrain>())
                {
                    myTerrain.heightmapPixelError = qualityVal;
                }
            }
           
        }

        foreach (Renderer ren in MaterialsToChange)
        {
            ren.material = QualityLevelMaterials[Values.Graphics.TERRAIN_DETAILS];

            if (ren.transform.GetComponent<MicroSplatMesh>() != null && ren.transform.GetComponent<MicroSplatMesh>())
            {
                ren.transform.GetComponent<MicroSplatMesh>().templateMaterial = QualityLevelMaterials[Values.Graphics.TERRAIN_DETAILS];
                // Disabling and re-enabling the component runs its OnDisable and OnEnable again
                // after the template material has been replaced.
                ren.transform.GetComponent<MicroSplatMesh>().enabled = false;
                ren.transform.GetComponent<MicroSplatMesh>().enabled = true;
            }
        }

    }

   

}
