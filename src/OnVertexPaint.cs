/*
 * Each frame this casts a ray along the object's forward axis. Where it hits a MeshCollider, it
 * shifts the vertex colours of the struck triangle, pushes its vertices along the hit normal, or
 * both. In multi-triangle mode, a ring of eight extra rays finds nearby triangles of the same mesh
 * and lists some of their vertices in vertexPaintParameters with a weight, so those neighbours
 * change by a fraction of the main rate. Every mesh touched is recorded in modMeshes, with a copy
 * of its first vertices at the same position in modMeshesVert; the height limit measures against
 * that copy and OnDestroy writes it back. clear and allPaint fill the colour array that painting
 * expects with one value.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component placed on the object that acts as the brush; its position and forward axis aim every
/// ray, and edits go to shared meshes, so every object using such a mesh sees them.
/// </summary>
public class OnVertexPaint : MonoBehaviour
{
    /// <summary>
    /// Number of ring rays; the ring loop steps 45 degrees per ray, so eight rays close one full
    /// circle.
    /// </summary>
    int raycastNumber = 8;
    /// <summary>
    /// Distance of each ring ray's start from the object's position, laid out in the plane of its
    /// right and up axes.
    /// </summary>
    public float raycastRadiusFromPivot = 0.25f;
    /// <summary>
    /// Maximum hit distance for the centre ray and for every ring ray.
    /// </summary>
    public float rayLenght = 10f;
    /// <summary>
    /// Weight for the vertex opposite a shared edge; it scales colour and height speeds, so 0.5
    /// moves that vertex half as fast as the hit triangle.
    /// </summary>
    public float paramTo2VertexTriangle = 0.5f;
    /// <summary>
    /// Weight for the two free vertices of a triangle that touches the hit triangle at a single
    /// vertex.
    /// </summary>
    public float paramTo1VertexTriangle = 0.33f;
    /// <summary>
    /// Object whose mesh clear and allPaint recolour; Update does not read it and edits whatever
    /// mesh the rays hit.
    /// </summary>
    public GameObject targetMesh;
    /// <summary>
    /// When true, edited vertices move along the world-space hit normal each frame.
    /// </summary>
    public bool modHeight = false;
    public bool modColor = true;
    /// <summary>
    /// World units added along the hit normal per frame; at 0.01 and 60 frames a second a vertex
    /// rises 0.6 units per second unless limitHeight caps it.
    /// </summary>
    public float heightSpeed = 0.01f;
    /// <summary>
    /// Per-frame change to the red channel, clamped to 0..1; zero skips the channel. From the red
    /// that clear writes, -0.01 reaches 0 after 100 frames.
    /// </summary>
    public float modColorRSpeed = -0.01f;
    /// <summary>
    /// Green and blue work like red, each channel applied in its own pass.
    /// </summary>
    public float modColorGSpeed = -0.01f;
    public float modColorBSpeed = -0.01f;
    /// <summary>
    /// Update does nothing at all unless this is true.
    /// </summary>
    public bool triangleMode = true;
    /// <summary>
    /// 1 edits only the hit triangle; a larger value also edits up to triangleNumber - 1 neighbour
    /// vertices, so 4 allows three extra vertices.
    /// </summary>
    [SerializeField]
    [Range(1, 13)]
    public int triangleNumber = 1;
    [SerializeField]
    [Range(1, 2)]
    public int vertexNumber = 2;
    /// <summary>
    /// Layers the rays can hit; only hits on a MeshCollider that has a sharedMesh are edited.
    /// </summary>
    public LayerMask collidingLayerMask;
    /// <summary>
    /// Caps how far each vertex may drift from its first-recorded position, in the mesh's local
    /// units, with limitHeightValue as the radius.
    /// </summary>
    public bool limitHeight = false;
    public float limitHeightValue = 1f;
    /// <summary>
    /// Draws the rays, and in single-triangle mode the hit triangle's outline, in the Scene view.
    /// </summary>
    public bool debug = false;

    /// <summary>
    /// One neighbour vertex to edit this frame: its index in the mesh vertex array and the weight
    /// that scales colour and height speeds for it.
    /// </summary>
    [System.Serializable]
    public class VertexPaintParameters
    {
        public int index;
        public float modyficator;

        public VertexPaintParameters(int index, float modyficator)
        {
            this.index = index;
            this.modyficator = modyficator;
        }
    }

    /// <summary>
    /// Rebuilt each frame in multi-triangle mode; each vertex index appears at most once, because
    /// every add is checked first.
    /// </summary>
    public List<VertexPaintParameters> vertexPaintParameters = new List<VertexPaintParameters>();
    /// <summary>
    /// Meshes edited so far, each added once on its first hit; position i pairs with
    /// modMeshesVert[i].
    /// </summary>
    public List<Mesh> modMeshes = new List<Mesh>();
    /// <summary>
    /// Vertex arrays as they were when each mesh was first hit; mesh.vertices returns a copy, so
    /// later edits leave these unchanged.
    /// </summary>
    public List<Vector3[]> modMeshesVert = new List<Vector3[]>();

    /// <summary>
    /// Linear search by vertex index, so that no vertex gets the weighted change twice in one
    /// frame.
    /// </summary>
    public bool vertexPaintParametersContains(int index)
    {
        foreach (VertexPaintParameters c in vertexPaintParameters)
        {
            if (c.index == index)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Writes the first-recorded vertices back into each edited shared mesh so height changes do
    /// not outlive this component; vertex colours are not restored.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < modMeshes.Count; i++)
        {
            modMeshes[i].vertices = modMeshesVert[i];
            // Bounds, normals and tangents are recomputed so culling and lighting match the
            // restored shape.
            modMeshes[i].RecalculateBounds();
            modMeshes[i].RecalculateNormals();
            modMeshes[i].RecalculateTangents();
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Both modes cast the centre ray first and return early unless it hits a MeshCollider with
        // a mesh; they differ in whether neighbour vertices are gathered and weighted.
        if (triangleMode)
        {
            if (triangleNumber == 1)
            {
                if (debug)
                    Debug.DrawRay(transform.position, transform.forward, Color.red);

                RaycastHit hit;
                // One ray from the object's position along its forward axis picks the triangle to
                // edit.
                if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, rayLenght, collidingLayerMask))
                {
                    MeshCollider meshCollider = hit.collider as MeshCollider;
                    if (meshCollider == null || meshCollider.sharedMesh == null)
                        return;

                    Mesh mesh = meshCollider.sharedMesh;
                    // A local copy of the vertices; edits land here and reach the mesh only when
                    // it is assigned back below.
                    Vector3[] vertices = mesh.vertices;

                    // Records the mesh and its untouched vertices on first hit; the height limit
                    // and OnDestroy both depend on this entry.
                    if (!modMeshes.Contains(mesh))
                    {
                        modMeshes.Add(mesh);
                        modMeshesVert.Add(mesh.vertices);
                    }
                    // Triangle t uses the vertex indices tris[3t], tris[3t+1] and tris[3t+2],
                    // which is how every later lookup finds the hit triangle's corners.
                    int[] tris = mesh.triangles;

                    if (debug)
                    {
                        // Corners are in the mesh's local space, so they are moved to world space
                        // before drawing.
                        Vector3 p0 = vertices[tris[hit.triangleIndex * 3 + 0]];
                        Vector3 p1 = vertices[tris[hit.triangleIndex * 3 + 1]];
                        Vector3 p2 = vertices[tris[hit.triangleIndex * 3 + 2]];
                        Transform hitTransform = hit.collider.transform;
                        p0 = hitTransform.TransformPoint(p0);
                        p1 = hitTransform.TransformPoint(p1);
                        p2 = hitTransform.TransformPoint(p2);
                        Debug.DrawLine(p0, p1);
                        Debug.DrawLine(p1, p2);
                        Debug.DrawLine(p2, p0);
                    }
                    if (modColor)
                    {
                        // colors must hold one entry per vertex, as written by clear or allPaint,
                        // for the indexed writes below.
                        var colors = mesh.colors;

                        // Each channel adds its speed to the three hit vertices and clamps to
                        // 0..1; with red at 0.2 and speed -0.01 it becomes 0.19 this frame.
                        if(modColorRSpeed != 0.0f)
                            for (int i = 0; i < 3; i++)
                                colors[tris[hit.triangleIndex * 3 + i]] = new Color((Mathf.Clamp(colors[tris[hit.triangleIndex * 3 + i]].r + modColorRSpeed, 0f, 1f)), colors[tris[hit.triangleIndex * 3 + i]].g, colors[tris[hit.triangleIndex * 3 + i]].b);

                        if(modColorGSpeed != 0.0f)
                            for (int i = 0; i < 3; i++)
                                colors[tris[hit.triangleIndex * 3 + i]] = new Color(colors[tris[hit.triangleIndex * 3 + i]].r, (Mathf.Clamp(colors[tris[hit.triangleIndex * 3 + i]].g + modColorGSpeed, 0f, 1f)), colors[tris[hit.triangleIndex * 3 + i]].b);

                        if(modColorBSpeed != 0.0f)
                            for (int i = 0; i < 3; i++)
                                colors[tris[hit.triangleIndex * 3 + i]] = new Color(colors[tris[hit.triangleIndex * 3 + i]].r, colors[tris[hit.triangleIndex * 3 + i]].g, (Mathf.Clamp(colors[tris[hit.triangleIndex * 3 + i]].b + modColorBSpeed, 0f, 1f)));
                        
                        // The edited copy is assigned back, since changing the array alone leaves
                        // the mesh as it was.
                        mesh.colors = colors;
                    }

                    if (modHeight)
                    {
                        if (!limitHeight)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                // The vertex goes to world space, moves along the world hit normal
                                // and returns to local space, so the step is heightSpeed world
                                // units whatever the object's scale or rotation.
                                Vector3 temp = meshCollider.transform.TransformPoint(vertices[tris[hit.triangleIndex * 3 + i]]);
                                temp += hit.normal * heightSpeed;
                                vertices[tris[hit.triangleIndex * 3 + i]] = meshCollider.transform.InverseTransformPoint(temp);
                            }
                        }
                        else
                        {
                            int index = -1;
                            // Finds this mesh's slot in the parallel lists; it is present because
                            // the mesh was added above, this frame or earlier.
                            for (int i = 0; i < modMeshes.Count; i++)
                            {
                                if (modMeshes[i] == mesh)
                                {
                                    index = i;
                                    break;
                                }
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                Vector3 temp = meshCollider.transform.TransformPoint(vertices[tris[hit.triangleIndex * 3 + i]]);
                                temp += hit.normal * heightSpeed;
                                temp = meshCollider.transform.InverseTransformPoint(temp);
                                // Offset of the new position from the first-recorded one, in local
                                // space.
                                Vector3 limitTemp = temp - modMeshesVert[index][tris[hit.triangleIndex * 3 + i]];
                                // An offset longer than the limit is shortened to the limit in the
                                // same direction: with limitHeightValue 1 and an offset of length
                                // 1.2 the vertex lands 1 unit from its original place.
                                if (limitTemp.magnitude > limitHeightValue)
                                    vertices[tris[hit.triangleIndex * 3 + i]] = modMeshesVert[index][tris[hit.triangleIndex * 3 + i]] + limitTemp.normalized * limitHeightValue;
                                else
                                    vertices[tris[hit.triangleIndex * 3 + i]] = temp;
                            }
                        }
                        // Vertices are written back and the derived data recomputed so shading
                        // follows the new shape.
                        mesh.vertices = vertices;
                        mesh.RecalculateBounds();
                        mesh.RecalculateNormals();
                        mesh.RecalculateTangents();
                        // Toggling the collider makes it take up the edited vertices, so later
                        // rays meet the raised surface.
                        meshCollider.enabled = false;
                        meshCollider.enabled = true;
                    }
                }
            }
            else
            {
                // Same centre ray as single-triangle mode; its triangle gets the full rate, and
                // the ring hits supply the neighbours.
                RaycastHit hit;
                if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, rayLenght, collidingLayerMask))
                {
                    MeshCollider meshCollider = hit.collider as MeshCollider;
                    if (meshCollider == null || meshCollider.sharedMesh == null)
                        return;

                    Mesh mesh = meshCollider.sharedMesh;
                    Vector3[] vertices = mesh.vertices;

                    if (!modMeshes.Contains(mesh))
                    {
                        modMeshes.Add(mesh);
                        modMeshesVert.Add(mesh.vertices);
                    }
                    int[] tris = mesh.triangles;

                    // Hits from the ring rays, filtered below to other triangles of the same mesh.
                    List<RaycastHit> triangleArray = new List<RaycastHit>();
                    // The object itself is moved to each ring point and put back after the loop,
                    // so the ring follows its orientation.
                    Vector3 origPos = transform.position;
                    for (int i = 0; i < raycastNumber; i++)
                    {
                        transform.position = origPos;
                        // Ray i starts at angle i * 45 degrees on a circle of radius
                        // raycastRadiusFromPivot; for i = 1 and radius 0.25 that is about 0.177
                        // along right and 0.177 along up.
                        transform.localPosition += transform.right.normalized * raycastRadiusFromPivot * Mathf.Cos(Mathf.Deg2Rad * i * 45) + transform.up.normalized * raycastRadiusFromPivot * Mathf.Sin(Mathf.Deg2Rad * i * 45);
                        Ray ray = new Ray(transform.position, transform.forward);
                        if (debug)
                            Debug.DrawRay(transform.position, transform.forward * 10, Color.red);

                        RaycastHit hitd;
                        if (Physics.Raycast(ray, out hitd, rayLenght, collidingLayerMask))
                        {
                            triangleArray.Add(hitd);
                        }
                    }
                    // Restores the position so ring offsets do not accumulate across frames.
                    transform.position = origPos;

                    // Neighbour selection starts over each frame from the current ring hits.
                    vertexPaintParameters.Clear();
                    // First pass: a triangle sharing an edge with the hit triangle contributes its
                    // one vertex off that edge.
                    for (int iii = 0; iii < triangleArray.Count; iii++)
                    {
                        MeshCollider meshColliderd = triangleArray[iii].collider as MeshCollider;
                        // Hits on other colliders or meshes are dropped; decrementing iii keeps
                        // the loop on the item that slid into this slot.
                        if (meshColliderd == null || meshColliderd.sharedMesh == null || meshColliderd.sharedMesh != mesh)
                        {
                            triangleArray.RemoveAt(iii--);
                            continue;
                        }
                        else if (tris[hit.triangleIndex * 3 + 0] == tris[triangleArray[iii].triangleIndex * 3 + 0] && tris[hit.triangleIndex * 3 + 1] == tris[triangleArray[iii].triangleIndex * 3 + 1] && tris[hit.triangleIndex * 3 + 2] == tris[triangleArray[iii].triangleIndex * 3 + 2])
                        {
                            // A ring ray that struck the hit triangle itself (same three indices
                            // in the same order) is dropped as well.
                            triangleArray.RemoveAt(iii--);
                            continue;
                        }

                        //if two edge constains inidces

                        List<int> indicesInRow = new List<int>();
                        for (int i = 0; i < 3; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                // j records where in the candidate each hit-triangle vertex
                                // appears; two matches mean a shared edge.
                                if (tris[hit.triangleIndex * 3 + i] == tris[triangleArray[iii].triangleIndex * 3 + j])
                                {
                                    indicesInRow.Add(j);
                                    if (indicesInRow.Count == 2)
                                    {
                                        // The candidate position missing from the two matches is
                                        // the vertex opposite the shared edge; for matches at 0
                                        // and 2 it is position 1.
                                        if (!indicesInRow.Contains(0))
                                        {
                                            // Skips a vertex already listed, as when two ring rays
                                            // strike the same neighbour.
                                            if (vertexPaintParametersContains(tris[triangleArray[iii].triangleIndex * 3 + 0]))
                                                break;                                            
                                            vertexPaintParameters.Add(new VertexPaintParameters(tris[triangleArray[iii].triangleIndex * 3 + 0], paramTo2VertexTriangle));
                                            break;
                                        }
                                        else if (!indicesInRow.Contains(1))
                                        {
                                            if (vertexPaintParametersContains(tris[triangleArray[iii].triangleIndex * 3 + 1]))
                                                break;
                                            vertexPaintParameters.Add(new VertexPaintParameters(tris[triangleArray[iii].triangleIndex * 3 + 1], paramTo2VertexTriangle));
                                            break;
                                        }
                                        else
                                        {
                                            if (vertexPaintParametersContains(tris[triangleArray[iii].triangleIndex * 3 + 2]))
                                                break;
                                            vertexPaintParameters.Add(new VertexPaintParameters(tris[triangleArray[iii].triangleIndex * 3 + 2], paramTo2VertexTriangle));
                                            break;
                                        }
                                    }
                                }
                            }
                            //break after find
                            if (indicesInRow.Count == 2)
                            {
                                // Stops scanning this candidate once its shared edge has been
                                // handled.
                                break;
                            }
                        }
                        //break after during count
                        if (((vertexPaintParameters.Count == triangleNumber - 1) || vertexPaintParameters.Count == 2))
                        {
                            // Ends the first pass when the budget is filled or two edge vertices
                            // are listed; with triangleNumber 2, one vertex is enough.
                            break;
                        }
                    }
                    // The second pass runs only when the budget is still open, reusing the ring
                    // hits left after filtering.
                    if (vertexPaintParameters.Count < (triangleNumber - 1))
                    {
                        for (int iii = 0; iii < triangleArray.Count; iii++)
                        {
                            MeshCollider meshColliderd = triangleArray[iii].collider as MeshCollider;
                            if (meshColliderd == null || meshColliderd.sharedMesh == null || meshColliderd.sharedMesh != mesh)
                            {
                                triangleArray.RemoveAt(iii--);
                                continue;
                            }
                            else if (tris[hit.triangleIndex * 3 + 0] == tris[triangleArray[iii].triangleIndex * 3 + 0] && tris[hit.triangleIndex * 3 + 1] == tris[triangleArray[iii].triangleIndex * 3 + 1] && tris[hit.triangleIndex * 3 + 2] == tris[triangleArray[iii].triangleIndex * 3 + 2])
                            {
                                triangleArray.RemoveAt(iii--);
                                continue;
                            }

                            // Only the first shared vertex matters here; the candidate's other two
                            // positions are listed with paramTo1VertexTriangle.
                            List<int> indicesInRow = new List<int>();
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    if (tris[hit.triangleIndex * 3 + i] == tris[triangleArray[iii].triangleIndex * 3 + j])
                                    {
                                        indicesInRow.Add(j);
                                        if (indicesInRow.Count == 1)
                                        {
                                            // Each candidate position other than the matched j is
                                            // added unless already listed; when j is 2 the break
                                            // skips position 2.
                                            if (!indicesInRow.Contains(0))
                                            {
                                                if (!vertexPaintParametersContains(tris[triangleArray[iii].triangleIndex * 3]))
                                                    vertexPaintParameters.Add(new VertexPaintParameters(tris[triangleArray[iii].triangleIndex * 3 + 0], paramTo1VertexTriangle));
                                            }
                                            if (!indicesInRow.Contains(1))
                                            {
                                                if (!vertexPaintParametersContains(tris[triangleArray[iii].triangleIndex * 3 + 1]))
                                                    vertexPaintParameters.Add(new VertexPaintParameters(tris[triangleArray[iii].triangleIndex * 3 + 1], paramTo1VertexTriangle));
                                            }
                                            if (indicesInRow.Contains(2))
                                            {
                                                break;
                                            }
                                            if (vertexPaintParametersContains(tris[triangleArray[iii].triangleIndex * 3 + 2]))
                                                break;
                                            vertexPaintParameters.Add(new VertexPaintParameters(tris[triangleArray[iii].triangleIndex * 3 + 2], paramTo1VertexTriangle));
                                            break;
                                        }
                                    }
                                }
                                //break after find
                                if (indicesInRow.Count == 1)
                                {
                                    break;
                                }
                            }
                            //break after during count
                            if (vertexPaintParameters.Count == (triangleNumber - 1))
                            {
                                // Ends the pass once the count equals triangleNumber - 1; one
                                // candidate can add two vertices at once.
                                break;
                            }
                        }
                    }

                    // The hit triangle changes at full speed and each listed vertex at speed times
                    // its weight: with speed -0.01 and weight 0.5 a neighbour loses 0.005 per
                    // frame.
                    if (modColor)
                    {
                        var colors = mesh.colors;

                        if (modColorRSpeed != 0.0f)
                        {
                            for (int i = 0; i < 3; i++)
                                colors[tris[hit.triangleIndex * 3 + i]] = new Color((Mathf.Clamp(colors[tris[hit.triangleIndex * 3 + i]].r + modColorRSpeed, 0f, 1f)), colors[tris[hit.triangleIndex * 3 + i]].g, colors[tris[hit.triangleIndex * 3 + i]].b);
                            for (int i = 0; i < vertexPaintParameters.Count; i++)
                                colors[vertexPaintParameters[i].index] = new Color((Mathf.Clamp(colors[vertexPaintParameters[i].index].r + modColorRSpeed * vertexPaintParameters[i].modyficator, 0f, 1f)), colors[vertexPaintParameters[i].index].g, colors[vertexPaintParameters[i].index].b);
                        }
                        if (modColorGSpeed != 0.0f)
                        {
                            for (int i = 0; i < 3; i++)
                                colors[tris[hit.triangleIndex * 3 + i]] = new Color(colors[tris[hit.triangleIndex * 3 + i]].r, (Mathf.Clamp(colors[tris[hit.triangleIndex * 3 + i]].g + modColorGSpeed, 0f, 1f)), colors[tris[hit.triangleIndex * 3 + i]].b);
                            for (int i = 0; i < vertexPaintParameters.Count; i++)
                                colors[vertexPaintParameters[i].index] = new Color(colors[vertexPaintParameters[i].index].r, (Mathf.Clamp(colors[vertexPaintParameters[i].index].g + modColorGSpeed * vertexPaintParameters[i].modyficator, 0f, 1f)), colors[vertexPaintParameters[i].index].b);
                        }
                        if (modColorBSpeed != 0.0f)
                        {
                            for (int i = 0; i < 3; i++)
                                colors[tris[hit.triangleIndex * 3 + i]] = new Color(colors[tris[hit.triangleIndex * 3 + i]].r, colors[tris[hit.triangleIndex * 3 + i]].g, (Mathf.Clamp(colors[tris[hit.triangleIndex * 3 + i]].b + modColorBSpeed, 0f, 1f)));
                            for (int i = 0; i < vertexPaintParameters.Count; i++)
                                colors[vertexPaintParameters[i].index] = new Color(colors[vertexPaintParameters[i].index].r, colors[vertexPaintParameters[i].index].g, (Mathf.Clamp(colors[vertexPaintParameters[i].index].b + modColorBSpeed * vertexPaintParameters[i].modyficator, 0f, 1f)));
                        }
                        mesh.colors = colors;
                    }

                    if (modHeight)
                    {
                        if (!limitHeight)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                Vector3 temp = meshCollider.transform.TransformPoint(vertices[tris[hit.triangleIndex * 3 + i]]);
                                temp += hit.normal * heightSpeed;
                                vertices[tris[hit.triangleIndex * 3 + i]] = meshCollider.transform.InverseTransformPoint(temp);
                            }

                            // Neighbours move along the same hit normal scaled by their weight, so
                            // with weight 0.33 and heightSpeed 0.01 a vertex rises 0.0033 units.
                            for (int i = 0; i < vertexPaintParameters.Count; i++)
                            {
                                Vector3 tempArray = meshCollider.transform.TransformPoint(vertices[vertexPaintParameters[i].index]);
                                tempArray += hit.normal * heightSpeed * vertexPaintParameters[i].modyficator;
                                vertices[vertexPaintParameters[i].index] = meshCollider.transform.InverseTransformPoint(tempArray);
                            }
                        }
                        else
                        {
                            int index = -1;
                            for (int i = 0; i < modMeshes.Count; i++)
                            {
                                if (modMeshes[i] == mesh)
                                {
                                    index = i;
                                    break;
                                }
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                Vector3 temp = meshCollider.transform.TransformPoint(vertices[tris[hit.triangleIndex * 3 + i]]);
                                temp += hit.normal * heightSpeed;
                                temp = meshCollider.transform.InverseTransformPoint(temp);
                                Vector3 limitTemp = temp - modMeshesVert[index][tris[hit.triangleIndex * 3 + i]];
                                if (limitTemp.magnitude > limitHeightValue)
                                    vertices[tris[hit.triangleIndex * 3 + i]] = modMeshesVert[index][tris[hit.triangleIndex * 3 + i]] + limitTemp.normalized * limitHeightValue;
                                else
                                    vertices[tris[hit.triangleIndex * 3 + i]] = temp;
                            }

                            // Neighbour offsets are capped against their first-recorded positions
                            // in the same way as the hit triangle's.
                            for (int i = 0; i < vertexPaintParameters.Count; i++)
                            {
                                Vector3 tempArray = meshCollider.transform.TransformPoint(vertices[vertexPaintParameters[i].index]);
                                tempArray += hit.normal * heightSpeed * vertexPaintParameters[i].modyficator;
                                tempArray = meshCollider.transform.InverseTransformPoint(tempArray);
                                Vector3 limitTemp = tempArray - modMeshesVert[index][vertexPaintParameters[i].index];
                                if (limitTemp.magnitude > limitHeightValue)
                                    vertices[vertexPaintParameters[i].index] = modMeshesVert[index][vertexPaintParameters[i].index] + limitTemp.normalized * limitHeightValue;
                                else
                                    vertices[vertexPaintParameters[i].index] = tempArray;
                            }
                        }


                        mesh.vertices = vertices;
                        mesh.RecalculateBounds();
                        mesh.RecalculateNormals();
                        mesh.RecalculateTangents();
                        // As in single-triangle mode, the collider is toggled so later rays meet
                        // the edited surface.
                        meshCollider.enabled = false;
                        meshCollider.enabled = true;
                    }
                }

            }
        }
    }

    [ContextMenu("Clear")]
    public void clear(){
        // Reads the mesh from the target's MeshCollider, the same mesh Update paints when rays hit
        // that collider.
        Mesh mesh =  targetMesh.GetComponent<MeshCollider>().sharedMesh;
        // Only the vertex count is used, to size one colour per vertex.
        var colors = mesh.vertices;
        Color[] newColors = new Color[colors.Length];
        for(int i = 0; i <  colors.Length; i++){
            // Red is the starting value; a negative red speed lowers it toward zero where the rays
            // pass.
            newColors[i] = Color.red;
        }
        // Assigning replaces any colours already on the shared mesh.
        mesh.colors = newColors;
    }

    /// <summary>
    /// Sets every vertex colour of the renderer's sharedMesh to black. Where the collider shares
    /// that mesh, Update edits these colours and the renderer shows the edits.
    /// </summary>
    [ContextMenu("allPaint")]
    public void allPaint(){
        // Reads the MeshFilter's mesh rather than the collider's; since black is already at the
        // clamp floor, only positive speeds leave a visible mark.
        var meshf = targetMesh.GetComponent<MeshFilter>();
        Mesh mesh = meshf.sharedMesh;
        var colors = mesh.vertices;
        Color[] newColors = new Color[colors.Length];
        for(int i = 0; i <  colors.Length; i++){
            newColors[i] = Color.black;
        }
        mesh.colors = newColors;
    }
}
