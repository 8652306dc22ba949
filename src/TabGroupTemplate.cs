/*
 * Base tab group. Each button in tabButtons shows the objectsToSwap entry at its own index and
 * hides the others, and selectedKeeper then marks the button as selected. Start opens the first
 * tab, and subclasses override Start and OnTabSelected. onBackSelectButton reselects a tab after
 * onReturnWaitDuration, counted in scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabGroupTemplate : MonoBehaviour
{
    [SerializeField] protected List<Button> tabButtons;
    protected Button selectedTab;
    [SerializeField] protected float onReturnWaitDuration;
    [SerializeField] protected List<GameObject> objectsToSwap;
    [SerializeField] protected ButtonKeepSelectedStatus selectedKeeper;
    protected virtual void Start()
    {
        // tabButtons needs at least one entry, or this throws.
        OnTabSelected(tabButtons[0]);
    }

    public virtual void OnTabSelected(Button button)
    {
        // A button not in the list gives -1, so every page is hidden.
        int index = tabButtons.IndexOf(button);

        for (int i = 0; i < objectsToSwap.Count; i++)
        {
            if (i == index)
            {
                objectsToSwap[i].SetActive(true);
            }
            else
            {
                objectsToSwap[i].SetActive(false);
            }
        }

        selectedKeeper.ChangeToSelected(button);

    }

    public List<Button> GetTabButtons()
    {
        // Returns the list itself, so callers that change it also change this group's tabs.
        return tabButtons;
    }

    public void onBackSelectButton(Button button)
    {
        StartCoroutine(onBacktoMenuCoroutine(button));
    }

    private IEnumerator onBacktoMenuCoroutine(Button button)
    {

        // Scaled time: the wait does not finish while Time.timeScale is 0.
        yield return new WaitForSeconds(onReturnWaitDuration);
        OnTabSelected(button);

    }



}
