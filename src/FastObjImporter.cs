/*
 * Parses the file line by line into position, UV and normal lists. Each face is turned into mesh
 * vertices and triangle indices as it is read, and identical corners share one vertex through a
 * dictionary. The vertex count is checked only after all lines are read. A Mesh is then built with
 * the file's normals or recalculated ones. The lazily created Instance holds creatingAllowed,
 * which reports the last import's outcome.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads a Wavefront .obj file into a mesh. Each distinct v/vt/vn corner becomes one mesh vertex and
/// polygons are split into a triangle fan. A file needing more vertices than a 16-bit index mesh
/// holds is refused: creatingAllowed turns false and no mesh is returned.
/// </summary>
public class FastObjImporter
{
    /// <summary>
    /// Vertex limit; a count equal to it still passes, and one more is refused.
    /// </summary>
    private const int MAX_VERTICES = 65535;

    private static FastObjImporter instance;
    public static FastObjImporter Instance
    {
        get
        {
            if (instance == null)
                instance = new FastObjImporter();
            return instance;
        }
    }

    /// <summary>
    /// Overwritten by every ImportFile call, so it describes only the latest file.
    /// </summary>
    public bool creatingAllowed = true;

    public Mesh ImportFile(string filePath)
    {
        List<Vector3> positions = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector3> meshVertices = new List<Vector3>();
        List<Vector2> meshUvs = new List<Vector2>();
        List<Vector3> meshNormals = new List<Vector3>();
        List<int> triangles = new List<int>();
        // The key holds the zero-based (position, uv, normal) indices, with uv and normal null
        // when absent. The value is the mesh vertex made for that corner.
        Dictionary<(int, int?, int?), int> corners = new Dictionary<(int, int?, int?), int>();

        foreach (string rawLine in File.ReadAllLines(filePath))
        {
            // Splits on spaces and tabs with empties removed, so repeated or leading whitespace
            // does not shift the fields.
            string[] parts = rawLine.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            // Lines with any other keyword, comments included, match no case and are skipped.
            switch (parts[0])
            {
                case "v":
                    positions.Add(new Vector3(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])));
                    break;
                case "vt":
                    uvs.Add(new Vector2(ParseFloat(parts[1]), ParseFloat(parts[2])));
                    break;
                case "vn":
                    normals.Add(new Vector3(ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3])));
                    break;
                case "f":
                    int[] face = new int[parts.Length - 1];
                    for (int i = 1; i < parts.Length; i++)
                    {
                        string[] ids = parts[i].Split('/');
                        // For example, "5/2/3" gives (4, 1, 2), "5//3" gives (4, null, 2) and "5"
                        // gives (4, null, null). Negative indices are resolved against the counts
                        // read so far.
                        var corner = (ObjIndex(ids[0], positions.Count), ids.Length > 1 && ids[1].Length > 0 ? ObjIndex(ids[1], uvs.Count) : (int?)null, ids.Length > 2 && ids[2].Length > 0 ? ObjIndex(ids[2], normals.Count) : (int?)null);
                        if (!corners.TryGetValue(corner, out int index))
                        {
                            index = meshVertices.Count;
                            meshVertices.Add(positions[corner.Item1]);
                            // A missing UV or normal is stored as zero, so all three mesh lists
                            // stay the same length.
                            meshUvs.Add(corner.Item2.HasValue ? uvs[corner.Item2.Value] : Vector2.zero);
                            meshNormals.Add(corner.Item3.HasValue ? normals[corner.Item3.Value] : Vector3.zero);
                            corners.Add(corner, index);
                        }
                        face[i - 1] = index;
                    }
                    // Fans out from the first corner: a quad a,b,c,d gives triangles (a,b,c) and
                    // (a,c,d). Faces with fewer than three corners add none.
                    for (int i = 1; i + 1 < face.Length; i++)
                    {
                        triangles.Add(face[0]);
                        triangles.Add(face[i]);
                        triangles.Add(face[i + 1]);
                    }
                    break;
            }
        }

        // Checked after parsing, so an oversized file is read in full before it is refused.
        creatingAllowed = meshVertices.Count <= MAX_VERTICES;
        if (!creatingAllowed)
            return null;

        Mesh mesh = new Mesh();
        mesh.name = Path.GetFileNameWithoutExtension(filePath);
        mesh.SetVertices(meshVertices);
        mesh.SetUVs(0, meshUvs);
        mesh.SetTriangles(triangles, 0);
        // If the file had any normals they are used as given, and corners without one keep zero.
        // With no normals at all, Unity computes them from the triangles.
        if (normals.Count > 0)
            mesh.SetNormals(meshNormals);
        else
            mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    // .obj indices start at 1; negative ones count back from the last element read so far.
    private static int ObjIndex(string id, int count)
    {
        int index = int.Parse(id, CultureInfo.InvariantCulture);
        // For example, with 5 positions read, "-1" gives 4 (the last one) and "3" gives 2.
        return index < 0 ? count + index : index - 1;
    }

    private static float ParseFloat(string value)
    {
        return float.Parse(value, CultureInfo.InvariantCulture);
    }
}
