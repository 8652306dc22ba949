/*
 * Fills a scroll list with height-map image buttons for one model. Start reads the label of the
 * object named "butt(Clone)" and trims its last four characters to get a folder name. It scans
 * that folder under persistentDataPath, or the persistentDataPath root when no such folder exists.
 * Each file whose name holds "height" or "Height", is not a .meta file, and contains jpg, png, tga
 * or psd gets a white-tinted clone of the template button, labelled with the file name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class HeightMapList : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonTemplate;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find returns only an active object with this exact name, and "(Clone)" is the
        // suffix Unity gives instantiated objects. If no such object is found, the chained call
        // throws before any button is made.
        string cases = GameObject.Find("butt(Clone)").GetComponentInChildren<Text>().text;
        // Drops the last four characters, so a label "rock.obj" (the form ListControl writes for
        // obj files) becomes "rock". A label shorter than four characters makes Remove throw.
        string casess = cases.Remove(cases.Length - 4);
        string makePath = Path.Combine(Application.persistentDataPath, casess);

        // Without a per-model folder, the else branch reads the root of persistentDataPath
        // instead, using the same filters.
        if (Directory.Exists(makePath))
        {
            // Returns top-level files only, as full paths, in no guaranteed order, so the buttons
            // follow whatever order the file system gives.
            string[] files = Directory.GetFiles(makePath);

            foreach (string filePath in files)
            {
                string fileNameWithEverything = Path.GetFileName(filePath);

                // Filter out only files containing "height" or "Height"
                if (fileNameWithEverything.Contains("height") || fileNameWithEverything.Contains("Height"))
                {
                    // Contains is case-sensitive, hence the two spellings tested above; "HEIGHT"
                    // would not match. Side files such as "height.png.meta" are dropped here.
                    if (!fileNameWithEverything.Contains(".meta"))
                    {
                        // The format test finds the text anywhere in the name, not only at the
                        // end, so "height_jpg.tga" enters this branch. All four branches do the
                        // same work, so their order never changes the result.
                        if (fileNameWithEverything.Contains("jpg"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            // setText writes into the clone's serialized Text, so the template's
                            // ButtonList must have that reference assigned.
                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            // Passing false keeps the clone's local position, rotation and scale
                            // rather than its world placement. The clone is added as the parent's
                            // last child.
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                        else if (fileNameWithEverything.Contains("png"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            // Reached only when the name holds "png" but not "jpg".
                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                        else if (fileNameWithEverything.Contains("tga"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                        else if (fileNameWithEverything.Contains("psd"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            // This is the last accepted format; a name holding none of the four
                            // strings, such as "height.exr", gets no button.
                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                    }
                }
            }
        }

        else
        {
            //determine the file and directory
            string[] files = Directory.GetFiles(Application.persistentDataPath);

            // Applies the same filters to every file directly in persistentDataPath, so height
            // maps there are listed for any model.
            foreach (string filePath in files)
            {
                string fileNameWithEverything = Path.GetFileName(filePath);

                // Filter out only files containing "height" or "Height"
                if (fileNameWithEverything.Contains("height") || fileNameWithEverything.Contains("Height"))
                {
                    if (!fileNameWithEverything.Contains(".meta"))
                    {
                        if (fileNameWithEverything.Contains("jpg"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                        else if (fileNameWithEverything.Contains("png"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                        else if (fileNameWithEverything.Contains("tga"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                        else if (fileNameWithEverything.Contains("psd"))
                        {
                            //spawn in the names under the scroll panel
                            GameObject newButton = Instantiate(buttonTemplate);

                            newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                            // Last clone step of the fallback loop; files in other formats add
                            // nothing to the list.
                            newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                            //change color
                            newButton.GetComponent<Image>().color = Color.white;
                        }
                    }
                }
            }
        }
    }
}
