/*
 * Dents a Terrain's heightmap where AddDepression is called and limits how often each sample may
 * be pressed. Start builds a per-sample counter array sized to the heightmap resolution, so Start
 * must run before any call.
 */
using UnityEngine;

public class DeformableTerrain : MonoBehaviour
{
    public float DepressionStreng = 1f;
    public float MaxDepression = 1.5f;

    private TerrainData terrainData;
    private int x;
    private int z;
    private float[,] heights;
    private float[,] orygheights;
    private bool isDeformable = false;
    private Vector3 currentPoint = new Vector3(0, 0, 0);

    void Start()
    {
        terrainData = GetComponent<Terrain>().terrainData;
        Settings();
    }
    void Settings()
    {
        int xRes = terrainData.heightmapResolution;
        int zRes = terrainData.heightmapResolution;
        orygheights = new float[xRes, zRes];
    }
    
    public void AddDepression(Vector3 depressionPoint, int radius)
    {
        if (currentPoint != depressionPoint)
        {
            currentPoint = depressionPoint;
            Vector3 localPos = transform.InverseTransformPoint(depressionPoint);
            int sizeX = radius;
            int sizeZ = radius;
            // Converts the world point to heightmap indices, e.g. local x 25 on a 100-wide terrain
            // at resolution 513 gives 128; the block read starts at this corner rather than being
            // centered on it.
            x = (int)((localPos.x / terrainData.size.x) * terrainData.heightmapResolution);
            z = (int)((localPos.z / terrainData.size.z) * terrainData.heightmapResolution);
            float[,] heights = terrainData.GetHeights(x, z, sizeX, sizeZ);
            for (int j = 0; j < sizeZ; j++)
            {
                for (int i = 0; i < sizeX; i++)
                {
                    // The test uses only the corner's counter, so the whole radius×radius block is
                    // lowered or none is; with defaults the limit is 6, allowing 6 dents per
                    // corner.
                    if (orygheights[x, z] < MaxDepression * 4)
                    {
                        heights[i, j] -= DepressionStreng * 1f / 10000;
                        isDeformable = true;
                    }
                }
            }

            if (isDeformable == true)
            {
                isDeformable = false;
                orygheights[x, z] += 1;
                terrainData.SetHeights(x, z, heights);
            }
        }
       

        
    }
    
}
