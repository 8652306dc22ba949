/*
 * Extends TabGroupTemplate for a multi-step profile editor. The first two tabs show a Next button
 * and later tabs show Accept; page 1 zooms the avatar view in and page 2 zooms it out. After
 * swapping pages, it records the tab as the last selected object in the master ChangePanel and
 * focuses the page's entry in firtSelectables. It replaces the base OnTabSelected and does not
 * call it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UltimateSurvivalMod;

public class TabGroupProfileDetails :TabGroupTemplate
{
    [SerializeField] protected List<GameObject> firtSelectables;

    [SerializeField] protected GameObject viewControl;

    [SerializeField] private GameObject acceptButton;
    [SerializeField] private GameObject nextButton;

    public override void OnTabSelected(Button button)
    {
        int index = tabButtons.IndexOf(button);

        // Index 0 or 1 shows Next, and index 2 or higher shows Accept. A button not in the list
        // (-1) also shows Next.
        if (index<2)
        { 
            nextButton.SetActive(true);
            acceptButton.SetActive(false);
        }
        else
        {
            nextButton.SetActive(false);
            acceptButton.SetActive(true);
        }




        for (int i = 0; i < objectsToSwap.Count; i++)
        {
            if (i == index)
            {
                objectsToSwap[i].SetActive(true);
                // Only pages 1 and 2 change the avatar zoom; page 0 leaves it as it was.
                if (i == 1)
                {
                    viewControl.GetComponent<PlayerProfileAvatarViewControl>().zoomUp();
                }
                else if (i==2)
                {
                    viewControl.GetComponent<PlayerProfileAvatarViewControl>().zoomDown();
                }
            }
            else
            {
                objectsToSwap[i].SetActive(false);
            }
        }

        selectedKeeper.ChangeToSelected(button);

        GameControllerSecond.MasterChangePanel.SetLastSelected(button.gameObject);
        GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);

        SetSelectedButton(index);
    }

    public void SetSelectedButton(int index)
    {
        // firtSelectables must have an entry for every tab index.
        EventSystem.current.SetSelectedGameObject(firtSelectables[index]);
    }



}
