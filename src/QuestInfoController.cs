/*
 * Manages one info panel shared by a list of buttons. Selecting a button collapses the previous
 * one, sizes the panel from the count of active objective rows, grows the button by the panel's
 * height and reparents the panel under it. Collapsing subtracts the panel height again and moves
 * the panel back beside the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestInfoController : MonoBehaviour
{
    [SerializeField] private RectTransform infoPanel;
    [SerializeField] private Transform objectivesContent;
    [SerializeField] private GridLayoutGroup gridLayoutGroup;
    [SerializeField] private Button previousSelectedButton;
    /// <summary>
    /// Overwritten in Start with the panel's height as laid out, so the inspector value is not
    /// used.
    /// </summary>
    [SerializeField] private float defaultInfoPanelSize;
    [SerializeField] private UIScrollInputGiverQuestLogPanel uiScrollInputGiver;
    
    [SerializeField] private bool isOpen;
    private bool firstOpening;
    public bool FirstOpening { get => firstOpening; set => firstOpening = value; }

    private void Start()
    {
        isOpen = false;
        // FirstOpening must be set before Start runs to show the panel at once; otherwise it
        // starts hidden.
        if(firstOpening)
            infoPanel.gameObject.SetActive(firstOpening);
        else
            infoPanel.gameObject.SetActive(isOpen);
        defaultInfoPanelSize = infoPanel.sizeDelta.y;
    }

    public void ButtonSelection(Button button)
    {
        // The previous button is collapsed before the panel is resized, so it shrinks by the same
        // height it grew by.
        if(previousSelectedButton != null)
            TurnOffInfo(previousSelectedButton);
        
        previousSelectedButton = button;

        ResizeInfoPanel();

        ButtonSelectionBase(button);
    }

    public void ButtonSelectionBase(Button button)
    {
        TurnOnInfo(button);
        infoPanel.gameObject.SetActive(true);
        uiScrollInputGiver.changeDescriptionRaycast();
    }
    public void ButtonSelectionMainQuests(Button button)
    {
        if(previousSelectedButton != null)
            TurnOffInfo(previousSelectedButton);
        
        previousSelectedButton = button;

        ResizeInfoPanel(true);

        ButtonSelectionBase(button);
    }
    
    public void TurnOnInfo(Button button)
    {
        isOpen = true;
        var buttonRectTransform = button.gameObject.GetComponent<RectTransform>();

        buttonRectTransform.sizeDelta = new Vector2(buttonRectTransform.sizeDelta.x,
            buttonRectTransform.sizeDelta.y + infoPanel.sizeDelta.y);
        
        AttachInfoPanelToButton(button);
    }

    private float CountObjectives()
    {
        // A float count lets the row maths below divide without integer truncation.
        var counter = 0f;
        
        foreach (Transform objective in objectivesContent)
        {
            if (objective.gameObject.activeSelf)
            {
                counter = counter + 1f;
            }
        }

        return counter;
    }
    
    public void ResizeInfoPanel(bool isMain = false)
    {
        var countObjectives =CountObjectives();

        if (isMain)
        {
            // Main quests use a fixed height of 220 regardless of the objective count.
            infoPanel.sizeDelta = new Vector2(infoPanel.sizeDelta.x, 220);
            return;
        }
        
        if (countObjectives > 2)
        {
            // Objectives sit two per row, and the default height already fits one row. Five
            // objectives give CeilToInt(2.5) = 3 rows, so the panel becomes default plus two cell
            // heights; one or two objectives give the default.
            var infoPanelSize = defaultInfoPanelSize +
                                (Mathf.CeilToInt(countObjectives / 2f) - 1) * gridLayoutGroup.cellSize.y;
            
            infoPanel.sizeDelta = new Vector2(infoPanel.sizeDelta.x, infoPanelSize );
            
            return;
        }
        
        infoPanel.sizeDelta = new Vector2(infoPanel.sizeDelta.x, defaultInfoPanelSize );
    }
    
    public void AttachInfoPanelToButton(Button button)
    {
        infoPanel.transform.SetParent(button.transform);
    }

    public void ChangeInfoPosInHierarchy(int index)
    {
        infoPanel.transform.SetSiblingIndex(index);
    }

    public void TurnOffInfo(Button button)
    {
        isOpen = false;
        var buttonRectTransform = button.gameObject.GetComponent<RectTransform>();

        // A button at 40 or less is set to 40 rather than shrunk further.
        if (buttonRectTransform.sizeDelta.y > 40)
        {
            buttonRectTransform.sizeDelta = new Vector2(buttonRectTransform.sizeDelta.x,
                buttonRectTransform.sizeDelta.y - infoPanel.sizeDelta.y);
        }
        else
        {
            buttonRectTransform.sizeDelta = new Vector2(buttonRectTransform.sizeDelta.x, 40);
        }
        
        infoPanel.transform.SetParent(button.transform.parent);
    }

    public void TurnOffInfo()
    {
        if (!isOpen)
            return;
        isOpen = false;
        // Relies on the panel still being parented to the expanded button, whose height is reduced
        // here.
        var buttonRectTransform = infoPanel.parent.gameObject.GetComponent<RectTransform>();

        buttonRectTransform.sizeDelta = new Vector2(buttonRectTransform.sizeDelta.x,
            buttonRectTransform.sizeDelta.y - infoPanel.sizeDelta.y);

        infoPanel.transform.SetParent(buttonRectTransform.transform.parent);
        infoPanel.gameObject.SetActive(isOpen);
        TurnOffInfo(previousSelectedButton);


    }
}
