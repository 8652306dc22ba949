/*
 * Fills a scroll list with main-texture image buttons for one model, picked by elimination rather
 * than by a keyword. Start reads the label of the object named "butt(Clone)", drops its last four
 * characters to get a folder name, and scans that folder under persistentDataPath, or the
 * persistentDataPath root when the folder is missing. Each file whose name has none of the
 * map-type markers, is not a .meta file, and contains jpg, png, tga or psd gets a white-tinted
 * clone of the template button, labelled with the file name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class MainTextureList : MonoBehaviour
{
    /// <summary>
    /// The prototype for every row; each clone is attached to this template's parent, so the
    /// template must already sit inside the list container.
    /// </summary>
    [SerializeField]
    private GameObject buttonTemplate;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find matches only an active object with this exact name, and a missing object
        // makes the chained call throw before any list is built.
        string cases = GameObject.Find("butt(Clone)").GetComponentInChildren<Text>().text;
        // Removes the last four characters, so "crate.obj" becomes the folder name "crate". Labels
        // shorter than four characters make Remove throw.
        string casess = cases.Remove(cases.Length - 4);
        string makePath = Path.Combine(Application.persistentDataPath, casess);

        // When the per-model folder is absent, the else branch scans the root of
        // persistentDataPath with the same rules.
        if (Directory.Exists(makePath))
        {
            // Lists top-level files as full paths, in file-system order, which is not guaranteed
            // to be sorted.
            string[] files = Directory.GetFiles(makePath);

            foreach (string filePath in files)
            {
                // Tests run on the bare file name, so folder names in the path cannot exclude or
                // admit a file.
                string fileNameWithEverything = Path.GetFileName(filePath);

                // A file passes only if its name contains none of these substrings. Tests are
                // case-sensitive and match anywhere in the name, so "crate_albedo.png" passes,
                // "crate_Normal.png" fails on "Normal", "crate_nm.png" fails on "nm", and
                // "crate_Spec.png" passes because only lowercase "spec" is tested. The same
                // condition also drops .meta files.
                if (!fileNameWithEverything.Contains("metallic") && !fileNameWithEverything.Contains("Metallic") && !fileNameWithEverything.Contains("normal") && !fileNameWithEverything.Contains("Normal") && !fileNameWithEverything.Contains("NM") && !fileNameWithEverything.Contains("nm") && !fileNameWithEverything.Contains("bump") && !fileNameWithEverything.Contains("Bump") && !fileNameWithEverything.Contains("height") && !fileNameWithEverything.Contains("Height") && !fileNameWithEverything.Contains("occlusion") && !fileNameWithEverything.Contains("Occlusion") && !fileNameWithEverything.Contains("detail") && !fileNameWithEverything.Contains("Detail") && !fileNameWithEverything.Contains("second") && !fileNameWithEverything.Contains("Second") && !fileNameWithEverything.Contains("SM") && !fileNameWithEverything.Contains("sm") && !fileNameWithEverything.Contains("spec") && !fileNameWithEverything.Contains(".meta"))
                {
                    // The format check is also a substring test, so "crate_jpg.tga" lands here.
                    // Every branch does identical work, so branch order never changes the result.
                    if (fileNameWithEverything.Contains("jpg"))
                    {
                        //spawn in the names under the scroll panel
                        GameObject newButton = Instantiate(buttonTemplate);

                        // setText sets the label through the clone's ButtonList, whose Text must
                        // be assigned on the template.
                        newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                        // With false, the clone keeps its local position, rotation and scale under
                        // the new parent, and it is appended as the last child.
                        newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                        //change color
                        newButton.GetComponent<Image>().color = Color.white;
                    }
                    else if (fileNameWithEverything.Contains("png"))
                    {
                        //spawn in the names under the scroll panel
                        GameObject newButton = Instantiate(buttonTemplate);

                        // Reached only for names holding "png" but not "jpg".
                        newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                        newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                        //change color
                        newButton.GetComponent<Image>().color = Color.white;
                    }
                    else if (fileNameWithEverything.Contains("tga"))
                    {
                        //spawn in the names under the scroll panel
                        GameObject newButton = Instantiate(buttonTemplate);

                        // Reached when neither "jpg" nor "png" appears in the name.
                        newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                        newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                        //change color
                        newButton.GetComponent<Image>().color = Color.white;
                    }
                    else if (fileNameWithEverything.Contains("psd"))
                    {
                        //spawn in the names under the scroll panel
                        GameObject newButton = Instantiate(buttonTemplate);

                        // This is the last accepted format; names with none of the four strings
                        // get no button.
                        newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                        newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                        //change color
                        newButton.GetComponent<Image>().color = Color.white;
                    }
                }
            }
        }

        else
        {
            //determine the file and directory
            string[] files = Directory.GetFiles(Application.persistentDataPath);

            // The fallback lists every passing file in persistentDataPath, not just files for one
            // model.
            foreach (string filePath in files)
            {
                string fileNameWithEverything = Path.GetFileName(filePath);

                // This is the same exclusion list as the subfolder branch; a change to one copy is
                // not picked up by the other.
                if (!fileNameWithEverything.Contains("metallic") && !fileNameWithEverything.Contains("Metallic") && !fileNameWithEverything.Contains("normal") && !fileNameWithEverything.Contains("Normal") && !fileNameWithEverything.Contains("NM") && !fileNameWithEverything.Contains("nm") && !fileNameWithEverything.Contains("bump") && !fileNameWithEverything.Contains("Bump") && !fileNameWithEverything.Contains("height") && !fileNameWithEverything.Contains("Height") && !fileNameWithEverything.Contains("occlusion") && !fileNameWithEverything.Contains("Occlusion") && !fileNameWithEverything.Contains("detail") && !fileNameWithEverything.Contains("Detail") && !fileNameWithEverything.Contains("second") && !fileNameWithEverything.Contains("Second") && !fileNameWithEverything.Contains("SM") && !fileNameWithEverything.Contains("sm") && !fileNameWithEverything.Contains("spec") && !fileNameWithEverything.Contains(".meta"))
                {
                    if (fileNameWithEverything.Contains("jpg"))
                    {
                        //spawn in the names under the scroll panel
                        GameObject newButton = Instantiate(buttonTemplate);

                        newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                        // Same parenting as in the subfolder branch, so both paths fill one
                        // container.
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
                        // Final clone step of the fallback loop; other extensions add nothing to
                        // the list.
                        newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                        //change color
                        newButton.GetComponent<Image>().color = Color.white;
                    }
                }
            }
        }
    }
}
