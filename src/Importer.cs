/*
 * Loads user models from StreamingAssets, where each subfolder is one object with an .obj mesh, a
 * main PNG and a PNG whose name contains Normal. CheckFoldersList fills the parallel folderPaths
 * and folderNames lists. GetFullObject appends exactly one mesh, texture and normal map entry per
 * call, null for a missing file, so calling it for each path in order keeps index i aligned with
 * folderPaths[i]. CreateObjectFromComponents turns one entry into a scaled, textured GameObject
 * and spins it with a coroutine owned by this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class Importer : MonoBehaviour
{
    private Vector3 OBJECT_ROTATION = new Vector3(0.0f, 0.5f, 0.0f);

    public List<string> folderNames = new List<string>();
    public List<string> folderPaths = new List<string>();

    public List<Mesh> meshList = new List<Mesh>();
    public List<Texture2D> textureList = new List<Texture2D>();
    public List<Texture2D> normalMapList = new List<Texture2D>();

    public enum StagesOfObjectCreation
    {
        Mesh,
        Texture,
        NormalMap
    }

    [SerializeField] ImportMenu importMenu;

    public void CheckFoldersList()
    {
        // Cleared and refilled only when at least one subfolder exists; with none the lists keep
        // their previous contents.
        if (Directory.GetDirectories(Application.streamingAssetsPath).Length != 0)
        {
            folderNames.Clear();
            folderPaths.Clear();
            foreach (string direct in Directory.GetDirectories(Application.streamingAssetsPath))
            {
                folderPaths.Add(direct);
                // For a folder named "Chair.v2" the name becomes "Chair", since the text after the
                // last dot counts as an extension.
                folderNames.Add(Path.GetFileNameWithoutExtension(direct));
            }
        }
    }

    #region Import from directory

    public FileInfo[] CheckFolderContent(string folderPath)
    {
        DirectoryInfo folder = new DirectoryInfo(folderPath);

        FileInfo[] fileInfo = folder.GetFiles("*.*");

        return fileInfo;
    }

    public void GetFullObject(FileInfo[] fileInfo)
    {
        Mesh newMesh = null;
        Texture2D newTexture = null;
        Texture2D newNormalMap = null;

        // When a folder holds several files of one kind, the last one enumerated wins.
        foreach (FileInfo info in fileInfo)
        {
            // Takes the text after the last dot, so "a.b.obj" gives "obj". A name without a dot
            // gives an empty string.
            string type = Path.GetExtension(info.Name).TrimStart('.');

            if (!info.Name.Contains("meta"))
            {
                if (type == "obj")
                {
                    newMesh = GetObject(info);
                }
                else if (type == "png")
                {
                    // Case-sensitive: "Rock_Normal.png" becomes the normal map, "rock_normal.png"
                    // the main texture.
                    if (info.Name.Contains("Normal"))
                    {
                        newNormalMap = GetNormalMap(info);
                    }
                    else
                    { 
                        newTexture = GetTexture(info);
                    }
                }
            }
        }

        meshList.Add(newMesh);
        textureList.Add(newTexture);
        normalMapList.Add(newNormalMap);
    }

    public Mesh GetObject(FileInfo objFile)
    {
        return FastObjImporter.Instance.ImportFile(objFile.FullName);
    }

    public Texture2D GetTexture(FileInfo pngFile)
    {
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the image.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(pngFile.FullName));
        return texture;
    }

    public Texture2D GetNormalMap(FileInfo normalPngFile)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(normalPngFile.FullName));
        return texture;
    }

    public GameObject CreateObjectFromComponents(Mesh meshComponent, Texture2D textureComponent, Texture2D normalMapComponent, int index, Vector3 spawnPosition)
    {
        GameObject newObject = new GameObject();
        newObject.name = folderNames[index];
        newObject.AddComponent<BoxCollider>();
        newObject.AddComponent<MeshFilter>();
        newObject.AddComponent<MeshRenderer>();
        newObject.GetComponent<MeshFilter>().mesh = meshComponent;

        // Dividing the unit scale by the mesh size fits the object into a 1x1x1 box: bounds of 2 x
        // 4 x 0.5 give a scale of 0.5, 0.25, 2.
        Vector3 scale = new Vector3(
            newObject.transform.localScale.x / newObject.GetComponent<MeshFilter>().mesh.bounds.size.x,
            newObject.transform.localScale.y / newObject.GetComponent<MeshFilter>().mesh.bounds.size.y,
            newObject.transform.localScale.z / newObject.GetComponent<MeshFilter>().mesh.bounds.size.z);

        newObject.transform.localScale = scale;
        newObject.transform.position = spawnPosition;
        newObject.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        newObject.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", textureComponent);
        newObject.GetComponent<MeshRenderer>().material.shaderKeywords = new[] { "_NORMALMAP" };
        newObject.GetComponent<MeshRenderer>().material.SetTexture("_BumpMap", normalMapComponent);

        // The coroutine runs on this Importer, so ImportMenu ends it with
        // importer.StopAllCoroutines.
        StartCoroutine(RotateObject(newObject));

        return newObject;
    }

    public IEnumerator RotateObject(GameObject readyObject)
    {
        while (true)
        {
            readyObject.transform.Rotate(OBJECT_ROTATION);

            // WaitForSeconds resumes at most once per frame, so at 60 fps the object turns about
            // 30 degrees per second.
            yield return new WaitForSeconds(0.01f);
        }
    }

    #endregion
}
