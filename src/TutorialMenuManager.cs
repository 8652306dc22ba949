/*
 * Runs the tutorial overlay: a background canvas that shows translated message panels. It tracks
 * whether the overlay is active and remembers the last message key, so a skip question can be
 * answered and the same message restored. ToggleSkipButton wires the skip flow. The skip button
 * shows the question and swaps in the confirm buttons. Continue restores the message, and
 * skip-tutorial runs the caller's action and then clears the listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialMenuManager : UIMenuManager
{
    [SerializeField] private GameObject backgroundCanvas;
    [SerializeField] private TutorialPanels tutorialPanels;
    [SerializeField] private Transform background;
    [SerializeField] private Transform button;
    [SerializeField] private Vector2 backgroundValue;
    [SerializeField] private Vector2 buttonValue;

    [SerializeField] private GameObject skipButton;
    [SerializeField] private GameObject continueTutorialButton;
    [SerializeField] private GameObject skipTutorialButton;
    [SerializeField] private GameObject nextMessageButton;

    private bool isActive=false;
    /// <summary>
    /// Set only by EnableTutorialPanel; EnableSkipPanel leaves it, so DisableSkipPanel can reshow
    /// it.
    /// </summary>
    private KeyTranslation currentTranslation;

    public TutorialPanels TutorialPanels => tutorialPanels;

    public bool IsActive { get => isActive; set => isActive = value; }

    public void SetTabletOffset()
    {
        // Inspector offsets become local positions with z set to 0.
        background.localPosition = new Vector3(backgroundValue.x, backgroundValue.y, 0);
        button.localPosition = new Vector3(buttonValue.x, buttonValue.y, 0);
    }

    public void EnableTutorialPanel(KeyTranslation keyTranslation)
    {
        currentTranslation = keyTranslation;
        isActive = true;
        backgroundCanvas.SetActive(true);
        tutorialPanels.ShowPanel(keyTranslation);
    }

    public void EnableSkipPanel()
    {
        isActive = true;
        backgroundCanvas.SetActive(true);
        tutorialPanels.ShowPanel(KeyTranslation.TutorialSkipQuestion);
    }
    
    public void DisableSkipPanel()
    {
        // The overlay stays active; it returns from the skip question to the remembered message.
        isActive = true;
        backgroundCanvas.SetActive(true);
        tutorialPanels.ShowPanel(currentTranslation);
    }
    
    /// <summary>
    /// Hides the whole overlay and clears the active flag.
    /// </summary>
    public void DisablePauseMenuPanel()
    {
        isActive = false;
        backgroundCanvas.SetActive(false);
    }
    
    public void ToggleSkipButton(bool visibility, UnityEngine.Events.UnityAction action)
    {
        skipButton.SetActive(visibility);
        // When hidden, the confirm buttons are hidden too, and existing listeners are left in
        // place.
        if (!visibility)
        {
            skipTutorialButton.SetActive(false);
            continueTutorialButton.SetActive(false);
            return;
        }
        // Cleared first so repeated calls do not stack handlers on the same buttons.
        RemoveListeners();
        skipButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            EnableSkipPanel();
            ToggleButtons(true);
        });
        
        continueTutorialButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            DisableSkipPanel();
            ToggleButtons(false);
        });
        
        skipTutorialButton.GetComponent<Button>().onClick.AddListener(action);
        // Added after the caller's action, so the cleanup follows it in the listener list.
        skipTutorialButton.GetComponent<Button>().onClick.AddListener(RemoveListeners);
    }

    /// <summary>
    /// True shows the skip and continue confirmation buttons and hides skip and next-message; false
    /// reverses all four.
    /// </summary>
    private void ToggleButtons(bool value)
    {
        skipTutorialButton.SetActive(value);
        continueTutorialButton.SetActive(value);
        skipButton.SetActive(!value);
        nextMessageButton.SetActive(!value);
        if (value)
        {
            // Re-selecting the current object does nothing, so something else is selected first to
            // make the continue button receive a fresh selection.
            EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
            EventSystem.current.SetSelectedGameObject(continueTutorialButton);
            
        }
    }

    private void RemoveListeners()
    {
        skipButton.GetComponent<Button>().onClick.RemoveAllListeners();
        continueTutorialButton.GetComponent<Button>().onClick.RemoveAllListeners();
        skipTutorialButton.GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
