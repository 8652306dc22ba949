using System;
using System.Collections;
using System.IO;
using System.Linq;
using _01_TelsaRen.Scripts.SDK;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Networking;

/**
 * Class responsible for gathering all the data and information from the player about desired feedback.
 */
public class FeedbackManager: MonoBehaviour {

    /**
     * Satic instance of a FeedbackManager.
     */
    public static FeedbackManager instance;

    /*
     * How long will the game wait for steam data before sending the feedback.
     */
    [SerializeField] private float steamApiTimeout = 60f;

    /*
     * Delta time for Steam API response checker.
     */
    [SerializeField] private float steamApiResponsePollingTime = 0.1f;

    /*
     * HTTP request timeout of feedback data sent to the service.
     */
    [SerializeField] private int httpTransferTimeout = 60;

    /*
     * Whether game should send game logs when sending bug reports.
     */
    [SerializeField] private bool sendOutputLogOnBug = true;

    /**
     * URL to which data is sent.
     */
    [SerializeField] private string dataSubmitUrl;

    /// <summary>
    /// Emptied at the start of each submit, then replaced by the set-other-data callback and
    /// extended by append-other-data results.
    /// </summary>
    private string otherData = "";
    
    /**
     * Indicates whether feedback form was aborted. E.g. by user or by sucessfull data transfer.
     */
    public bool aborted;

    /**
     * Validated Steam auth session ticket string.
     */
    private string validSteamAuthSessionTicket = "";

    private byte[] authSessionTickerBuffer = new byte[1024];

    /**
     * Time when feedback service request will timeout.
     */
    private DateTime submitTimeoutDateTime;

    /*
     * Taken in-game screenshot.
     * Will be send up to point when user cancels feedback form.
     */
    private byte[] screenshotData;

    /**
     * Last in-game frame time (in seconds).
     */
    private double frameTime;

    /*
     * Used for returned tickets and user id.
     */
    private uint sizeOfReturnedTicket;

    // Since "Set other data event" can return data, we won't setup some EventHandler<T, Q> for it.
    private FeedbackManager.SetOtherDataEventHandler setOtherDataEvent;
    /// <summary>
    /// Any number of handlers may subscribe. Invoking a multicast delegate returns only the last
    /// handler's string, so only that one is appended.
    /// </summary>
    public event AppendOtherDataEventHandler AppendOtherDataEvent;
    public event FeedbackSubmittedEventHandler FeedbackSubmittedEvent;
    public event ScreenshotTakenEventHandler ScreenshotTakenEvent;

    /*
     * Some event handling caller functions.
     */
    private void triggerScreenshotTakenEvent() {
        if (this.ScreenshotTakenEvent != null) {
            this.ScreenshotTakenEvent(this);
        }
    }
    
    /// <summary>
    /// Overwrites otherData with the single callback's return, so it has to run before the append
    /// trigger.
    /// </summary>
    private void triggerSetOtherDataEvent() {
        if (this.setOtherDataEvent != null) {
            otherData = this.setOtherDataEvent(this);
        }
    }
    private void triggerAppendOtherDataEvent() {
        if (this.AppendOtherDataEvent != null) {
            otherData += this.AppendOtherDataEvent(this);
        }
    }
    private void triggerFeedbackSubmittedEvent(bool submitResult) {
        if (this.FeedbackSubmittedEvent != null) {
            this.FeedbackSubmittedEvent(this, submitResult);
        }
    }
    
    /**
     * Is UI currently open?
     */
    public bool IsOpened { get; set; }

    /*
     * Runtime utility variables.
     */
    private WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();

