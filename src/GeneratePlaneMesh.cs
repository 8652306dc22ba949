/*
 * Builds a flat square grid mesh at Start, size units wide in X and Z, centered on the origin,
 * with gridSize cells per side, upward normals and UVs from 0 to 1. It assigns the mesh to the
 * MeshFilter and sends MeshRegenerated to this object's components.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
public class GeneratePlaneMesh : MonoBehaviour
{
    public float size = 1.0f;
    public int gridSize = 16;
    private MeshFilter filter;

    public Mesh mesh
    {
        get { return filter.mesh; }
    }

    void Start()
    {
        filter = GetComponent<MeshFilter>();
        filter.mesh = GenerateMesh();
        SendMessage("MeshRegenerated");
    }

    Mesh GenerateMesh()
    {
        Mesh m = new Mesh();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();

        for (int x = 0; x < gridSize + 1; x++)
        {
            for (int z = 0; z < gridSize + 1; z++)
            {
                
                // Vertex index is x*(gridSize+1)+z, which the triangle loop relies on.
                vertices.Add(new Vector3(-size * 0.5f + size * (x / (float)gridSize), 0.0f, -size * 0.5f + size * (z / (float)gridSize)));
                normals.Add(Vector3.up);
                uvs.Add(new Vector2(x / (float)gridSize, z / (float)gridSize));
            }
        }


        List<int> triangles = new List<int>();
        int vertCount = gridSize + 1;
        for (int i = 0; i < vertCount * vertCount - vertCount; i++)
        {
            // Skips the last vertex of each column, which has no z neighbour; e.g. gridSize 2
            // gives i 0 to 5, skips 2 and 5, and leaves 4 quads of two triangles.
            if ((i + 1) % vertCount == 0)
            {
                continue;
            }
            // left -> right -> up
            triangles.AddRange(new List<int>()
            {
                i + 1 + vertCount, i + vertCount, i,
                i, i + 1, i + vertCount + 1
            });
        }

        m.SetVertices(vertices);
        m.SetNormals(normals);
        m.SetUVs(0, uvs);
        m.SetTriangles(triangles, 0);
        return m;
    }
}
