/*
 * Drives the UI for browsing, previewing, editing, adding and deleting models stored as folders
 * under StreamingAssets. It relies on Importer for the folder list and for three parallel lists of
 * meshes, textures and normal maps whose index i belongs to folderPaths[i], and on CallExplorer
 * for picking files. Clicking a folder button builds a spinning preview (readyObject) at
 * BASE_POSITION; stopping Importer's coroutines along with destroying the preview ends its
 * rotation loop. ShowImportMenu is the common return point: it rolls back an unapplied edit or
 * unfinished upload, reloads every folder and rebuilds the buttons.
 */
using SimpleFileBrowser;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImportMenu : MonoBehaviour
{
    private Vector3 NORMAL_SCALE = new Vector3(1.0f, 1.0f, 1.0f);
    /// <summary>
    /// World position where each preview object is spawned.
    /// </summary>
    private Vector3 BASE_POSITION = new(-50.5f, 202.4f, 2728.9f);

    [SerializeField] private Image importMenu;
    [SerializeField] private Image importNewObject;
    [SerializeField] private Image editMenu;
    [SerializeField] private Importer importer;
    [SerializeField] private CallExplorer explorer;
    [SerializeField] private GameObject contentList;
    [SerializeField] private Button button;
    [SerializeField] private Button deleteButton;
    [SerializeField] private Button editButton;
    [SerializeField] private TextMeshProUGUI errorText;
    [SerializeField] private TextMeshProUGUI errorText2;

    public Button importMeshButton;
    public Button importTextureButton;
    public Button importNormalMapButton;

    /// <summary>
    /// The current preview, replaced on each folder click and destroyed when the menu hides or the
    /// selection is cleared.
    /// </summary>
    [HideInInspector] public GameObject readyObject;

    /// <summary>
    /// True after a folder click, so the next click destroys the previous preview first.
    /// </summary>
    private bool isDisplayed;
    /// <summary>
    /// Set when the edit menu opens; ShowImportMenu then rebuilds the preview from the stored lists
    /// if the edit was not applied.
    /// </summary>
    private bool editMenuWasEnabled;
    /// <summary>
    /// Set by CancelEditing so the next successful folder click removes the preview left in the
    /// scene.
    /// </summary>
    private bool readyObjectLeft;

    /// <summary>
    /// Index into Importer.folderPaths of the selected folder; -1 after ClickAwayHandler.
    /// </summary>
    [HideInInspector] public int folderIndex;

    void Start()
    {
        importer.CheckFoldersList();
    }

    public void HideImportMenu()
    {
        importMenu.gameObject.SetActive(false);
        editMenu.gameObject.SetActive(false);
        importNewObject.gameObject.SetActive(false);
        // Coroutines are stopped along with the preview and the explorer's pending object, so no
        // loop keeps working on them.
        importer.StopAllCoroutines();
        explorer.StopAllCoroutines();
        StopAllCoroutines();
        Destroy(readyObject);
        Destroy(explorer.objectToImport);

        if (FileBrowser.explorerLayout)
        {
            FileBrowser.explorerLayout.SetActive(false);
        }
    }

    public void ShowImportMenu()
    {
        isDisplayed = false;

        // Runs before the lists are cleared below because it reads the mesh, texture and normal
        // map at folderIndex.
        if (!explorer.wasEdited && editMenuWasEnabled)
        {
            StopAllCoroutines();
            importer.StopAllCoroutines();
            Destroy(readyObject);
            readyObject = importer.CreateObjectFromComponents(
                importer.meshList[folderIndex],
                importer.textureList[folderIndex],
                importer.normalMapList[folderIndex],
                folderIndex,
                BASE_POSITION);
            editMenuWasEnabled = false;
        }

        // An upload that was never added is rolled back: its files are deleted, then the folder,
        // which Directory.Delete needs empty, and the .meta file beside it.
        if (!explorer.wasAdded && explorer.uploadedFiles.Count > 0)
        {
            explorer.StopAllCoroutines();
            Destroy(explorer.objectToImport);
            print("2");
            isDisplayed = false;

            foreach (string file in explorer.uploadedFiles)
            {
                File.Delete(file);
            }
            Directory.Delete(explorer.directoryPath);
            File.Delete(explorer.directoryPath + ".meta");
            explorer.uploadedFiles.Clear();
        }
        explorer.wasAdded = false;
        explorer.heavyObjectText.gameObject.SetActive(false);
        explorer.inappropriateExtensionText.gameObject.SetActive(false);

        // The lists are refilled from disk with one GetFullObject per path in folder order, which
        // keeps index i of each list matching folderPaths[i].
        importer.meshList.Clear();
        importer.textureList.Clear();
        importer.normalMapList.Clear();

        importNewObject.gameObject.SetActive(false);
        editMenu.gameObject.SetActive(false);
        importMenu.gameObject.SetActive(true);
        // contentList is looked up again by tag every time the menu is shown.
        contentList = GameObject.FindGameObjectWithTag("ContentList");

        foreach (string path in importer.folderPaths)
        {
            FileInfo[] fileInfo = importer.CheckFolderContent(path);
            importer.GetFullObject(fileInfo);
        }
        UpdateObjectList();
    }

    public void UpdateObjectList()
    {
        bool objectListIsFull = false;
        importer.CheckFoldersList();

        // Old buttons are destroyed before new ones are made, so the list shows only the current
        // folders.
        foreach (Transform child in contentList.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (string path in importer.folderPaths)
        {
            // A folder gets a button only if some file name contains ".obj" and not "meta"; the
            // loop stops at the first such file.
            foreach (FileInfo info in importer.CheckFolderContent(path))
            {
                if (info.Name.Contains(".obj") && !info.Name.Contains("meta"))
                {
                    objectListIsFull = true;
                    break;
                }
            }

            if (objectListIsFull)
            {
                // The button name carries the folder index, e.g. "button_2" for folderPaths[2];
                // folders without a model get no button, so the numbers can skip.
                int idx = importer.folderPaths.IndexOf(path);
                Button myButton = Instantiate(button);
                myButton.name = "button_" + idx;

                myButton.GetComponentInChildren<TextMeshProUGUI>().text = importer.folderNames[idx];
                myButton.transform.SetParent(contentList.transform);
                // SetParent keeps the world scale by default, so the local scale is reset to one
                // afterwards.
                myButton.transform.localScale = NORMAL_SCALE;
                myButton.GetComponent<Button>().onClick.AddListener(ClickHandler);
                objectListIsFull = false;
            }
        }
    }

    public void ClickHandler()
    {
        errorText.gameObject.SetActive(false);
        errorText2.gameObject.SetActive(false);

        // Reads the index back from the clicked button, the current EventSystem selection:
        // "button_2".Split('_')[1] gives "2".
        int idx = int.Parse(EventSystem.current.currentSelectedGameObject.name.Split('_')[1]);
        folderIndex = idx;

        if (isDisplayed == true)
        {
            importer.StopAllCoroutines();
            Destroy(readyObject);
            isDisplayed = false;
        }

        // An empty folder shows errorText, creatingAllowed false shows errorText2, and otherwise
        // the preview is built from the lists at the same index.
        if (importer.CheckFolderContent(importer.folderPaths[folderIndex]).Length == 0)
        {
            errorText.gameObject.SetActive(true);
        }
        else if (FastObjImporter.Instance.creatingAllowed)
        {
            if (readyObjectLeft)
            {
                Destroy(readyObject);
                importer.StopAllCoroutines();
                readyObjectLeft = false;
            }
            Mesh mesh = importer.meshList[idx];
            Texture2D texture = importer.textureList[idx];
            Texture2D normalMap = importer.normalMapList[idx];

            readyObject = importer.CreateObjectFromComponents(mesh, texture, normalMap, idx, BASE_POSITION);
        }
        else
        {
            errorText2.gameObject.SetActive(true);
        }

        // The delete and edit buttons appear even when one of the errors was shown.
        deleteButton.gameObject.SetActive(true);
        editButton.gameObject.SetActive(true);
        isDisplayed = true;
    }

    public void ClickAwayHandler()
    {
        errorText.gameObject.SetActive(false);
        errorText2.gameObject.SetActive(false);
        deleteButton.gameObject.SetActive(false);
        editButton.gameObject.SetActive(false);
        importer.StopAllCoroutines();
        Destroy(readyObject);
        // -1 marks no selection; DeleteFolder, CancelEditing and the edit flow index with
        // folderIndex and need a folder click first.
        folderIndex = -1;
    }

    public void DeleteFolder()
    {
        importer.StopAllCoroutines();
        Destroy(readyObject);
        // Files go one by one because Directory.Delete without recursion needs an empty folder;
        // the .meta file beside the folder is removed too.
        FileInfo[] files = importer.CheckFolderContent(importer.folderPaths[folderIndex]);

        if (files.Length != 0)
        {
            foreach (FileInfo info in files)
            {
                File.Delete(info.ToString());
            }
            Directory.Delete(importer.folderPaths[folderIndex]);
            File.Delete(importer.folderPaths[folderIndex] + ".meta");
        }
        else
        {
            Directory.Delete(importer.folderPaths[folderIndex]);
            File.Delete(importer.folderPaths[folderIndex] + ".meta");
        }
        // Cleared first because CheckFoldersList leaves the lists untouched when StreamingAssets
        // has no subfolders, as after deleting the last one.
        importer.folderPaths.Clear();
        importer.CheckFoldersList();
        UpdateObjectList();

        // Rebuilt after the folder list so the mesh, texture and normal map lists line up with the
        // new folderPaths indices.
        importer.meshList.Clear();
        importer.textureList.Clear();
        importer.normalMapList.Clear();
        foreach (string path in importer.folderPaths)
        {
            FileInfo[] fileInfo = importer.CheckFolderContent(path);
            importer.GetFullObject(fileInfo);
        }

        deleteButton.gameObject.SetActive(false);
        editButton.gameObject.SetActive(false);
    }    

    public void ShowImportNewObjectMenu()
    {
        errorText.gameObject.SetActive(false);
        errorText2.gameObject.SetActive(false);
        // The new-object flow starts with only the mesh button shown.
        importMeshButton.gameObject.SetActive(true);
        importTextureButton.gameObject.SetActive(false);
        importNormalMapButton.gameObject.SetActive(false);
        importer.CheckFoldersList();

        importer.StopAllCoroutines();
        Destroy(readyObject);
        importMeshButton.gameObject.SetActive(true);

        if (importMenu.IsActive())
        {
            importMenu.gameObject.SetActive(false);
        }

        importNewObject.gameObject.SetActive(true);
    }

    public void Cancel()
    {
        print("1");
        // Clears the explorer's warnings, stops it and destroys its pending object; ShowImportMenu
        // then deletes files uploaded but not added.
        explorer.heavyObjectText.gameObject.SetActive(false);
        print("2");
        explorer.inappropriateExtensionText.gameObject.SetActive(false);
        print("3");
        explorer.StopAllCoroutines();
        print("4");
        Destroy(explorer.objectToImport);
        print("5");
        print("12");
        ShowImportMenu();
        print("13");
    }

    #region Operation with single files

    public void ImportMesh()
    {
        explorer.ImportMesh();
    }

    public void ImportTextute()
    {
        explorer.ImportTexture();
    }

    public void ImportNormalMap()
    {
        explorer.ImportNormalMap();
    }
    #endregion

    #region Operation with edited files from exisiting object

    public void ShowEditMenu()
    {
        // Recorded so a return through ShowImportMenu rebuilds the preview while
        // explorer.wasEdited is false.
        editMenuWasEnabled = true;
        errorText.gameObject.SetActive(false);
        errorText2.gameObject.SetActive(false);

        if (importMenu.IsActive())
        {
            importMenu.gameObject.SetActive(false);
        }

        if (importNewObject.IsActive())
        {
            importNewObject.gameObject.SetActive(false);
        }

        editMenu.gameObject.SetActive(true);
    }

    public void EditMesh()
    {
        explorer.EditMesh();
    }

    public void EditTexture()
    {
        explorer.EditTexture();
    }

    public void EditNormalMap()
    {
        explorer.EditNormalMap();
    }

    public void ApplyNewParams()
    {
        explorer.ApplyChanges(folderIndex);
    }

    #endregion

    public void AddNewObject()
    {
        explorer.AddObject();
    }

    public void CancelEditing()
    {
        // The preview stays in the scene and is flagged so the next folder click destroys it.
        readyObjectLeft = true;

        explorer.heavyObjectText.gameObject.SetActive(false);
        explorer.inappropriateExtensionText.gameObject.SetActive(false);

        Mesh newMesh = importer.meshList[folderIndex];
        Texture2D newMaterial = importer.textureList[folderIndex];
        Texture2D newNormalMap = importer.normalMapList[folderIndex];

        // After an edit the preview gets back the stored mesh and textures at folderIndex; the
        // _NORMALMAP keyword lets the Standard shader use _BumpMap.
        if (explorer.wasEdited)
        {
            explorer.wasEdited = false;
            readyObject.GetComponent<MeshFilter>().mesh = newMesh;
            readyObject.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", newMaterial);
            readyObject.GetComponent<MeshRenderer>().material.shaderKeywords = new[] { "_NORMALMAP" };
            readyObject.GetComponent<MeshRenderer>().material.SetTexture("_BumpMap", newNormalMap);
        }
        ShowImportMenu();
    }
}
