/*
 * Shows one robot at a time from availableRobots: name, image, current task, target text, task
 * buttons and property bars. Left and right switching wraps around the list. AddRobot clones a
 * prefab for each new RobotAI object, and DeleteRobot destroys one and renumbers the rest. When
 * the list is empty, only the no-robot template is visible. Button and property widgets come from
 * fixed pools that are hidden and then refilled on every Initialize.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using System.Linq;
using TaskPanel;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class RobotTaskPanel : MonoBehaviour
{
    /// <summary>
    /// ToggleContent always makes exactly one of these two objects active.
    /// </summary>
    [SerializeField]
    GameObject noRobotTemplate;
    [SerializeField]
    GameObject robotContent;

    public TextMeshProUGUI currentTaskText;
    [SerializeField]
    private TextMeshProUGUI currentTargetText;
    [SerializeField] 
    protected Image currentTaskImage;
    public Image CurrentTaskImage { get { return currentTaskImage; } }

    public TextMeshProUGUI robotName;
    public Image robotImage;

    /// <summary>
    /// Pool of labels whose parent objects carry the Buttons. A robot offering more buttons than
    /// this list holds makes SetButtons index past its end.
    /// </summary>
    public List<TextMeshProUGUI> buttonsTexts;
    public List<RobotPropertyUI> properties;

    [Space]
    public List<RobotTask.BaseRobotType> availableRobots;
    [Space]
    public RobotTask.BaseRobotType currentRobot;
    /// <summary>
    /// Index in availableRobots of the robot on display. OnRobotChange and DeleteRobot keep it in
    /// step with currentRobot.
    /// </summary>
    public int currentSelected = 0;

    [SerializeField]
    CategoriesController categorySelection;
    public CategoriesController CategorySelection { get { return categorySelection; } }

    [SerializeField]
    CategoryItemsController categoryItems;
    public CategoryItemsController CategoryItemsSelection { get { return categoryItems; } }

    /// <summary>
    /// Each robot placed in the list ahead of time is given its list index as ID, and the first one
    /// is displayed.
    /// </summary>
    public void Awake()
    {
        if(availableRobots.Count == 0)
        {
            ToggleContent(false);
            return;
        }
        for (int i = 0; i < availableRobots.Count; i++)
        {
            availableRobots[i].Init(i);
        }
        Initialize(availableRobots[0]);
    }

    /// <summary>
    /// currentRobot is assigned before SetButtons and SetProperties because both read it.
    /// </summary>
    public void Initialize(RobotTask.BaseRobotType robot)
    {
        currentRobot = robot;
        robotName.text = robot.RobotName;
        robotImage.sprite = robot.RobotImage;
        currentTaskText.text = robot.CurrentTaskName;
        currentTaskImage.sprite = robot.CurrentTaskImage;
        currentTargetText.text = robot.CurrentTaskTarget;
        SetButtons();
        SetProperties();

        ToggleContent(true);
    }

    void ToggleContent(bool showContent)
    {
        robotContent.SetActive(showContent);
        noRobotTemplate.SetActive(!showContent);
    }

    /// <summary>
    /// Hides every bar, then fills one bar per robot property in order. A robot with more
    /// properties than the pool holds would overrun it.
    /// </summary>
    public void SetProperties()
    {
        foreach (var property in properties)
        {
            property.nameText.transform.parent.gameObject.SetActive(false);
        }

        int index = 0;
        foreach (var property in currentRobot.RobotProperties)
        {
            properties[index].nameText.transform.parent.gameObject.SetActive(true);
            properties[index].Init(property.PropertyName, property.currentValue);
            index++;
        }
    }

    [SerializeField]
    ChangePanel changePanel;

    /// <summary>
    /// The robot supplies its button labels through the out list, and each label also renames its
    /// button's GameObject. The listener reads the currentRobot field when clicked, so the click
    /// goes to whichever robot is displayed at that moment.
    /// </summary>
    public void SetButtons()
    {
        foreach (var buttonText in buttonsTexts)
        {
            buttonText.transform.parent.gameObject.SetActive(false);
        }

        int i = 0;
        Button lastTempButton = null;
        currentRobot.SetButtons(out List<string> buttonTexts);
        int buttonCount = buttonTexts.Count;
        foreach (var buttonText in buttonTexts)
        {
            buttonsTexts[i].transform.parent.gameObject.SetActive(true);
            buttonsTexts[i].text = buttonText;
            buttonsTexts[i].transform.parent.name = buttonText;
            Button button = buttonsTexts[i].transform.parent.GetComponent<Button>();
            button.onClick.AddListener(() => currentRobot.OnTaskButtonClick());

            // Only the first filled button becomes the panel's firstSelected, and the last
            // selection is cleared.
            if(lastTempButton == null)
            {
                changePanel.firstSelected = button.gameObject;
                changePanel.SetLastSelected(null);
            }
            lastTempButton = button;
            i++;
        }
        
        SetTaskBtnNav(buttonsTexts, buttonCount);
    }

    /// <summary>
    /// Links the first count buttons into a wrapping up/down loop. With 3 buttons, 0 goes up to 2
    /// and down to 1, and 2 goes up to (2+2)%3 = 1 and down to 0. A single button points to itself
    /// both ways.
    /// </summary>
    public void SetTaskBtnNav(List<TextMeshProUGUI> buttonTexts, int count)
    {
        for(int i = 0; i < count; i++)
        {
            if(i == 0 && count != 1)
            {
                UltimateSurvival.Extensions.SetNavigationUp(buttonTexts[i].transform.parent.GetComponent<Button>(), buttonTexts[count - 1].transform.parent.GetComponent<Button>());
                UltimateSurvival.Extensions.SetNavigationDown(buttonTexts[i].transform.parent.GetComponent<Button>(), buttonTexts[i + 1].transform.parent.GetComponent<Button>());
            }
            else if (i == count - 1)
            {
                UltimateSurvival.Extensions.SetNavigationUp(buttonTexts[i].transform.parent.GetComponent<Button>(), buttonTexts[(i + count - 1) % count].transform.parent.GetComponent<Button>());
                UltimateSurvival.Extensions.SetNavigationDown(buttonTexts[i].transform.parent.GetComponent<Button>(), buttonTexts[0].transform.parent.GetComponent<Button>());
            }
            else
            {
                UltimateSurvival.Extensions.SetNavigationUp(buttonTexts[i].transform.parent.GetComponent<Button>(), buttonTexts[i - 1].transform.parent.GetComponent<Button>());
                UltimateSurvival.Extensions.SetNavigationDown(buttonTexts[i].transform.parent.GetComponent<Button>(), buttonTexts[i + 1].transform.parent.GetComponent<Button>());
            }
        }
    }

    public void OnRobotChangeRight()
    {
        OnRobotChange(1);
    }

    public void OnRobotChangeLeft()
    {
        OnRobotChange(-1);
    }

    /// <summary>
    /// Wraps in both directions. With 3 robots, +1 from index 2 goes to 0 and -1 from 0 goes to 2.
    /// </summary>
    public void OnRobotChange(int change)
    {
        currentSelected += change;
        if(currentSelected >= availableRobots.Count)
        {
            currentSelected = 0;
        }
        else if (currentSelected < 0)
        {
            currentSelected = availableRobots.Count - 1;
        }
        Initialize(availableRobots[currentSelected]);
        changePanel.SelectLastSelected();
    }

    /// <summary>
    /// Amounts above 1 are appended, so "Ore" with 3 gives "Ore 3x". The text is always stored on
    /// the robot but only written to the label when that robot is displayed. The status panel is
    /// shown exactly when the text is non-empty, whichever robot it belongs to.
    /// </summary>
    public void SetTargetText(string text, int amount, RobotTask.BaseRobotType robot)
    {
        string finalText = null;
        if (amount > 1)
        {
            finalText = $"{text} {amount}x";
        }
        else
        {
            finalText = $"{text}";
        }

        robot.CurrentTaskTarget = finalText;
        if(robot == currentRobot)
        {
            currentTargetText.text = finalText;
        }

        if(finalText == null || finalText == "")
        {
            SetActiveTargetStatus(false);
        }
        else
        {
            SetActiveTargetStatus(true);
        }
    }

    [SerializeField]
    GameObject targetStatusPanel;
    public void SetActiveTargetStatus(bool setActive)
    {
        targetStatusPanel.SetActive(setActive);
    }

    /// <summary>
    /// An empty text with amount 0 yields "", which hides the target status panel.
    /// </summary>
    public void ClearTargetText(RobotTask.BaseRobotType robot)
    {
        SetTargetText("", 0, robot);
    }

    /// <summary>
    /// Only changes the label; the robot's stored task name is left as it was.
    /// </summary>
    public void OnTaskSelected(string taskName)
    {
        currentTaskText.text = taskName;
    }

    [SerializeField]
    GameObject robots;

    [SerializeField]
    RobotTask.BaseRobotType defaultRobotTypePrefab;

    #region public procedures
    /// <summary>
    /// Returns the existing entry when the RobotAI's GameObject is already listed. Otherwise the
    /// new entry's name and ID use its list position, so the first robot gets ID 0. Only the very
    /// first robot is displayed automatically.
    /// </summary>
    public RobotTask.BaseRobotType AddRobot(RobotTask.RobotAI newRobotAI)//Creates new RobotPrefab type and adds it to the existing ones on this panel.
    {
        //Check if this robot is already added
        RobotTask.BaseRobotType findRobotType = GetRobot(newRobotAI.gameObject);
        if (findRobotType != null)
        {
            return findRobotType;
        }

        //Setup new robotType
        RobotTask.BaseRobotType newRobotType = Instantiate(defaultRobotTypePrefab, robots.transform);
        newRobotType.transform.parent = robots.transform;
        newRobotType.Robot = newRobotAI.gameObject;
        newRobotType.RobotAI = newRobotAI;

        availableRobots.Add(newRobotType);

        newRobotType.RobotName = Language.Get(KeyTranslation.SpottyDefaultName) + " ID " + (availableRobots.Count - 1);
        newRobotType.Init(availableRobots.Count-1);


        if (availableRobots.Count == 1)
        {
            Initialize(newRobotType);
        }

        return newRobotType;
    }

    /// <summary>
    /// Linear search by the robot GameObject; returns null when nothing matches.
    /// </summary>
    private RobotTask.BaseRobotType GetRobot(GameObject robotObj)
    {
        foreach (var robot in availableRobots)
        {
            if (robot.Robot == robotObj)
            {
                return robot;
            }
        }

        return null;
    }

    /// <summary>
    /// IndexOf gives -1 for an unknown robot, and indexing with -1 raises
    /// ArgumentOutOfRangeException. That is caught and logged, and nothing is changed. When the
    /// displayed robot is deleted, the display first moves one step left. With a single robot it
    /// stays on that same robot, which then leaves an empty list.
    /// </summary>
    public void DeleteRobot(RobotTask.BaseRobotType targetRobot)
    {
        try
        {
            int robotIndex = availableRobots.IndexOf(targetRobot);

            if (currentRobot == availableRobots[robotIndex])
            {
                OnRobotChangeLeft();
            }

            Destroy(availableRobots[robotIndex].gameObject);
            availableRobots.RemoveAt(robotIndex);


        }
        catch (System.ArgumentOutOfRangeException)
        {
            Debug.Log("Robot with this ID is not saved in panel");
            return;
        }


        // An empty list falls back to the no-robot template. Otherwise IDs are renumbered to list
        // positions, e.g. removing index 1 of three turns the old 2 into 1, and the selection follows the shown robot.
        if (availableRobots.Count == 0)
        {
            ToggleContent(false);
            return;
        }
        for(int i = 0; i < availableRobots.Count; i++)
        {
            availableRobots[i].RobotID = i;
        }
        currentSelected = availableRobots.IndexOf(currentRobot);
    }

    #endregion

    /// <summary>
    /// Alpha 0.2 when transparent, otherwise fully opaque; the colour's RGB is kept.
    /// </summary>
    public void changeRobotImageAlphaToTransparent(bool setToTransparent)
    {
        Color setColor = robotImage.color;
        if(setToTransparent)
        {
            setColor.a = 0.20f;
        }
        else
        {
            setColor.a = 1f;
        }
        robotImage.color = setColor;
    }
}

/// <summary>
/// Init treats values as 0–100 and stores the fraction. For example, 75 fills the bar to 0.75, and
/// currentValue also holds 0.75.
/// </summary>
[System.Serializable]
public class RobotPropertyUI
{
    public TextMeshProUGUI nameText;
    public Image valueBar;

    public string currentName;
    public float currentValue;

    public void Init(string newName, float newValue)
    {
        nameText.text = currentName = newName;
        valueBar.fillAmount = currentValue = (newValue / 100f);
    }
}
