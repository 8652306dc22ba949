using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvivalMod;

/**
 * Game UI component that allows user to access and send feedback form.
 */
public class FeedbackUIManager : MonoBehaviour {
    
    [SerializeField] private string successText = "Thank you for your feedback!";
    [SerializeField] private Color successColor = Color.green;
    [SerializeField] private string failureText = "Unable to send feedback, possible internet or steam connection issues";
    [SerializeField] private Color failureColor = Color.red;
    
    /// <summary>
    /// Feedback form values with thank you text elements.
    /// </summary>
    [SerializeField] private Toggle toggleGeneral;
    [SerializeField] private Toggle toggleGamplay;
    [SerializeField] private Toggle toggleBug;
    [SerializeField] private Toggle toggleFramerate;
    [SerializeField] private TMP_InputField descriptionInput;
    [SerializeField] private GameObject feedbackUIGameObject;
    [SerializeField] private FeedbackManager feedbackManager;
    [SerializeField] private TextMeshProUGUI sendText;
    [SerializeField] private TextMeshProUGUI thankYouText;
    [SerializeField] private List<Image> emotsList = new List<Image>();
    /// <summary>
    /// Blocks repeat sends during one opening of the form; CloseUI resets it.
    /// </summary>
    private bool currentInstanceHasSentFeedback;
    /// <summary>
    /// Starts at 0 and is not reset when the form reopens, so the last pick carries over.
    /// </summary>
    private int currentSelectedEmotion;
    
    /// <summary>
    /// Used to prevent most basic cases of user overriding / restoring variables when opening UI.
    /// </summary>
    private GameObject lastTouchscreen;
    private bool isOpen;
    private bool wasPlayerInputHandlerEnabled;
    private bool keyWasUp = true;
    private bool wasMouseLookEnabled;
    private bool wasRaycastManagerEnabled;
    private bool wasCursorVisible;
    private CursorLockMode wasCursorLockState;
    private bool disabledPlayerComponents = false;
    private RewiredInputManager.InputMap lastInput;
    /// <summary>
    /// Custom Events
    /// </summary>
    public event UiOpenEventHandler UiOpenEvent;
    private void triggerUiOpenEvent() {
        if (this.UiOpenEvent != null) {
            this.UiOpenEvent(this);
        }
    }
    public event UiClosedEventHandler UiClosedEvent;
    private void triggerUiClosedEvent() {
        if (this.UiClosedEvent != null) {
            this.UiClosedEvent(this);
        }
    }
    
    /**
     * On some included scripts OnDisable was called. If this won't handle it, component MAY not work.
     */
    public void CloseUI () {
        // Restores the label and button that SendFeedback changed.
        sendText.SetText("Send");
        sendText.GetComponentInParent<Button>().interactable = true;
        // Sets the flag the manager checks before its pause.
        feedbackManager.aborted = true;
        feedbackUIGameObject.SetActive(false);
        this.currentInstanceHasSentFeedback = false;
        this.triggerUiClosedEvent();
        // Puts back the input map, look, raycast, time scale and cursor state that StopPlayer
        // saved.
        AwakePlayer();
        isOpen = false;
        feedbackManager.IsOpened = false;
    }

    public void ChangeEmotion (int emotionIndex) {
        foreach (Image emot in emotsList) {
            emot.gameObject.SetActive(false);
        }
        // emotionIndex must be a valid index into emotsList. Otherwise this throws after every
        // image has already been hidden.
        emotsList[emotionIndex].gameObject.SetActive(true);
        currentSelectedEmotion = emotionIndex;
    }

    public void SendFeedback () {
        // An empty description is ignored; one character is enough to send.
        if (!this.currentInstanceHasSentFeedback && this.descriptionInput.text.Length >= 1) {
            this.currentInstanceHasSentFeedback = true;
            // Appends to the current label, so "Send" becomes "Sending...".
            sendText.SetText(sendText.text + "ing...");
            sendText.GetComponentInParent<Button>().interactable = false;
            StartCoroutine(feedbackManager.SubmitFeedback(this.toggleGeneral.isOn, this.toggleGamplay.isOn, this.toggleBug.isOn, this.toggleFramerate.isOn, currentSelectedEmotion, this.descriptionInput.text));
        }
    }
    
    /*
     * Assign feedback submitted event handler. 
     */
    private void OnEnable() {
        // The form opens only through ScreenshotTakenEvent, so this subscription must exist before
        // the feedback key is pressed.
        this.feedbackManager.FeedbackSubmittedEvent += this.handleFeedbackSentEvent;
        this.feedbackManager.ScreenshotTakenEvent += this.handleScreenshotTakenEvent;
    }

    /*
     * Feedback form was sent. This event handler indicates whether it was successful.
     */
    private void handleFeedbackSentEvent(object sender, bool result) {
        if (result) {
            thankYouText.color = successColor;
            thankYouText.text = this.successText;
        } else {
            thankYouText.color = failureColor;
            thankYouText.text = this.failureText;
        }
        thankYouText.gameObject.SetActive(true);
    }