    /**
     * Perform basic Awake configuration.
     * Set singleton and don't destroy on load.
     */
    private void Awake() {
        // The first instance wins and survives scene loads. Any later copy destroys its whole
        // GameObject at once, so a second manager never stays alive.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        } else {
            DestroyImmediate(gameObject);
        }
    }

    /**
     * Add SetOtherDataEvent function callback (allow assign max one callback).
     */
    public event SetOtherDataEventHandler SetOtherDataEvent {
        // Only the first subscriber is kept, because its return value replaces otherData. Later
        // adds are ignored until that one is removed.
        add {
            if (this.setOtherDataEvent == null) {
                this.setOtherDataEvent += value;
            }
        }
        remove {
            this.setOtherDataEvent -= value;
        }
    }

    // MS-DOS type structures are deprecated and cause undefined behaviour.
    private string CombinePaths(string path1, params string[] paths) {
        if (path1 == null) {
            throw new ArgumentNullException("path1");
        }
        if (paths == null) {
            throw new ArgumentNullException("paths");
        }
        // Folds left, so CombinePaths(a, b, c) is Path.Combine(Path.Combine(a, b), c). An empty
        // paths array returns path1 unchanged.
        return paths.Aggregate(path1, (acc, p) => Path.Combine(acc, p));
    }

    /**
     * Take screenshot after current frame has ended.
     * Will be send up to point when user cancels feedback form.
     */
    public IEnumerator takeScreenshot() {
        // Wait until this frame ended.
        // This makes current frame NOT included in screenshot image.
        yield return this.frameEnd;

        // Delta time of the frame being captured. It is sent later as the frame-time field of the
        // form.
        this.frameTime = Time.deltaTime;

        // This is also the best moment to take screenshot. It won't include UI.
        Texture2D screenShotTexture = new Texture2D(Screen.width, Screen.height);
        // ReadPixels reads the current render target, so it has to follow WaitForEndOfFrame. The
        // texture is sized to the screen so the whole frame fits.
        screenShotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShotTexture.Apply();
        // Only the encoded bytes are kept, and the texture is destroyed right after.
        this.screenshotData = screenShotTexture.EncodeToJPG();
        
        // Destroy screenshot texture from memory.
        Destroy(screenShotTexture);
        
        // Raised only after screenshotData is set, because the UI opens the form in response to
        // this event.
        this.triggerScreenshotTakenEvent();
    }

    /**
     * Submit feedback to the feedback service.
     * @param isGeneral - Whether feedback is general in nature.
     * @param isGameplay - Whether feedback is game plays related in nature.
     * @param isBug - Whether feedback is found bug in nature.
     * @param isFramerate - Whether feedback is framerate related in nature.
     * @param emotion - How player felt while encountering a bug. Emotions are from 0 (Disgusted) to 4 (Ekstatic).
     * @param description - Players description of bug and somethings done.
     */
    public IEnumerator SubmitFeedback(bool isGeneral, bool isGameplay, bool isBug, bool isFramerate, int emotion, string description) {
        // Stays false unless the SDK is initialized and the server answers 200 without error.
        bool submitResult = false;
        // If the platform SDK is initialized.
        if (SDKFacade.Instance.Initialized) {
            // Prepare form.
            WWWForm postData = new WWWForm();

            // Setup variables.
            this.aborted = false;
            // Reset on every submit so values from an earlier attempt do not carry over.
            this.validSteamAuthSessionTicket = "";
            this.otherData = "";

            // Setup timeout.
            this.submitTimeoutDateTime = DateTime.Now;
            // Deadline is now plus steamApiTimeout, so with the default 60 a submit started at
            // time t expires at t + 60 s.
            this.submitTimeoutDateTime = this.submitTimeoutDateTime.AddSeconds(this.steamApiTimeout);
            
            // Trigger some event to gather some data.
            this.triggerSetOtherDataEvent();
            // Order matters: set replaces otherData, and append then adds to it.
            this.triggerAppendOtherDataEvent();
            
            String steamPlayerName;
            
            // Fill data in form.
            postData.AddField("SubmittedFeedbackForm[isGeneral]", isGeneral.ToString());
            postData.AddField("SubmittedFeedbackForm[isGameplay]", isGameplay.ToString());
            postData.AddField("SubmittedFeedbackForm[isBug]", isBug.ToString());
            postData.AddField("SubmittedFeedbackForm[isFramerate]", isFramerate.ToString());
            // Sent as given with no range check, so the caller must keep it within the emotion
            // scale described above.
            postData.AddField("SubmittedFeedbackForm[emotion]", emotion);
            postData.AddField("SubmittedFeedbackForm[currentFrameTimeMS]", this.frameTime.ToString());
            // Reduced to a flag: any vSyncCount above zero is sent as 1.
            postData.AddField("SubmittedFeedbackForm[vSync]", QualitySettings.vSyncCount == 0 ? 0: 1);
            postData.AddField("SubmittedFeedbackForm[description]", description);
            postData.AddBinaryData("SubmittedFeedbackForm[screenshot]", this.screenshotData, "screenshot.jpg", "image/jpeg");
            postData.AddField("SubmittedFeedbackForm[ram]", SystemInfo.systemMemorySize);
            postData.AddField("SubmittedFeedbackForm[gameVersion]", Application.version);
            postData.AddField("SubmittedFeedbackForm[os]", SystemInfo.operatingSystem + " (" + SystemInfo.operatingSystemFamily.ToString() + ")");
            postData.AddField("SubmittedFeedbackForm[gpu]", SystemInfo.graphicsDeviceName + " (" + SystemInfo.graphicsDeviceID.ToString() + ") " + SystemInfo.graphicsDeviceType.ToString());
            postData.AddField("SubmittedFeedbackForm[cpu]", SystemInfo.processorType + " (" + SystemInfo.processorCount.ToString() + " logical processors) " + SystemInfo.processorFrequency.ToString() + "Mhz");
            // Sends the display name of the active quality level.
            postData.AddField("SubmittedFeedbackForm[graphicsPreset]", QualitySettings.names[QualitySettings.GetQualityLevel()]);
            postData.AddField("SubmittedFeedbackForm[otherData]", String.IsNullOrEmpty(this.otherData) ? "game" : this.otherData);

            // Check for output log.
            // If it is bug submit.
            if (this.sendOutputLogOnBug && isBug) {
                // Obtain log file path.
                // On Windows: %USERPROFILE%\AppData\LocalLow\CompanyName\Product Name\Player.log
                string playerLogFilePathName = CombinePaths(
                    Environment.GetEnvironmentVariable("AppData"),
                    "..", "LocalLow", Application.companyName, Application.productName,
                    "Player.log"
                );
                // Stays null when the log is missing or too large, which leaves the attachment off
                // the form.
                byte[] playerLogBinary = null;
                // If log file exists ...
                if (System.IO.File.Exists(playerLogFilePathName)) {
                    // ... try to read 10MB from file.
                    // https://stackoverflow.com/a/9296793
                    using (FileStream fileStream = new FileStream(playerLogFilePathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                        // If file size is less than 10MB (that is, 10485760 bytes).
                        if (fileStream.Length < 10485760) {
                            // Only files under 10485760 bytes reach here, so casting Length to int
                            // cannot overflow.
                            playerLogBinary = new byte[fileStream.Length];
                            fileStream.Read(playerLogBinary, 0, (int) fileStream.Length);
                        } else {
                            Debug.Log("Player.log is too BIG!");
                        }
                    }
                } else {
                    Debug.Log("There's no Player.log file!");
                }
                // Finally add player log file to binary data if it's not empty.
                if (playerLogBinary != null) {
                    postData.AddBinaryData("SubmittedFeedbackForm[outputLog]", playerLogBinary, "Player.log", "text/plain");
                }
            }
            
            // Wait briefly unless submit was aborted or steamApiTimeout has been reached.
            if (!this.aborted && DateTime.Now < this.submitTimeoutDateTime) {
                // A single pause of steamApiResponsePollingTime, 0.1 s by default. It uses real
                // time, so it still elapses while the feedback UI holds Time.timeScale at 0.
                yield return new WaitForSecondsRealtime(this.steamApiResponsePollingTime);
            }
            
            // Do sent feedback form now.
            // Setup sender player name.
            steamPlayerName = SDKFacade.Instance.GetPlayerName();
            // The player name is read after the pause and sent as the sender id.
            postData.AddField("SubmittedFeedbackForm[senderId]", steamPlayerName);

            // Send request and await.
            UnityWebRequest www = UnityWebRequest.Post(this.dataSubmitUrl, postData);
            // Given in seconds, as UnityWebRequest.timeout expects; 0 would mean no timeout.
            www.timeout = this.httpTransferTimeout;
            // The body is sent with a fixed length rather than chunked.
            www.chunkedTransfer = false;
            using (www) {

                // Await webrequest(s).
                yield return www.SendWebRequest();
                
                // Check whether there were some errors.
                if (www.isNetworkError || www.isHttpError) {
                    Debug.Log(www.downloadHandler.text);
                    Debug.Log(www.error);
                // Request went through.
                } else if (www.responseCode == 200) {
                    // Only an exact 200 counts as success. Any other non-error code leaves
                    // submitResult false.
                    Debug.Log(www.downloadHandler.text);
                    submitResult = true;
                }
            }
        }
        // Runs on every path, including an uninitialized SDK, so listeners always get a result.
        this.triggerFeedbackSubmittedEvent(submitResult);
    }

    public delegate void ScreenshotTakenEventHandler(object sender);
    public delegate string SetOtherDataEventHandler(object sender);
    public delegate string AppendOtherDataEventHandler(object sender);
    public delegate void FeedbackSubmittedEventHandler(object sender, bool result);
}
