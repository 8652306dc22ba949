/*
 * Lets a user pick mesh, texture and normal-map files in a load dialog. It copies them into a
 * per-object folder under the streaming assets path and previews them on a spawned object, or
 * swaps them on an existing object. ImportFile runs one stage at a time, and the texture and
 * normal-map stages reuse the directoryPath and objectToImport left by the mesh stage, so the mesh
 * must come first. EditFIle only changes the live object and records each chosen path, name and
 * edited flag. ApplyChanges later reads those to replace files in one of the importer's folders.
 * Normal maps are recognised by names ending in "Normal.png".
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Policy;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;

/// <summary>
/// Session state lives in fields shared by the coroutines, so only the most recent import or edit
/// values are held at any time.
/// </summary>
public class CallExplorer : MonoBehaviour
{
    [SerializeField] Importer importer;
    [SerializeField] ImportMenu importMenu;
    /// <summary>
    /// directoryName is the picked mesh file's name without extension and names both the preview
    /// object and its folder; fileName and fileDestinationPath track the latest copy. The new*Name
    /// fields hold target file names chosen in EditFIle for ApplyChanges.
    /// </summary>
    string directoryName, fileName, fileDestinationPath, newMeshName, newTextureName, newNormalMapName;
    public string directoryPath;
    /// <summary>
    /// Set by EditFIle; ImportFile loads its textures into locals instead.
    /// </summary>
    public Texture2D newTexture, newNormalMap;
    public Mesh newMesh;
    /// <summary>
    /// Full source paths chosen in EditFIle; ApplyChanges copies from these, so the picked files
    /// must still exist when it runs.
    /// </summary>
    string newTexturePath, newNormalMapPath, newMeshPath;
    /// <summary>
    /// Mesh parsed during ImportFile, held until it is assigned to the preview object.
    /// </summary>
    Mesh mesh;
    /// <summary>
    /// Record which parts were replaced since the last ApplyChanges; their combination selects the
    /// ApplyChanges branch, and they are reset at its end.
    /// </summary>
    bool meshEdited, textureEdited, normalMapEdited;
    public TextMeshProUGUI heavyObjectText, inappropriateExtensionText;
    int listLineIndex;
    /// <summary>
    /// Fixed world position where every preview object is placed.
    /// </summary>
    Vector3 SPAWN_POSITION = new Vector3(-50.5f, 202.4f, 2728.9f);
    /// <summary>
    /// Appended to a normal map's base name so its stored file ends in "Normal.png", the marker
    /// every folder filter below tests for.
    /// </summary>
    string prefix = "Normal";
    public GameObject objectToImport;
    /// <summary>
    /// Destination paths of copied files, each followed by a matching ".meta" path; only the paths
    /// are recorded, no .meta file is written here.
    /// </summary>
    public List<string> uploadedFiles = new List<string>();
    /// <summary>
    /// Set by AddObject and EditFIle; nothing in this class sets them back to false.
    /// </summary>
    public bool wasAdded, wasEdited; 


    /// <summary>
    /// Each handler starts one stage as a coroutine so the load dialog can be awaited without
    /// blocking the frame.
    /// </summary>
    public void ImportMesh() => StartCoroutine(ImportFile(Importer.StagesOfObjectCreation.Mesh));
    public void ImportTexture() => StartCoroutine(ImportFile(Importer.StagesOfObjectCreation.Texture));
    public void ImportNormalMap() => StartCoroutine(ImportFile(Importer.StagesOfObjectCreation.NormalMap));


    /// <summary>
    /// The target is importMenu.readyObject as read at the moment the button is pressed.
    /// </summary>
    public void EditMesh() => StartCoroutine(EditFIle(Importer.StagesOfObjectCreation.Mesh, importMenu.readyObject));
    public void EditTexture() => StartCoroutine(EditFIle(Importer.StagesOfObjectCreation.Texture, importMenu.readyObject));
    public void EditNormalMap() => StartCoroutine(EditFIle(Importer.StagesOfObjectCreation.NormalMap, importMenu.readyObject));


    /// <summary>
    /// Writes the edits to the folder at importer.folderPaths[folderIndex] by deleting the files of
    /// each edited kind, then copying the new sources in under their new names. File.Copy is called
    /// without overwrite, so it throws if a same-named file survived the deletion loop. Whatever
    /// branch runs, the method ends by resetting the flags, stopping the importer's coroutines,
    /// destroying the ready object and showing the import menu.
    /// </summary>
    public void ApplyChanges(int folderIndex)
    {
        // With no edits the file work is skipped and only the common tail below runs.
        if (!meshEdited && !textureEdited && !normalMapEdited)
        {
            importMenu.ShowImportMenu();
        }
        else
        {
            // Branches go from most to fewest edited kinds, so each combination matches exactly
            // one branch; with all three edited the folder is emptied completely.
            if (meshEdited && textureEdited && normalMapEdited)
            {
                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    File.Delete(fileInFolder.ToString());
                }
                string destinationMeshPath = Path.Combine(importer.folderPaths[folderIndex], newMeshName);
                string destinationTexturePath = Path.Combine(importer.folderPaths[folderIndex], newTextureName);
                string destinationNormalMapPath = Path.Combine(importer.folderPaths[folderIndex], newNormalMapName);

                File.Copy(newMeshPath, destinationMeshPath);
                File.Copy(newTexturePath, destinationTexturePath);
                File.Copy(newNormalMapPath, destinationNormalMapPath);
                // This branch already stops the importer, destroys the object and shows the menu,
                // and the tail below runs those steps again.
                importer.StopAllCoroutines();
                Destroy(importMenu.readyObject);
                importMenu.ShowImportMenu();
            }
            else if (meshEdited && textureEdited)
            {
                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    // && binds tighter than ||, so this removes every .obj plus every .png whose
                    // name lacks "Normal.png", leaving the normal map in place.
                    if (Path.GetExtension(fileInFolder.Name) == ".obj" || Path.GetExtension(fileInFolder.Name) == ".png" && !fileInFolder.Name.Contains("Normal.png"))
                    {
                        File.Delete(fileInFolder.ToString());
                    }
                }
                string destinationMeshPath = Path.Combine(importer.folderPaths[folderIndex], newMeshName);
                string destinationTexturePath = Path.Combine(importer.folderPaths[folderIndex], newTextureName);

                File.Copy(newMeshPath, destinationMeshPath);
                File.Copy(newTexturePath, destinationTexturePath);
            }
            else if (meshEdited && normalMapEdited)
            {

                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    // By the same precedence this removes every .obj and only the .png files whose
                    // names contain "Normal.png".
                    if (Path.GetExtension(fileInFolder.Name) == ".obj" || Path.GetExtension(fileInFolder.Name) == ".png" && fileInFolder.Name.Contains("Normal.png"))
                    {
                        File.Delete(fileInFolder.ToString());
                    }
                }
                string destinationMeshPath = Path.Combine(importer.folderPaths[folderIndex], newMeshName);
                

                string destinationNormalMapPath = Path.Combine(importer.folderPaths[folderIndex], newNormalMapName);
                
                File.Copy(newMeshPath, destinationMeshPath);
                File.Copy(newNormalMapPath, destinationNormalMapPath);
            }
            else if (textureEdited && normalMapEdited)
            {
                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    // Every .png goes, since both the texture and the normal map are being
                    // replaced.
                    if (Path.GetExtension(fileInFolder.Name) == ".png")
                    {
                        File.Delete(fileInFolder.ToString());
                    }
                }
                string destinationTexturePath = Path.Combine(importer.folderPaths[folderIndex], newTextureName);
                string destinationNormalMapPath = Path.Combine(importer.folderPaths[folderIndex], newNormalMapName);

                File.Copy(newTexturePath, destinationTexturePath);
                File.Copy(newNormalMapPath, destinationNormalMapPath);
            }
            else if (meshEdited)
            {
                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    // Only .obj files are removed; textures and normal maps stay.
                    if (Path.GetExtension(fileInFolder.Name) == ".obj")
                    {
                        File.Delete(fileInFolder.ToString());
                    }
                }
                string destinationMeshPath = Path.Combine(importer.folderPaths[folderIndex], newMeshName);

                File.Copy(newMeshPath, destinationMeshPath);
            }
            else if (textureEdited)
            {
                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    // Matches the texture only: a .png whose name does not contain "Normal.png".
                    if (Path.GetExtension(fileInFolder.Name) == ".png" && !fileInFolder.Name.Contains("Normal.png"))
                    {
                        File.Delete(fileInFolder.ToString());
                    }
                }
                string destinationTexturePath = Path.Combine(importer.folderPaths[folderIndex], newTextureName);
                File.Copy(newTexturePath, destinationTexturePath);
            }
            else if (normalMapEdited)
            {
                foreach (FileInfo fileInFolder in importer.CheckFolderContent(importer.folderPaths[folderIndex]))
                {
                    // Matches the normal map only, by its "Normal.png" name ending.
                    if (Path.GetExtension(fileInFolder.Name) == ".png" && fileInFolder.Name.Contains("Normal.png"))
                    {
                        File.Delete(fileInFolder.ToString());
                    }
                }
                // newNormalMapName was built in EditFIle to end in "Normal.png", so later passes
                // of these filters still treat the copy as a normal map.
                string destinationNormalMapPath = Path.Combine(importer.folderPaths[folderIndex], newNormalMapName);
                File.Copy(newNormalMapPath, destinationNormalMapPath);
            }
        }
        // Clearing the flags keeps the next edit session from re-applying these changes.
        meshEdited = textureEdited = normalMapEdited = false;
        importer.StopAllCoroutines();
        Destroy(importMenu.readyObject);
        importMenu.ShowImportMenu();
        
    }



    /// <summary>
    /// Runs one import stage after the user confirms a file. Extension checks are case-sensitive
    /// string comparisons, so "Chair.OBJ" is rejected and inappropriateExtensionText is shown. A
    /// cancelled dialog ends the coroutine without touching any state.
    /// </summary>
    IEnumerator ImportFile(Importer.StagesOfObjectCreation stage)
    {
        string extension = "";
        string nameModifier = "";
        // Waits until the dialog closes; FileBrowser.Result is read only when FileBrowser.Success
        // is true.
        yield return FileBrowser.WaitForLoadDialog(false, null, "Load File", "Load");
        if (FileBrowser.Success)
        {
            bool foundSameFile = false;
            switch (stage)
            {
                case Importer.StagesOfObjectCreation.Mesh:

                    extension = ".obj";
            
                    bool includesItem = false;
                    // Example: picking "models/chair.obj" gives directoryName "chair", fileName
                    // "chair.obj", directoryPath "<streamingAssets>/chair" and destination
                    // "<streamingAssets>/chair/chair.obj".
                    directoryName = Path.GetFileNameWithoutExtension(FileBrowser.Result.ToString());
                    fileName = Path.GetFileName(FileBrowser.Result.ToString());
                    directoryPath = Path.Combine(Application.streamingAssetsPath, directoryName);
                    fileDestinationPath = Path.Combine(directoryPath, fileName);

                    if (Path.GetExtension(fileName) == extension)
                    {
                        inappropriateExtensionText.gameObject.SetActive(false);
                        // A folder name equal to directoryName means this object's folder already
                        // exists.
                        foreach (string folderName in importer.folderNames)
                        {
            
                            if (folderName == directoryName)
                            {
                                includesItem = true;
                                break;
                            }
                        }
                    
                        foundSameFile = false;
                        // New object: the mesh is parsed from the source path first, and the
                        // folder is created and the file copied only when creatingAllowed is true,
                        // so a refused mesh leaves nothing on disk.
                        if (!includesItem)
                        {
                            mesh = FastObjImporter.Instance.ImportFile(FileBrowser.Result);
                            if (FastObjImporter.Instance.creatingAllowed == true)
                            {
                                Directory.CreateDirectory(directoryPath);
                                heavyObjectText.gameObject.SetActive(false);
                                File.Copy(FileBrowser.Result.ToString(), fileDestinationPath, true);
                                string metaFiledDestinationPath = fileDestinationPath + ".meta";
                                uploadedFiles.Add(fileDestinationPath);
                                uploadedFiles.Add(metaFiledDestinationPath);
                                objectToImport = new GameObject();
                                objectToImport.name = directoryName;
                                objectToImport.AddComponent<BoxCollider>();
                                objectToImport.AddComponent<MeshFilter>();
                                objectToImport.AddComponent<MeshRenderer>();
                                objectToImport.GetComponent<MeshFilter>().mesh = mesh;
                                // A new GameObject starts at scale 1, so dividing by the mesh
                                // bounds fits it to about one unit per axis: bounds (2, 4, 0.5)
                                // give scale (0.5, 0.25, 2).
                                objectToImport.transform.localScale = new Vector3(objectToImport.transform.localScale.x / objectToImport.GetComponent<MeshFilter>().mesh.bounds.size.x, objectToImport.transform.localScale.y / objectToImport.GetComponent<MeshFilter>().mesh.bounds.size.y, objectToImport.transform.localScale.z / objectToImport.GetComponent<MeshFilter>().mesh.bounds.size.z);
                                objectToImport.transform.position = SPAWN_POSITION;
                                objectToImport.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            
                                // The rotation coroutine runs on this component, so
                                // StopAllCoroutines in AddObject stops it.
                                StartCoroutine(importer.RotateObject(objectToImport));
            
                                // Swapping the buttons enforces the mesh, texture, normal-map
                                // order.
                                importMenu.importMeshButton.gameObject.SetActive(false);
                                importMenu.importTextureButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                heavyObjectText.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            // Existing folder: the recorded list is emptied before this session's
                            // copies are added.
                            uploadedFiles.Clear();
                            // Looks for a same-named .obj already in the folder; when one is found
                            // the copy is skipped and that file is reused.
                            foreach (FileInfo fileInFolder in importer.CheckFolderContent(directoryPath))
                            {
            
                                if (Path.GetExtension(fileInFolder.Name) == extension && fileInFolder.Name.ToString() == fileName.ToString())
                                {
                                    foundSameFile = true;
                                    foreach (string folderName in importer.folderNames)
                                    {
                                        if (directoryName == folderName)
                                        {
            
                                            listLineIndex = folderName.IndexOf(folderName);
                                        }
                                    }
                                }
                            }
            
                            if (!foundSameFile)
                            {
                            
                                File.Copy(FileBrowser.Result.ToString(), fileDestinationPath, true);
                                string metaFiledDestinationPath = fileDestinationPath + ".meta";
                                uploadedFiles.Add(fileDestinationPath);
                                uploadedFiles.Add(metaFiledDestinationPath);
                                foundSameFile = false;
                            }
                           
            
                            // Unlike the new-object path, the mesh is parsed from the file in the
                            // folder, which is the existing one when a same-named file was found.
                            mesh = FastObjImporter.Instance.ImportFile(fileDestinationPath);
                            if (FastObjImporter.Instance.creatingAllowed == true)
                            {
                                heavyObjectText.gameObject.SetActive(false);
                                objectToImport = new GameObject();
                                objectToImport.name = directoryName;
                                objectToImport.AddComponent<BoxCollider>();
                                objectToImport.AddComponent<MeshFilter>();
                                objectToImport.AddComponent<MeshRenderer>();
                                objectToImport.GetComponent<MeshFilter>().mesh = mesh;
                                objectToImport.transform.localScale = new Vector3(objectToImport.transform.localScale.x / objectToImport.GetComponent<MeshFilter>().mesh.bounds.size.x, objectToImport.transform.localScale.y / objectToImport.GetComponent<MeshFilter>().mesh.bounds.size.y, objectToImport.transform.localScale.z / objectToImport.GetComponent<MeshFilter>().mesh.bounds.size.z);
                                objectToImport.transform.position = SPAWN_POSITION;
                                objectToImport.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
                                StartCoroutine(importer.RotateObject(objectToImport));
                                importMenu.importMeshButton.gameObject.SetActive(false);
                                importMenu.importTextureButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                heavyObjectText.gameObject.SetActive(true);
                            }
            
                        }
                    }
                    else
                    {
                        // Wrong extension: show the warning and end without creating a preview.
                        inappropriateExtensionText.gameObject.SetActive(true);
                        yield break;
                    }
                    
                    break;
                case Importer.StagesOfObjectCreation.Texture:

                    extension = ".png";
                    nameModifier = prefix;
                    // The texture keeps its own file name and is copied into the folder made by
                    // the mesh stage.
                    fileName = Path.GetFileName(FileBrowser.Result.ToString());
                    fileDestinationPath = Path.Combine(directoryPath, fileName);
                    // Names containing "Normal.png" are refused here, since that ending marks
                    // normal maps in the folder filters.
                    if (Path.GetExtension(fileName) == extension && !fileName.Contains("Normal.png"))
                    {
                        inappropriateExtensionText.gameObject.SetActive(false);
                        foreach (FileInfo fileInFolder in importer.CheckFolderContent(directoryPath))
                        {
                            if (Path.GetExtension(fileInFolder.Name) == extension && !fileInFolder.Name.Contains("Normal.png") && fileInFolder.Name.ToString() == fileName.ToString())
                            {
                                foundSameFile = true;
                            }
                        }
                        if (!foundSameFile)
                        {
                            File.Copy(FileBrowser.Result.ToString(), fileDestinationPath, true);
                            string metaFiledDestinationPath = fileDestinationPath + ".meta";
                            uploadedFiles.Add(fileDestinationPath);
                            uploadedFiles.Add(metaFiledDestinationPath);
                            foundSameFile = false;
                        }
                    
                    
                        var www = new WWW("file://" + fileDestinationPath);
                        yield return www;
                        // This local shadows the public newTexture field, which stays unchanged.
                        Texture2D newTexture = www.texture;
                        objectToImport.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", newTexture);

                        importMenu.importTextureButton.gameObject.SetActive(false);
                        importMenu.importNormalMapButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        inappropriateExtensionText.gameObject.SetActive(true);
                        yield break;
                    }
                    break;
                case Importer.StagesOfObjectCreation.NormalMap:

                    extension = ".png";
                    nameModifier = prefix;
                    fileName = Path.GetFileName(FileBrowser.Result.ToString());
                    // The stored name is base name + "Normal" + ".png": "brick.png" becomes
                    // "brickNormal.png". Split('.')[0] keeps only the text before the first dot,
                    // so "brick.v2.png" also becomes "brickNormal.png".
                    string withOut = fileName.Split('.')[0] + nameModifier + extension;
                  
                    fileDestinationPath = Path.Combine(directoryPath, withOut);

                    // Any .png is accepted here, since the stored name is rebuilt above regardless
                    // of the picked name.
                    if (Path.GetExtension(fileName) == extension)
                    {
                        inappropriateExtensionText.gameObject.SetActive(false);
                        foreach (FileInfo fileInFolder in importer.CheckFolderContent(directoryPath))
                        {
                            if (Path.GetExtension(fileInFolder.Name) == extension && fileInFolder.Name.Contains("Normal.png") && fileInFolder.Name.ToString() == withOut)
                            {
                                foundSameFile = true;
                            }
                        }
                        if (!foundSameFile)
                        {
                            File.Copy(FileBrowser.Result, fileDestinationPath, true);
                            string metaFiledDestinationPath = fileDestinationPath + ".meta";
                            uploadedFiles.Add(fileDestinationPath);
                            uploadedFiles.Add(metaFiledDestinationPath);
                            foundSameFile = false;
                        }
                   
                    
                        var www = new WWW("file://" + fileDestinationPath);
                        yield return www;
                        Texture2D newTexture = www.texture;
                        // Replacing the keyword array with _NORMALMAP enables normal mapping in
                        // the Standard shader, which otherwise ignores _BumpMap.
                        objectToImport.GetComponent<MeshRenderer>().material.shaderKeywords = new[] { "_NORMALMAP" };
                        objectToImport.GetComponent<MeshRenderer>().material.SetTexture("_BumpMap", newTexture);

                        // Final stage, so no further import button is enabled.
                        importMenu.importNormalMapButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        inappropriateExtensionText.gameObject.SetActive(true);
                    }
                    break;

            }
        }
        yield break;
        
    }

    /// <summary>
    /// Replaces one part on objectToEdit from a dialog pick without copying anything, storing the
    /// source path and target name so ApplyChanges can write them later. A cancelled dialog changes
    /// no field. A wrong extension shows the warning and leaves the edited flag unset, though the
    /// mesh and texture cases have already overwritten their path and name fields by then.
    /// </summary>
    IEnumerator EditFIle(Importer.StagesOfObjectCreation stage, GameObject objectToEdit)
    {
        yield return FileBrowser.WaitForLoadDialog(false, null, "Load File", "Load");
        if (FileBrowser.Success)
        {
            string extension = "";
            switch (stage)
            {
                case Importer.StagesOfObjectCreation.Mesh:

                    extension = ".obj";
                    newMeshPath = FileBrowser.Result;
                    newMeshName = Path.GetFileName(FileBrowser.Result.ToString());

                    if (Path.GetExtension(newMeshName) == extension)
                    {
                        inappropriateExtensionText.gameObject.SetActive(false);
                        // When creatingAllowed is false the object keeps its previous mesh and
                        // heavyObjectText is shown.
                        newMesh = FastObjImporter.Instance.ImportFile(FileBrowser.Result);
                        if (FastObjImporter.Instance.creatingAllowed == true)
                        {
                            heavyObjectText.gameObject.SetActive(false);
                            objectToEdit.GetComponent<MeshFilter>().mesh = newMesh;
                        }
                        else
                        {
                            heavyObjectText.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        inappropriateExtensionText.gameObject.SetActive(true);
                        yield break;
                    }
                    // The flag is set after any confirmed dialog whose extension was accepted.
                    meshEdited = true;
                    wasEdited = true;
                    break;
                case Importer.StagesOfObjectCreation.Texture:

                    extension = ".png";
                    newTexturePath = FileBrowser.Result;
                    newTextureName = Path.GetFileName(FileBrowser.Result.ToString());

                    if (Path.GetExtension(newTextureName) == extension)
                    {
                        inappropriateExtensionText.gameObject.SetActive(false);

                        // Loads straight from the picked file; nothing is copied into a folder
                        // until ApplyChanges.
                        var www = new WWW("file://" + FileBrowser.Result);
                        yield return www;
                        newTexture = www.texture;
                        objectToEdit.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", newTexture);
                    }
                    else
                    {
                        inappropriateExtensionText.gameObject.SetActive(true);
                        yield break;
                    }

                    textureEdited = true;
                    wasEdited = true;
                    break;

                case Importer.StagesOfObjectCreation.NormalMap:

                    extension = ".png";
                    newNormalMapPath = FileBrowser.Result;
                    print(FileBrowser.Result);
                    // Same naming as the import stage: "brick.png" yields newNormalMapName
                    // "brickNormal.png", which ApplyChanges stores under a name its filters treat
                    // as a normal map.
                    string withoutNormal = Path.GetFileName(FileBrowser.Result.ToString()).Split('.')[0];
                    newNormalMapName = withoutNormal + prefix + extension;

                    // The extension is taken from the full result path, which gives the same value
                    // as the file name.
                    if (Path.GetExtension(FileBrowser.Result) == extension)
                    {
                        inappropriateExtensionText.gameObject.SetActive(false);
                        var www = new WWW("file://" + FileBrowser.Result);
                        yield return www;
                        newNormalMap = www.texture;
                        objectToEdit.GetComponent<MeshRenderer>().material.shaderKeywords = new[] { "_NORMALMAP" };
                        objectToEdit.GetComponent<MeshRenderer>().material.SetTexture("_BumpMap", newNormalMap);
                    }
                    else
                    {
                        inappropriateExtensionText.gameObject.SetActive(true);
                        yield break;
                    }

                    normalMapEdited = true;
                    wasEdited = true;
                    break;

            }
        }
       
        yield break;
        
    }

    /// <summary>
    /// Ends an import session while keeping the files already copied: the preview is destroyed,
    /// uploadedFiles is emptied, and the importer's folder paths are cleared before
    /// CheckFoldersList is called.
    /// </summary>
    public void AddObject()
    {
        uploadedFiles.Clear();
        wasAdded = true;
        // Stops this component's coroutines, including the preview's rotation and any pending
        // dialog, before the preview object is destroyed.
        StopAllCoroutines();
        Destroy(objectToImport);
        importer.folderPaths.Clear();
        importer.CheckFoldersList();
        importMenu.ShowImportMenu();
    }
    
    
   
}