    /*
     * Open UI. This event happens when feedback manager takes screenshot.
     */
    private void handleScreenshotTakenEvent(object sender) {
        // Default values.
        toggleGeneral.isOn = false;
        toggleGamplay.isOn = false;
        toggleBug.isOn = false;
        toggleFramerate.isOn = false;
        descriptionInput.text = "";
        // Hides the previous result so it does not show on a new form.
        thankYouText.gameObject.SetActive(false);
        
        // Open UI.
        feedbackUIGameObject.SetActive(true);
        
        // Trigger UI open event.
        this.triggerUiOpenEvent();
    }

    /*
     * Stay in memory on scene change.
     */
    private void Awake () {
        // Kept across scenes, like the FeedbackManager singleton it talks to.
        DontDestroyOnLoad(gameObject);
    }
    
    /*
     * Since there is no known UI toggle event / do not allow component to stick forever while opened.
     */
    private void Update() {
         // Opens only while closed and with the pause menu hidden. While open, pressing the
         // feedback key or the pause key closes the form.
         if (GameControllerSecond.RewiredInput.inputVarDefault.feedbackManagerDown &&
            !isOpen && !GameControllerSecond.Instance.PauseMenuManager.IsActive) {
            isOpen = true;
            this.feedbackManager.IsOpened = true;
            StartCoroutine(feedbackManager.takeScreenshot());
            StartCoroutine(StopPlayer());
        } else if (GameControllerSecond.RewiredInput.inputVarDefault.feedbackManagerDown || GameControllerSecond.RewiredInput.inputVarDefault.pauseMenuDown) {
            if (isOpen) {
                CloseUI();
            }
        }
    }

    public void AwakePlayer () {
        if (GameControllerSecond.Instance) {
            // Restores the saved map only if the input is still on Default.
            if (GameControllerSecond.RewiredInput.LastInputMap == RewiredInputManager.InputMap.Default) {
                GameControllerSecond.RewiredInput.setLastInputMap(lastInput);
            }
            MouseLook.Instance.enabled = wasMouseLookEnabled;
            // We know that player is enabled.
            GameController.LocalPlayer.GetComponent<PlayerData>().PlayerInputHandler.enabled = wasPlayerInputHandlerEnabled;
            GameControllerSecond.Instance.RaycastManager.enabled = wasRaycastManagerEnabled;
        }
        // PlayerTouchscreen can be null here.
        if (Touchscreen.Instance || PlayerTouchscreen.Instance) {
            if (!Touchscreen.Instance || Touchscreen.Instance.lastTouchscreen == null) {
                //Restores the timescale
                Time.timeScale = 1f;
            }
            Cursor.visible = wasCursorVisible;
            Cursor.lockState = wasCursorLockState;
        }
    }

    private System.Collections.IEnumerator StopPlayer () {
        if (GameControllerSecond.Instance) {
            PlayerData player = GameController.LocalPlayer.GetComponent<PlayerData>();
            // State is saved before anything is disabled, so AwakePlayer can restore exactly what
            // was there.
            lastInput = GameControllerSecond.RewiredInput.LastInputMap;
            GameControllerSecond.RewiredInput.setDefaultInput();
            wasPlayerInputHandlerEnabled = player.PlayerInputHandler.enabled;
            wasMouseLookEnabled = MouseLook.Instance.enabled;
            wasRaycastManagerEnabled = GameControllerSecond.Instance.RaycastManager.enabled;
            wasCursorVisible = Cursor.visible;
            wasCursorLockState = Cursor.lockState;
            GameControllerSecond.Instance.RaycastManager.enabled = false;
            MouseLook.Instance.enabled = false;
            player.PlayerInputHandler.enabled = false;
            // Force to disable blueprint aka. 3d circle near player
            GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;
        }
        // PlayerTouchscreen can be null here.
        if (Touchscreen.Instance || PlayerTouchscreen.Instance) {
            if (!Touchscreen.Instance || Touchscreen.Instance.lastTouchscreen == null) {
                // Stops the time
                Time.timeScale = 0f;
            }
            // If normal player interface is NOT OPENED and Touchscreen Instance is NOT OPENED
            if ((!PlayerTouchscreen.Instance || !PlayerTouchscreen.Instance.opened) && (!Touchscreen.Instance || Touchscreen.Instance.lastTouchscreen == null)) {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
        }
        // Wait until this frame ended so Rewired won't catch button up input as button down input.
        yield return new WaitForEndOfFrame();
    }

    private bool CheckIfInVehicle() {
        return GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle ||
               GameController.LocalPlayer.Fly.Active;
    }
    public delegate void UiOpenEventHandler(object sender);
    public delegate void UiClosedEventHandler(object sender);
}
