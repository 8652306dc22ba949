/*
 * Builds a list of buttons, one per image file whose name looks like a second map, when the
 * component starts. It takes the model name from the "butt(Clone)" label and drops its last four
 * characters, so "chair.obj" becomes "chair". It then scans Application.persistentDataPath/chair,
 * or persistentDataPath itself when that folder is missing, which is a different root from the
 * StreamingAssets folder that Objectmaker loads textures from. Each match becomes a clone of
 * buttonTemplate, labelled through ButtonList.setText, placed beside the template and tinted
 * white. Start runs once, so files added later do not appear until a new instance starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SecondMapMainList : MonoBehaviour
{
    /// <summary>
    /// Prototype whose clones become the list entries; its parent is the list container.
    /// </summary>
    [SerializeField] GameObject buttonTemplate;

    void Start()
    {
        // Throws NullReferenceException if no active "butt(Clone)" object exists when Start runs.
        string objectname = GameObject.Find("butt(Clone)").GetComponentInChildren<Text>().text;
        // Remove(Length - 4) assumes a four-character extension such as ".obj" and throws
        // ArgumentOutOfRangeException for labels shorter than four characters.
        string objectnameReduced = objectname.Remove(objectname.Length - 4);
        string folderpath = Path.Combine(Application.persistentDataPath, objectnameReduced);

        if (Directory.Exists(folderpath))
        {
            string[] Filepaths = Directory.GetFiles(folderpath);
            foreach (string temppath in Filepaths)
            {
                string fileName = Path.GetFileName(temppath);

                // Case-sensitive substring tests anywhere in the name: "wood_spec.png" matches
                // through "spec", and "smooth.png" matches through "sm".
                if (fileName.Contains("second") || fileName.Contains("Second") || fileName.Contains("SM") || fileName.Contains("sm") || fileName.Contains("spec"))
                {
                    // ".meta" files are skipped even when their names contain an image extension,
                    // as in "wood_spec.png.meta".
                    if (!fileName.Contains(".meta"))
                    {
                        // The four extension branches do the same work; because they form an
                        // else-if chain, a name containing two extensions, such as "a.png.jpg",
                        // still yields one button.
                        if (fileName.Contains("jpg"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }

                        else if (fileName.Contains("png"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }

                        else if (fileName.Contains("tga"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;

                        }
                        else if (fileName.Contains("psd"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }
                    }
                }
            }
        }
        else
        {
            // Fallback for models without their own folder: it scans only the top level of
            // persistentDataPath, with the same name filters.
            string[] Filepaths = Directory.GetFiles(Application.persistentDataPath);
            foreach (string temppath in Filepaths)
            {
                string fileName = Path.GetFileName(temppath);

                if (fileName.Contains("second") || fileName.Contains("Second") || fileName.Contains("SM") || fileName.Contains("sm") || fileName.Contains("spec"))
                {
                    if (!fileName.Contains(".meta"))
                    {
                        if (fileName.Contains("jpg"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }

                        else if (fileName.Contains("png"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }

                        else if (fileName.Contains("tga"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }

                        else if (fileName.Contains("psd"))
                        {
                            GameObject button = Instantiate(buttonTemplate) as GameObject;
                            button.GetComponent<ButtonList>().setText(fileName);
                            button.transform.SetParent(buttonTemplate.transform.parent, false);
                            button.GetComponent<Image>().color = Color.white;
                        }
                    }
                }
            }
        }
    }
}
