/*
 * Handles Escape in the main menu: while the first main panel is active it opens the exit pop-up.
 * Otherwise it presses the back button of the first active panel that shows one.
 */
using UnityEngine;

public class EscControllerMainMenu : MonoBehaviour
{
    public MainMenuManager menuManager;
    public PopUpController exitPopUpController;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!menuManager.MainPanels[0].activeSelf)
            {
                foreach (GameObject item in menuManager.MainPanels)
                {
                    // The back button is taken to be the second child of the panel's first child.
                    if (item.activeSelf && item.transform.GetChild(0).GetChild(1).gameObject.activeSelf)
                    {
                        item.transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                        return;
                    }
                }            
            }
            else
            {
                exitPopUpController.OpenPopUp();
            }
        }
    }
}
