using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Fills the scroll panel with buttons for detail images found in the folder named by the
/// "butt(Clone)" label.
/// </summary>
public class DetailMaskList : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonTemplate;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find returns the first active object with this name, or null, which throws
        // here. Unity adds "(Clone)" to instantiated copies.
        string cases = GameObject.Find("butt(Clone)").GetComponentInChildren<Text>().text;
        // Drops the last four characters, e.g. "tree.obj" becomes "tree"; a label shorter than
        // four characters throws.
        string casess = cases.Remove(cases.Length - 4);

        //determine the file and directory
        string[] files = Directory.GetFiles(Path.Combine(Application.persistentDataPath, casess));

        // GetFiles lists top-level files only, in no guaranteed order, and throws if the folder
        // does not exist.
        foreach (string filePath in files)
        {
            // Contains is case-sensitive, so only the two spellings checked below match.
            string fileNameWithEverything = Path.GetFileName(filePath);

            // Filter out only files containing "detail" or "Detail"
            if (fileNameWithEverything.Contains("detail") || fileNameWithEverything.Contains("Detail"))
            {
                // Unity .meta sidecars such as "x_detail.jpg.meta" also contain "jpg", so they are
                // dropped before the extension checks.
                if (!fileNameWithEverything.Contains(".meta"))
                {
                    // Extensions match anywhere in the name, not only at the end; all four
                    // branches do the same thing.
                    if (fileNameWithEverything.Contains("jpg"))
                    {
                        //spawn in the names under the scroll panel
                        GameObject newButton = Instantiate(buttonTemplate);

                        newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                        // worldPositionStays false lets the panel's layout place the clone. No
                        // SetActive call here, so each clone keeps the template's active state.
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
                        newButton.transform.SetParent(buttonTemplate.transform.parent, false);

                        //change color
                        newButton.GetComponent<Image>().color = Color.white;
                    }
                }
            }
        }
    }
}
