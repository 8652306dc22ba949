//---Zastosowanie---

//dodaj skrypt do obiektu posiadającego Terrain

using UnityEngine;

public class GenerateTerrain : MonoBehaviour
{
    public Terrain terrain;

    private TerrainData terrainData;


    void Awake()
    {
        // terrain must be assigned before Awake.
        terrainData = terrain.terrainData;
    }
    void Start()
    {
        EditTerrain();
    }
    
    /// <summary>
    /// Overwrites the whole heightmap with (cos(i)+sin(j))/250, taking the indices as radians, so
    /// every height lies between -0.008 and 0.008; e.g. i 0, j 0 gives 0.004.
    /// </summary>
    void EditTerrain()
    {
        int xRes = terrainData.heightmapResolution;
        int zRes = terrainData.heightmapResolution;
        float[,] heights = terrainData.GetHeights(0, 0, xRes, zRes);
        for (int j = 0; j < zRes; j++)
        {
            for (int i = 0; i < xRes; i++)
            {

                float zPath = Mathf.Cos(i);
        

                float xPath = -Mathf.Sin(j);
                heights[i, j] = (zPath - xPath) /250;
            }
        }
        terrainData.SetHeights(0, 0, heights);
    }
}
