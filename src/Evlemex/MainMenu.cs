/*
 * Drives the main menu scene. On load it gives the menu panels their shared references, resets the
 * save selection, puts DataManager into main menu mode, frees the cursor and updates the Discord
 * activity. Setup of the save panel and the profile editor is delayed by 0.1 s through coroutines:
 * Awake starts the profile one and Start starts the save-panel one. The button handlers then pass
 * control to DataManager to continue the last save, start a new game or start free play, and each
 * handler first clears MainMenuManager.IsFirstMainMenuEntry.
 */
using DG.Tweening;
using Evlemex;
using Evlemex.OccupyMars;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using PlayerProfile;



namespace Evlemex
{
    public class MainMenu : MonoBehaviour
    {
        [Header("Main Menu Canvas references")]
        #region References
        public GameObject Continue;
        public GameObject NewGame;
        public GameObject SaveList;
        public GameObject MainPanel => mainPanel;
        #endregion
        public Button DeleteButton;
        public Button LoadButton;
        #region comp
        public OccupyMars.GameSettings.MainMenuOptions menuOptions;
        [SerializeField] UniStorm.CharacterController.UniStormMouseLook uniStormMouseLook;
        [SerializeField] SaveLoadMainMenuPanel saveLoadMainMenuPanel;
        [SerializeField] MainMenuManager menuManager;
        [SerializeField] GameObject mainPanel;
        [SerializeField] GameObject MarsGlobe;
        [Header("Freeplay references")]
        // referencia freeplay 
        [SerializeField] FreePlayPanel freeplayPanel;
        [SerializeField] MainMenuMarsGlobeScript marsGlobe;
        [SerializeField] MarsGlobeViewController marsGlobeController;
        [Header("Profile Panel references")]
        [SerializeField] GameObject ProfilePanel;
        // referencia profile
        [SerializeField] ProfileEditorUi profileEditorUi;
        [SerializeField] GameObject mainMenuAsset;
        [SerializeField] GameObject playerMenuAsset;
        [SerializeField] PlayerProfileAvatarEditor avatarEditor;
        [SerializeField] ActorProfileUpdater mainMenuActor;
        [SerializeField] GameObject backpack;
        [SerializeField] ProfileEditor profileEditor;
        [SerializeField] ProfileEditorUi profileEditorUI;
        [SerializeField] List<GameObject> mainMenuAssets;
        [SerializeField] List<GameObject> profileEditorAssets;
        [SerializeField] List<GameObject> helmetParts;
        #endregion
        [Header("Other")]
        [SerializeField] public UnityEngine.EventSystems.EventSystem _eventSystem;
        #region Awake, delegati, icp, cp, start

        void Awake()
        {
            // The free play panel and the globe view controller get the same globe instance, so
            // both act on one shared globe.
            freeplayPanel.MarsGlobe = marsGlobe;
            marsGlobeController.MarsGlobe = marsGlobe;
            // FirstSelectedSetter is looked up on the event system's GameObject; if that component
            // is absent, GetComponent returns null and menuOptions receives null.
            menuOptions.FirstSelectedSetter = _eventSystem.GetComponent<FirstSelectedSetter>();
            StartCoroutine(ProfileDelayCoroutine());

        }

        /// <summary>
        /// Copies the serialized scene references into the profile editor and its UI. It runs from
        /// ProfileDelayCoroutine 0.1 s after Awake, so these fields stay unset until then.
        /// </summary>
        public void ProfilePanelInit()
        {

            profileEditor.AvatarEditor = avatarEditor;
            profileEditor.MainMenuActor = mainMenuActor;

            profileEditorUi.Backpack = backpack;
            profileEditorUi.MainMenuAssets = mainMenuAssets;
            profileEditorUi.ProfileEditorAssets = profileEditorAssets;
            profileEditorUi.HelmetParts = helmetParts;
            // The face toggler is taken from the avatar editor's own GameObject, so
            // FacePartsChanger must sit next to PlayerProfileAvatarEditor.
            profileEditorUi.FaceToggler = avatarEditor.GetComponent<FacePartsChanger>();
        }



        void Start()
        {
            // Resets the save selection on SaveFileManager; ContinueGame sets it again with the
            // last save tag before loading.
            DataManager.Instance.SaveFileManager.SetSaveData("", " ");
            DataManager.Instance.SetMode(GameMode.MainMenu);

            StartCoroutine(LoadPanelDelayCoroutine());


            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            // The activity comes from the first entry of desList, so that list needs at least one
            // element.
            DiscordController.Instance.UpdateActivity(DiscordController.Instance.desList[0]);
        }

        IEnumerator LoadPanelDelayCoroutine()
        {
            // when I don't wait the save panels do unexpected behaviour
            yield return new WaitForSeconds(0.1f);
            saveLoadMainMenuPanel.Init();
        }
        IEnumerator SettingsDelayCoroutine()
        {
            yield return new WaitForSeconds(0.1f);
            menuOptions.Initialization();

        }
        IEnumerator ProfileDelayCoroutine()
        {
            yield return new WaitForSeconds(0.1f);

            ProfilePanelInit();
        }
        #endregion
        #region methods
        public void DisableButtons()
        {
            DeleteButton.interactable = false;
            LoadButton.interactable = false;
            Continue.SetActive(false);
        }
        /// <summary>
        /// Continue is shown only when DataManager reports a save with the last-save tag; the null
        /// checks let this run when Continue is unassigned.
        /// </summary>
        public void EnableButtons()
        {
            DeleteButton.interactable = true;
            LoadButton.interactable = true;
            if (DataManager.Instance.SaveWithLastSaveTagExists())
            {
                if (Continue != null) Continue.SetActive(true);
            }
            else
            {
                if (Continue != null) Continue.SetActive(false);
            }
        }
        /// <summary>
        /// True exactly when PlayerProfileDataLoader finds an existing profile save.
        /// </summary>
        public bool isProfileCreated()
        {
            if (!PlayerProfile.PlayerProfileDataLoader.CheckIfSaveExists())
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public void ExitGame()
        {
            Application.Quit();
        }
        public void ContinueGame()
        {
            // Each of the three start paths clears this static flag before handing off to
            // DataManager.
            MainMenuManager.IsFirstMainMenuEntry = false;
            // Order matters here: SaveFileManager gets the last save tag from PlayerPrefsManager
            // first, and LoadGame is called only after that.
            DataManager.Instance.SaveFileManager.SetSaveData("", DataManager.Instance.PlayerPrefsManager.GetLastSaveTag());
            DataManager.Instance.SaveFileManager.LoadGame();

        }
        public void StartNewGame()
        {
            MainMenuManager.IsFirstMainMenuEntry = false;

            DataManager.Instance.NewGame();
            // Only the new-game path stops the menu wind audio here.
            UltimateSurvival.MonoSingleton<SoundManager>.Instance.menuWindAudio.Stop();

        }
        public void StartFreePlay()
        {
            MainMenuManager.IsFirstMainMenuEntry = false;

            DataManager.Instance.NewFreePlay(false);


        }
        public void SetActiveMainMenuAsset(bool value)
        {
            mainMenuAsset.SetActive(value);
        }
        public void SetActivePlayerAsset(bool value)
        {
            playerMenuAsset.SetActive(value);
        }
        /// <summary>
        /// Enables or disables only the UniStorm mouse-look component; its GameObject stays active.
        /// </summary>
        public void SetActiveUnistormMosueLook(bool value)
        {
            uniStormMouseLook.enabled = value;
        }

        #endregion

    }
}
