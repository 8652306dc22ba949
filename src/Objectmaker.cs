/*
 * Drives a Unity model-import UI. It loads OBJ meshes from StreamingAssets into new GameObjects,
 * places them, rejects oversized ones, and fills the model's Standard-shader material slots from
 * image files picked in the UI. Every model is built by loadAndDisplayMesh, which tags it
 * "Import". Scaling, texturing and the clearing loop in Create_Object_viaButton all find the model
 * again through that tag rather than by holding a reference. The new object's name and
 * ApplyTexture's model folder come from the label of a UI object named "butt(Clone)", so that
 * object must be active before loading or texturing. The remaining methods switch panels on and
 * off, and build or clear lists of file buttons cloned from buttonTemplate.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class Objectmaker : MonoBehaviour
{
    /// <summary>
    /// Shown when a loaded mesh is over the index limit and hidden after any checked load that
    /// stays within it; Create_Example_Object_viaButton leaves it as it is.
    /// </summary>
    public GameObject error;
    /// <summary>
    /// One panel per material slot; the show*List methods switch between these seven so that at
    /// most one is open, while exampleList is handled on its own.
    /// </summary>
    public GameObject mainTextureList;
    public GameObject normalMapList;
    public GameObject metallicList;
    public GameObject heightmapList;
    public GameObject occlusionList;
    public GameObject detailMaskList;
    public GameObject secondMapList;
    public GameObject exampleList;

    /// <summary>
    /// Hidden prototype for file buttons; clones are activated and placed under its parent, so they
    /// appear in the same container as the template.
    /// </summary>
    public GameObject buttonTemplate;

    /// <summary>
    /// ShowFolderWithObject and ShowList swap these two, so only one of the two views is visible at
    /// a time.
    /// </summary>
    public GameObject FolderBackground;
    public GameObject Background;
    public GameObject Importermenu;

    [SerializeField] GameObject[] buttons;

    public void ShowImporterGUI()
    {
        Importermenu.SetActive(true);
    }

    public void CloseImporterGUI()
    {
        Importermenu.SetActive(false);
    }

    public void Scale_Object(string newScale)
    {
        // float.Parse uses the current culture and throws FormatException for text that is not a
        // number; "2" scales the model to (2, 2, 2), a uniform scale.
        float newScaleParsed = float.Parse(newScale);
        // Only one Import-tagged object is scaled; with none in the scene this returns null and
        // the next line throws.
        GameObject mesh = GameObject.FindGameObjectWithTag("Import");


        Transform transform = mesh.transform;

        transform.localScale = new Vector3(newScaleParsed, newScaleParsed, newScaleParsed);
    }

    /// <summary>
    /// Loads a model from StreamingAssets, where CallExplorer copies the imports, places it at
    /// (0, 0, 12) and applies the triangle limit.
    /// </summary>
    public void Create_Object(string objectName)
    {
        string objectnameCopied = string.Copy(objectName);
        string path = Path.Combine(Application.streamingAssetsPath, objectnameCopied);

        GameObject myMesh = loadAndDisplayMesh(path);

        float posX = 0;
        float posY = 0;
        float posZ = 12f;

         // Fixed spot in front of the scene origin; the same model name always lands at the same
         // place.
         myMesh.transform.position = new Vector3(posX, posY, posZ);

        Quaternion quart = new Quaternion();
        // Quaternion.Set writes the raw x, y, z, w components, so these numbers are not Euler
        // angles in degrees.
        quart.Set(45f, 45f, 0, 135f);
        myMesh.transform.rotation = quart;

        // triangles stores three vertex indices per triangle, so more than 100000 entries means
        // more than about 33333 triangles; such a model is destroyed right after being built and
        // the error panel is shown.
        if (myMesh.GetComponent<MeshFilter>().mesh.triangles.Length > 100000)
        {
            error.SetActive(true);
            Destroy(myMesh);
        }
        else
        {
            error.SetActive(false);
        }
    }

    public void Create_Object_viaButton(string objectName)
    {
        // Removes every earlier import so the new model is the only one left; Destroy takes effect
        // at the end of the frame.
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Import"))
        {
            Destroy(obj);
        }

        // The file name is the first Text found on this object or its children, so this script has
        // to sit on a labelled button.
        string filename = GetComponentInChildren<Text>().text;

        // "chair.obj" gives the folder "chair" and the file "chair/chair.obj" under
        // StreamingAssets.
        string filenameReduced = Path.GetFileNameWithoutExtension(filename);
        string folderpath = Path.Combine(Application.streamingAssetsPath, filenameReduced);
        string objpath = Path.Combine(folderpath, filename);

        print(objpath);
        // The two branches differ only in which path is loaded and which fixed scene position is
        // used; both apply the same index limit.
        if (Directory.Exists(folderpath))
        {
            GameObject myMesh = loadAndDisplayMesh(objpath);
            float posX = -48.92f;
            float posY = 201.16f;
            float posZ = 2730.06f;

            myMesh.transform.position = new Vector3(posX, posY, posZ);

            // Same limit as Create_Object: more than 100000 index entries destroys the model and
            // shows the error panel.
            if (myMesh.GetComponent<MeshFilter>().mesh.triangles.Length > 100000)
            {
                error.SetActive(true);
                Destroy(myMesh);
            }
            else
            {
                error.SetActive(false);
            }
        }
        else
        {
            // A model without its own folder is read straight from StreamingAssets.
            string lonelyObjPath = Path.Combine(Application.streamingAssetsPath, filename);
            GameObject myMesh = loadAndDisplayMesh(lonelyObjPath);
            float posX = -47.601f;
            float posY = 199.713f;
            float posZ = 2726.372f;

            myMesh.transform.position = new Vector3(posX, posY, posZ);
            if (myMesh.GetComponent<MeshFilter>().mesh.triangles.Length > 100000)
            {
                error.SetActive(true);
                Destroy(myMesh);
            }
            else
            {
                error.SetActive(false);
            }
        }
    }

    public void Create_Example_Object_viaButton(string objectName)
    {
        // Builds the StreamingAssets path from Application.dataPath; "crate.obj" loads
        // <dataPath>/StreamingAssets/crate.obj.
        string TempPath = Path.Combine(Application.dataPath, "StreamingAssets");

        string filename = GetComponentInChildren<Text>().text;
        string filenameReduced = Path.GetFileNameWithoutExtension(filename);

        string path = Path.Combine(TempPath, filename);

        // Looks in Resources for a material named after the file without its extension, so
        // "crate.obj" looks for "crate"; the as-cast yields null when no such material exists.
        Material mat = Resources.Load(filenameReduced, typeof(Material)) as Material;

        // No Import clearing and no index limit here, so this model is added beside any models
        // already in the scene.
        GameObject myMesh = loadAndDisplayMesh(path);

        float posX = 0;
        float posY = -10;
        float posZ = 50;

        myMesh.transform.position = new Vector3(posX, posY, posZ);

        // Replaces the Standard material that loadAndDisplayMesh attached with the one from
        // Resources.
        myMesh.GetComponent<Renderer>().material = mat;
    }

    public void ApplyTextureButton()
    {
        // Runs as a coroutine because each texture load yields until its WWW request finishes.
        StartCoroutine(ApplyTexture());
    }

    IEnumerator ApplyTexture()
    {
        // The model file name comes from the "butt(Clone)" label and the texture file name from
        // the "Texture(Clone)" label; GameObject.Find returns only active objects, so if either is
        // missing this throws NullReferenceException.
        string mapRef = GameObject.Find("butt(Clone)").GetComponentInChildren<Text>().text;
        string textureRef = GameObject.Find("Texture(Clone)").GetComponentInChildren<Text>().text;

        //delete .obj
        string objectnameReduced = mapRef.Remove(mapRef.Length - 4);

        // The texture is looked up in the model's folder when that folder exists, otherwise in
        // StreamingAssets through texturepath1.
        string folderpath = Path.Combine(Application.streamingAssetsPath, objectnameReduced);

        string texturepath = "file://" + Path.Combine(folderpath, textureRef);
        string texturepath1 = "file://" + Path.Combine(Application.streamingAssetsPath, textureRef);
        print(texturepath1);

        // Textures go onto one Import-tagged model; with none present the next line throws.
        GameObject myMesh = GameObject.FindGameObjectWithTag("Import");
        Renderer m_Renderer = myMesh.GetComponent<Renderer>();
        // The Standard shader samples normal and metallic maps only when these keywords are on.
        // The normal map keyword is enabled for every slot, before any file is loaded; the
        // metallic one only once a metallic map is set.
        m_Renderer.material.EnableKeyword("_NORMALMAP");

        // Branches are tried in order and the first substring match wins, so one call fills
        // exactly one slot; "rust_metallic_nrm.png" contains "nrm" and becomes the normal map, not
        // the metallic map.
        if (Directory.Exists(folderpath))
        {
            // Both branches test texturepath, the whole path including the model folder name, so
            // folder names also count as matches.
            if (texturepath.Contains("normal") || texturepath.Contains("Normal") || texturepath.Contains("nrm") || texturepath.Contains("NRM") || texturepath.Contains("NM") || texturepath.Contains("nm") || texturepath.Contains("bump") || texturepath.Contains("Bump"))
            {
                // The 4x4 DXT1 texture only holds the result; LoadImageIntoTexture replaces its
                // size and pixels with those of the loaded image.
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    // Suspends the coroutine until the file is read, so the material changes in a
                    // later frame than the button press.
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_BumpMap", tex);
                }
            }
            else if (texturepath.Contains("SM") || texturepath.Contains("spec"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_DetailAlbedoMap", tex);
                }
            }
            else if (texturepath.Contains("metallic") || texturepath.Contains("Metallic"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_MetallicGlossMap", tex);
                    m_Renderer.material.EnableKeyword("_METALLICGLOSSMAP");
                }
            }
            else if (texturepath.Contains("height") || texturepath.Contains("Height"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_ParallaxMap", tex);
                }
            }
            else if (texturepath.Contains("Occlusion") || texturepath.Contains("occlusion"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_OcclusionMap", tex);
                }
            }
            else if (texturepath.Contains("Detail") || texturepath.Contains("detail"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_DetailMask", tex);
                }
            }
            else
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    // Guards against a material whose shader has no _MainTex, which can happen
                    // once another material has replaced the Standard one.
                    if (m_Renderer.material.HasProperty("_MainTex"))
                    {
                        m_Renderer.material.SetTexture("_MainTex", tex);
                    }
                }
            }
        }
        else
        {
            if (texturepath.Contains("normal") || texturepath.Contains("Normal") || texturepath.Contains("nrm") || texturepath.Contains("NRM") || texturepath.Contains("NM") || texturepath.Contains("nm") || texturepath.Contains("bump") || texturepath.Contains("Bump"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                // Loads from texturepath1, the file directly in StreamingAssets, while the choice
                // of slot still comes from testing texturepath.
                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_BumpMap", tex);
                }
            }
            else if (texturepath.Contains("SM") || texturepath.Contains("spec"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_DetailAlbedoMap", tex);
                }
            }
            else if (texturepath.Contains("metallic") || texturepath.Contains("Metallic"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_MetallicGlossMap", tex);
                    m_Renderer.material.EnableKeyword("_METALLICGLOSSMAP");
                }
            }
            else if (texturepath.Contains("height") || texturepath.Contains("Height"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_ParallaxMap", tex);
                }
            }
            else if (texturepath.Contains("Occlusion") || texturepath.Contains("occlusion"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_OcclusionMap", tex);
                }
            }
            else if (texturepath.Contains("Detail") || texturepath.Contains("detail"))
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    m_Renderer.material.SetTexture("_DetailMask", tex);
                }
            }
            else
            {
                Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

                using (var www = new WWW(texturepath1))
                {
                    yield return www;
                    www.LoadImageIntoTexture(tex);
                    if (m_Renderer.material.HasProperty("_MainTex"))
                    {
                        m_Renderer.material.SetTexture("_MainTex", tex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The else-if chain closes only the first open list it finds, so the panels stay consistent
    /// only while at most one list is open; each show*List method keeps that rule by opening just
    /// its own list.
    /// </summary>
    public void showNormalMapList()
    {
        //close  other lists
        if (metallicList.activeSelf)
        {
            metallicList.SetActive(false);
        }
        else   if (mainTextureList.activeSelf)
        {
            mainTextureList.SetActive(false);
        }
        else   if (heightmapList.activeSelf)
        {
            heightmapList.SetActive(false);
        }
        else   if (occlusionList.activeSelf)
        {
            occlusionList.SetActive(false);
        }
        else   if (detailMaskList.activeSelf)
        {
            detailMaskList.SetActive(false);
        }
        else   if (secondMapList.activeSelf)
        {
            secondMapList.SetActive(false);
        }

        normalMapList.SetActive(true);
    }

    /// <summary>
    /// Same one-open-list rule as showNormalMapList, ending with the metallic list open.
    /// </summary>
    public void showMetallicList()
    {
        //close  other lists
        if (normalMapList.activeSelf)
        {
            normalMapList.SetActive(false);
        }
        else   if (mainTextureList.activeSelf)
        {
            mainTextureList.SetActive(false);
        }
        else   if (heightmapList.activeSelf)
        {
            heightmapList.SetActive(false);
        }
        else   if (occlusionList.activeSelf)
        {
            occlusionList.SetActive(false);
        }
        else   if (detailMaskList.activeSelf)
        {
            detailMaskList.SetActive(false);
        }
        else   if (secondMapList.activeSelf)
        {
            secondMapList.SetActive(false);
        }

        metallicList.SetActive(true);
    }

    /// <summary>
    /// Same one-open-list rule, ending with the main texture list open.
    /// </summary>
    public void showMainTextureList()
    {
        //close  other lists
        if (normalMapList.activeSelf)
        {
            normalMapList.SetActive(false);
        }
        else   if (metallicList.activeSelf)
        {
            metallicList.SetActive(false);
        }
        else   if (heightmapList.activeSelf)
        {
            heightmapList.SetActive(false);
        }
        else   if (occlusionList.activeSelf)
        {
            occlusionList.SetActive(false);
        }
        else   if (detailMaskList.activeSelf)
        {
            detailMaskList.SetActive(false);
        }
        else   if (secondMapList.activeSelf)
        {
            secondMapList.SetActive(false);
        }

        mainTextureList.SetActive(true);
    }

    /// <summary>
    /// Same one-open-list rule, ending with the height map list open.
    /// </summary>
    public void showHeightList()
    {
        //close  other lists
        if (normalMapList.activeSelf)
        {
            normalMapList.SetActive(false);
        }
        else   if (metallicList.activeSelf)
        {
            metallicList.SetActive(false);
        }
        else   if (mainTextureList.activeSelf)
        {
            mainTextureList.SetActive(false);
        }
        else   if (occlusionList.activeSelf)
        {
            occlusionList.SetActive(false);
        }
        else   if (detailMaskList.activeSelf)
        {
            detailMaskList.SetActive(false);
        }
        else   if (secondMapList.activeSelf)
        {
            secondMapList.SetActive(false);
        }

        heightmapList.SetActive(true);
    }

    /// <summary>
    /// Same one-open-list rule, ending with the occlusion list open.
    /// </summary>
    public void showOcclusionList()
    {
        //close  other lists
        if (normalMapList.activeSelf)
        {
            normalMapList.SetActive(false);
        }
        else   if (metallicList.activeSelf)
        {
            metallicList.SetActive(false);
        }
        else   if (mainTextureList.activeSelf)
        {
            mainTextureList.SetActive(false);
        }
        else   if (heightmapList.activeSelf)
        {
            heightmapList.SetActive(false);
        }
        else   if (detailMaskList.activeSelf)
        {
            detailMaskList.SetActive(false);
        }
        else   if (secondMapList.activeSelf)
        {
            secondMapList.SetActive(false);
        }

        occlusionList.SetActive(true);
    }

    /// <summary>
    /// Same rule, with a different check order; the order does not matter while at most one list is
    /// open.
    /// </summary>
    public void showDetailMaskList()
    {
        //close  other lists
        if (metallicList.activeSelf)
        {
            metallicList.SetActive(false);
        }
        else   if (mainTextureList.activeSelf)
        {
            mainTextureList.SetActive(false);
        }
        else   if (heightmapList.activeSelf)
        {
            heightmapList.SetActive(false);
        }
        else   if (occlusionList.activeSelf)
        {
            occlusionList.SetActive(false);
        }
        else   if (normalMapList.activeSelf)
        {
            normalMapList.SetActive(false);
        }
        else   if (secondMapList.activeSelf)
        {
            secondMapList.SetActive(false);
        }

        detailMaskList.SetActive(true);
    }


    /// <summary>
    /// Same one-open-list rule, ending with the second map list open.
    /// </summary>
    public void showSecondMapList()
    {
        //close  other lists
        if (metallicList.activeSelf)
        {
            metallicList.SetActive(false);
        }
        else   if (mainTextureList.activeSelf)
        {
            mainTextureList.SetActive(false);
        }
        else   if (heightmapList.activeSelf)
        {
            heightmapList.SetActive(false);
        }
        else   if (occlusionList.activeSelf)
        {
            occlusionList.SetActive(false);
        }
        else   if (normalMapList.activeSelf)
        {
            normalMapList.SetActive(false);
        }
        else   if (detailMaskList.activeSelf)
        {
            detailMaskList.SetActive(false);
        }

        secondMapList.SetActive(true);
    }


    /// <summary>
    /// Opens on top of whatever is shown; no texture list is closed.
    /// </summary>
    public void showExampleModelList()
    {

        exampleList.SetActive(true);
    }

    public void closeExampleList()
    {
        exampleList.SetActive(false);
    }



    public void ShowFolderWithObject()
    {
        // The button label is the folder name; "chair" lists the files in StreamingAssets/chair.
        string buttonText = GetComponentInChildren<Text>().text;

        print(buttonText);

        string folderpath = Path.Combine(Application.streamingAssetsPath, buttonText);


        // Directory.GetFiles throws DirectoryNotFoundException when no such folder exists, and it
        // lists only the top level.
        string[] Filepaths = Directory.GetFiles(folderpath);
        foreach (string temppath in Filepaths)
        {
            string fileName = Path.GetFileName(temppath);


            // A substring test, not an extension check: any name containing "obj", such as
            // "chair.obj.meta", also gets a button.
            if (fileName.Contains("obj"))
            {

                GameObject button = Instantiate(buttonTemplate) as GameObject;
                button.SetActive(true);
                button.GetComponent<ButtonList>().setText(fileName);

                // worldPositionStays false keeps the clone's local layout values, so it sits in
                // the template's container the way the template does.
                button.transform.SetParent(buttonTemplate.transform.parent, false);

            }
        }


        FolderBackground.SetActive(true);
        Background.SetActive(false);
    }


    public void SaveObjectToPrefab()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Import"))
        {
            Material material = go.GetComponent<MeshRenderer>().material;

            MeshFilter[] meshFilterChild = go.GetComponentsInChildren<MeshFilter>();
        }


    }

    public void ShowList()
    {
        // Clones inherit the template's tag, so when buttonTemplate is tagged "buttons" this
        // removes every button that ShowFolderWithObject created.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("buttons"))
        {
            Destroy(go);
        }


        FolderBackground.SetActive(false);
        Background.SetActive(true);
    }




    private void attachMeshFilter(GameObject target, Mesh mesh)
    {
        MeshFilter meshFilter = target.AddComponent<MeshFilter>();
        meshFilter.mesh = mesh;
    }

    private Material createMaterial()
    {
        // The Standard shader is what gives the property names and keywords that ApplyTexture
        // sets.
        Material mat = new Material(Shader.Find("Standard"));
        return mat;
    }

    private void attachMeshRenderer(GameObject target, Material mat)
    {
        var mr = target.AddComponent<MeshRenderer>();
        mr.material = mat;
    }

    private GameObject loadAndDisplayMesh(string path)
    {
        // The object is named after the "butt(Clone)" label even when the path comes from
        // somewhere else, so that UI object must exist and be active here too.
        GameObject myMesh = new GameObject(GameObject.Find("butt(Clone)").GetComponentInChildren<Text>().text);
        // The Import tag is how Scale_Object, ApplyTexture and the clearing loop find this model
        // later.
        myMesh.gameObject.tag = "Import";
        myMesh.gameObject.layer = 30;

        // The mesh comes from FastObjImporter's shared instance; the filter and renderer are added
        // only after it returns.
        Mesh mesh = FastObjImporter.Instance.ImportFile(path);
        attachMeshFilter(myMesh, mesh);

        Material mat = createMaterial();
        attachMeshRenderer(myMesh, mat);

        return myMesh;
    }


}
