/*
 * Manages one category section: a header button that shows or hides its list of board buttons, and
 * the cloned buttons for the boards added to it. The open flag drives whether the buttons' parent
 * object is active. After each change the controller rebuilds navigation. Adding a board while the
 * tablet panel is hidden and no data is loading switches to the "TechBoards" group. Shortly after,
 * the category opens and the new button is clicked and selected.
 */
using Category = Evlemex.OccupyMars.TechTree.TechTreeEnums.Category;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class TechBoardCategory : MonoBehaviour
{
    public Category category;

    [SerializeField]
    Button categoryHeader;
    public Button CategoryHeader { get { return categoryHeader; } }

    [SerializeField]
    List<TechBoard> techBoards;
    public List<TechBoard> TechBoards { get { return techBoards; } }

    [SerializeField]
    List<Button> techBoardsButtons;
    public List<Button> TechBoardsButtons { get { return techBoardsButtons; } }

    [SerializeField]
    GameObject exampleTechBoard;

    [SerializeField]
    Transform techBoardsButtonsParent;

    [SerializeField]
    bool isCategoryButtonOpen;
    public bool IsCategoryButtonOpen { get { return isCategoryButtonOpen; } set { isCategoryButtonOpen = value; } }

    [SerializeField]
    TechBoardsController techBoardController;

    /// <summary>
    /// Always starts closed, whatever value was serialized.
    /// </summary>
    void Start()
    {
        isCategoryButtonOpen = false;
        RefreshTechBoardButtons();
        techBoardController.RefreshCategoryButtonsNavigation();
        techBoardController.RefreshButtonsNavigation(this);
    }

    /// <summary>
    /// Opening goes through the controller so every other category closes.
    /// </summary>
    public void OnCategoryClick()
    {
        if (!isCategoryButtonOpen)
        {
            techBoardController.OpenOnlyThisCategory(this);
        }
        else
        {
            CloseCategories();
        }
        techBoardController.RefreshCategoryButtonsNavigation();
        techBoardController.RefreshButtonsNavigation(this);
    }

    /// <summary>
    /// Duplicates are found by reference and ignored. techBoards and techBoardsButtons grow
    /// together, so index i of one matches index i of the other.
    /// </summary>
    public void CreateTechBoard(TechBoard techBoard)
    {
        bool isInList = false;
        foreach (var board in techBoards)
        {
            if (board == techBoard)
            {
                isInList = true;
                break;
            }
        }
        if (!isInList)
        {
            GameObject newTechBoard = Instantiate(exampleTechBoard, techBoardsButtonsParent);
            newTechBoard.SetActive(true);
            newTechBoard.GetComponent<TechBoardButton>().SetTechBoard(techBoard);
            techBoards.Add(techBoard);
            techBoardsButtons.Add(newTechBoard.GetComponent<Button>());
            // While closed, the parent is already inactive, so the new button stays hidden.
            if (isCategoryButtonOpen)
            {
                RefreshTechBoardButtons();
            }

            // A controller parent with CanvasGroup alpha 0 counts as hidden. This step is skipped
            // while DataManager.isLoadData is set.
            if (techBoardController.transform.parent.GetComponent<CanvasGroup>().alpha == 0 && !DataManager.isLoadData)
            {
                MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup("TechBoards");
                // The coroutine belongs to DataManager.Instance, so deactivating this category's
                // object does not stop it.
                DataManager.Instance.StartCoroutine(OpenTabletOnThisTechBoardCoroutine(newTechBoard.GetComponent<Button>()));
            }
        }
    }

    public IEnumerator OpenTabletOnThisTechBoardCoroutine(Button newTechBoard)
    {
        // Real-time wait, unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(.2f);

        OpenTabletOnThisTechBoard(newTechBoard);
    }

    /// <summary>
    /// A closed category is opened by invoking its header's onClick. The new button is only clicked
    /// and selected while the touchscreen canvas is active.
    /// </summary>
    public void OpenTabletOnThisTechBoard(Button newTechBoard)
    {
        if (isCategoryButtonOpen)
        {
            techBoardController.RefreshCategoryButtonsNavigation();
            techBoardController.RefreshButtonsNavigation(this);
        }
        else
        {
            CategoryHeader.GetComponent<Button>().onClick.Invoke();
        }
        if (MonoSingleton<PlayerTouchscreen>.Instance.canvas.activeSelf)
        {
            newTechBoard.onClick.Invoke();
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.setSelected(newTechBoard.gameObject);
        }
    }

    public void RefreshTechBoardButtons()
    {
        techBoardsButtonsParent.gameObject.SetActive(isCategoryButtonOpen);
    }

    public void CloseCategories()
    {
        isCategoryButtonOpen = false;
        RefreshTechBoardButtons();
    }

    public void OpenCategories()
    {
        isCategoryButtonOpen = true;
        RefreshTechBoardButtons();
    }
}
