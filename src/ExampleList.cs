/*
 * Builds one button per file in the project's StreamingAssets folder, skipping .meta files. Each
 * button is labelled with the full file name, and its RawImage shows a Resources texture with the
 * same base name, so "stone.png" loads the Resources texture "stone".
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class ExampleList : MonoBehaviour
{
    [SerializeField]
    public GameObject buttonTemplate;

    void Start()
    {
        //determine the file and directory
        string[] files = Directory.GetFiles(Path.Combine(Application.dataPath, "StreamingAssets"));

        foreach (string filePath in files)
        {
            string fileNameWithExtension = Path.GetFileName(filePath);
            string justFileName = Path.GetFileNameWithoutExtension(filePath);

            if (!fileNameWithExtension.Contains(".meta"))
            {
                GameObject newButton = Instantiate(buttonTemplate);
                // Clones copy the template's active state, so this shows them even when the
                // template itself is hidden.
                newButton.SetActive(true);

                newButton.GetComponent<ButtonList>().setText(fileNameWithExtension);
                newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                //change the preview image
                Texture t = Resources.Load<Texture>(justFileName);
                newButton.GetComponent<RawImage>().texture = t;
            }
        }
    }
}
