using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class ListControl : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonTemplate;

    void Start()
    {
        // Writes the data folder path to the console.
        print(Application.persistentDataPath);
        //determine the directory for folders/higher levels
        string[] fold = Directory.GetDirectories(Application.persistentDataPath, "*", SearchOption.TopDirectoryOnly);
        
        //determine the file and directory for obj files
        string[] files = Directory.GetFiles(Application.persistentDataPath);

        // Folder buttons are created before file buttons, so folders come first in the panel.
        foreach (string folderPath in fold)
        {
            //determine the folder
            DirectoryInfo info = new DirectoryInfo(folderPath);
            // Names containing "Unity" or "Crashes" are skipped below; the match is case-sensitive
            // and anywhere in the name.
            string folderName = info.Name;

            //weed out these files
            if (!folderName.Contains("Unity") && !folderName.Contains("Crashes"))
            {
                //spawn in the names under the scroll panel
                GameObject newButton = Instantiate(buttonTemplate);
                // Clones are activated so they show whatever the template's own state is.
                newButton.SetActive(true);

                newButton.GetComponent<ButtonList>().setText(folderName);
                newButton.transform.SetParent(buttonTemplate.transform.parent, false);
            }
        }

        //create the file buttons
        foreach (string filePath in files)
        {
            // "obj" is matched anywhere in the name, so e.g. "object.png" also gets a button.
            string fileNameWithEverything = Path.GetFileName(filePath);

            // Filter out only files containing "obj"
            if (fileNameWithEverything.Contains("obj"))
            {
                //spawn in the names under the scroll panel
                GameObject newButton = Instantiate(buttonTemplate);
                newButton.SetActive(true);

                newButton.GetComponent<ButtonList>().setText(fileNameWithEverything);
                newButton.transform.SetParent(buttonTemplate.transform.parent, false);
            }
            
        }
    }
}
