/*
 * While the left mouse button is held, casts a ray from the camera and lowers the terrain
 * heightmap under the hit point. The heightmap of the hit terrain is cached by SetData and
 * reloaded only when a different collider is hit. MakeHole then edits that cached array and writes
 * it back, either as a 2x2 square or as a sloped circular patch.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class TerrainDent : MonoBehaviour
{
    [Range(0.001f, 0.1f)]
    public float strenght = 1;
    [Range(1, 13)]
    public int radius = 1;
    public bool Box = false;

    public TerrainData terrainData;
    private int heightmapWidth;
    private int heightmapHeight;
    private float[,] heights;

    private string TerrainID;
    public Camera cam;

    /// <summary>
    /// Reads the whole heightmap once. Later dents edit this copy, so repeated presses keep
    /// lowering the already dented heights.
    /// </summary>
    void SetData(Terrain value)
    {
        terrainData = value.terrainData;
        heightmapHeight = terrainData.heightmapResolution;
        heightmapWidth = terrainData.heightmapResolution;
        heights = terrainData.GetHeights(0, 0, heightmapWidth, heightmapHeight);
    }

    void Update()
    {
        RaycastHit hit;
        if (Input.GetMouseButton(0) && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
        {
            if (hit.collider.GetComponent<Terrain>())
            {
                if(TerrainID != hit.collider.GetInstanceID().ToString())
                {
                    TerrainID = hit.collider.GetInstanceID().ToString();
                    SetData(hit.collider.GetComponent<Terrain>());
                }
            }
            if (hit.collider.GetComponent<Terrain>()) StartCoroutine(MakeHole(hit.point, hit.collider.transform.position));
        }
    }

    IEnumerator MakeHole(Vector3 point, Vector3 terainadjustment)
    {
        // The hit point is made relative to the terrain origin and scaled to sample indices; for
        // example, 50 units into a 100-unit terrain at resolution 513 gives index 256.
        int xPos = (int)(((point.x-terainadjustment.x) / terrainData.size.x) * (heightmapWidth - 1));
        int yPos = (int)(((point.z-terainadjustment.z) / terrainData.size.z) * (heightmapHeight - 1));


        float[,] heightMap2 = new float[1, 1];
        // newHeight is the centre sample minus strenght, so temp equals strenght up to float
        // rounding.
        float newHeight = heights[yPos, xPos];
        newHeight -= strenght;
        float temp = heights[yPos, xPos] - newHeight;

        // Box mode writes one sample per call at the centre and at the next index in x and z,
        // skipping any that fall past the far edges.
        if (Box)
        {
            for (int i = 0; i < 2 && xPos + i < heightmapWidth; i++)
            {
                for (int j = 0; j < 2 && yPos + j < heightmapHeight; j++)
                {
                    float height = newHeight;
                    heightMap2[0, 0] = height;
                    heights[yPos + j, xPos + i] = height;
                    terrainData.SetHeights(xPos + i, yPos + j, heightMap2);
                }
            }
        }
       
       else
        {
            float temp2 = temp;
            for (int j = xPos - radius; j < xPos + radius; j++)
            {
                Debug.Log(temp);
                for (int k = yPos - radius; k < yPos + radius; k++)
                {
                    if(k< yPos)
                    {
                        // temp2 starts at temp and changes by temp/radius per row: it falls before
                        // the centre row and rises after it. It is never reset between columns, so
                        // with radius 2 the first column gets offsets t/2, 0, 0, t/2 and the next
                        // column starts from t/2.
                        temp2 -= temp / radius;
                    }
                    else if (k > yPos)
                    {
                        temp2 += temp / radius;
                    }
                   // Only samples inside the heightmap and strictly inside the circle are written;
                   // the loop bounds alone cover a square that stops one short on the high side.
                   if(j >= 0 && j < heightmapWidth && k >= 0 && k < heightmapHeight && (new Vector2(xPos, yPos)- new Vector2(j, k)).sqrMagnitude < radius*radius)
                    {
                        Debug.Log(temp2);
                                                 heights[k, j] = newHeight + (temp2);
                    }
                }

                
            }
            // The whole cached array is written back in a single call, which keeps every earlier
            // edit too.
            terrainData.SetHeights(0, 0, heights);
        }

        yield return 0;
    }
}
