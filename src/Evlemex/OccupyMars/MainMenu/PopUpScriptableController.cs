/*
 * Chooses and shows a save-version warning pop-up. MainButtonClick stores the save's version
 * string, and ChooseScriptableFromList compares versions to pick the take-longer or cannot-load
 * asset. InitPopUp then copies that asset's translation keys into three Translate components,
 * refreshes them and sets up the buttons before the inherited OpenPopUp runs.
 * currentSaveGameVersionString must be set before ChooseScriptableFromList runs, which
 * MainButtonClick does.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using UltimateSurvival;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.MainMenu
{
    public class PopUpScriptableController : PopUpController
    {
        [Header("Scriptable references")]
        [SerializeField] PopUpInfoScriptable cantLoadPopUp;

        [SerializeField] PopUpInfoScriptable takeLongerPopUp;

        [SerializeField] Translate mainInfoText;

        [SerializeField] Translate firstButtonInfoText;

        [SerializeField] Translate secondButtonInfoText;

        private string currentSaveGameVersionString;

        [SerializeField] PopUpInfoScriptable currentSaveGameVersionPopUp;

        [SerializeField] GameObject firstButton;
        [SerializeField] GameObject secondButton;

        public void MainButtonClick(string actualSaveGameVersion)
        {   
            // Check game version and based on it assign infos 
            currentSaveGameVersionString = actualSaveGameVersion;

            currentSaveGameVersionPopUp = ChooseScriptableFromList();
            
            // The result is null only when cantLoadPopUp is unassigned, since the choice is always
            // one of the two assets.
            if (currentSaveGameVersionPopUp != null)
            {
                InitPopUp(currentSaveGameVersionPopUp);
                OpenPopUp();
            }
        }

        public void InitPopUp(PopUpInfoScriptable popup)
        {
            mainInfoText.translation = popup.PopUpInfo;
            firstButtonInfoText.translation = popup.FirstButtonInfo;
            secondButtonInfoText.translation = popup.SecondButtonInfo;

            mainInfoText.Refresh();
            firstButtonInfoText.Refresh();
            secondButtonInfoText.Refresh();

            InitButtons(popup.ActiveButtons);
        }

        public void InitButtons(ActiveButtonsPopUp buttonsType)
        {
            // Enum values other than these three leave both buttons as they were.
            switch (buttonsType)
			{
				case ActiveButtonsPopUp.Left:
					firstButton.SetActive(true);
                secondButton.SetActive(false);

                // With one visible button, null is passed for both of its horizontal navigation
                // targets; with two buttons, each points both ways at the other.
                firstButton.GetComponent<Button>().SetNavigationLeft(null);
                firstButton.GetComponent<Button>().SetNavigationRight(null);
                break;

				case ActiveButtonsPopUp.Right:
					firstButton.SetActive(false);
                secondButton.SetActive(true);

                secondButton.GetComponent<Button>().SetNavigationLeft(null);
                secondButton.GetComponent<Button>().SetNavigationRight(null);
                break;
					

				case ActiveButtonsPopUp.Both:
					firstButton.SetActive(true);
                secondButton.SetActive(true);

                firstButton.GetComponent<Button>().SetNavigationLeft(secondButton.GetComponent<Button>());
                firstButton.GetComponent<Button>().SetNavigationRight(secondButton.GetComponent<Button>());
                secondButton.GetComponent<Button>().SetNavigationLeft(firstButton.GetComponent<Button>());
                secondButton.GetComponent<Button>().SetNavigationRight(firstButton.GetComponent<Button>());
					break;
			}
        }

        public PopUpInfoScriptable ChooseScriptableFromList()
        {
            // Two types of possible output
            currentSaveGameVersionPopUp = CheckSaveVersion(currentSaveGameVersionString, takeLongerPopUp.GameVersion) ? takeLongerPopUp : cantLoadPopUp;

            return currentSaveGameVersionPopUp;
        }

        /// <summary>
        /// Strips letters and spaces before parsing, so "v0.9" becomes "0.9". Returns true when the
        /// running Application.version is at least the template version and the save version is at
        /// most it. Save 0.9, template 1.0 and app 1.2 give true and the take-longer pop-up; save
        /// 1.1 gives false and the cannot-load pop-up.
        /// </summary>
        private bool CheckSaveVersion(string saveVersion, string gameVersion)
        {
            System.Version saveVersionObject, appVersionObject;

            try
            {
                saveVersionObject = new System.Version(Regex.Replace(saveVersion, @"[A-Za-z ]", ""));
                appVersionObject = new System.Version(Regex.Replace(gameVersion, @"[A-Za-z ]", ""));
                System.Version appVersionObjectReal = new System.Version(Regex.Replace(Application.version, @"[A-Za-z ]", ""));


                if (appVersionObjectReal >= appVersionObject && saveVersionObject <= appVersionObject)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any parse failure, such as a string left empty after stripping or a null input,
                // is logged and treated as not loadable.
                Debug.LogError("Bad version name");
                return false;
            }
        }      

        /// <summary>
        /// Splits on '.' and keeps only the parts that parse as int, logging the rest: "1.2.x"
        /// gives [1, 2].
        /// </summary>
        public List<int> StringToListOfInts(string version)
        {
            string[] numbersAsString = version.Split('.');

            List<int> splitVersionsList = new List<int>();

            foreach (string part in numbersAsString)
            {
                int number;
                if (int.TryParse(part, out number))
                {
                    splitVersionsList.Add(number);
                }
                else
                {
                    Debug.Log("Nieprawidłowy format liczby: " + part);
                }
            }

            return splitVersionsList;
        }
    }
}
