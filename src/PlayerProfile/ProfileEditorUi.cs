/*
 * Drives the profile editor screen: UI events arrive here and are forwarded to ProfileEditor. This
 * component also keeps the widgets in step by swapping male or female preview sprites, showing or
 * hiding the facial hair row, rewiring controller navigation and marking selected buttons.
 * SetDefaultData fills every widget from a PlayerProfileData. TurnProfileCreation and TurnMainMenu
 * swap which asset lists are active. Several references come in through write-only properties
 * rather than the Inspector, so they must be assigned before the methods that read them run.
 */
using Pyramid.ProfileEditor;
using PyramidSDKInterfaces;
using PyramidSDKWrapper;
using SignalBusCheck;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UltimateSurvival;
using UnityEngine; 
using UnityEngine.UI;
using _01_TelsaRen.Scripts.PlayfabDB;
using _01_TelsaRen.Scripts.Scene;
using _01_TelsaRen.Scripts.SDK;
using Evlemex;
using Evlemex.OccupyMars.UI.ChangePanel;
using Pyramid.States;
using TMPro;
using UltimateSurvivalMod;
using UnityEngine.Events;
using Object = UnityEngine.Object;


namespace PlayerProfile
{
    [DisallowMultipleComponent]
    public class ProfileEditorUi : MonoBehaviour
    {
        [SerializeField]
        private ProfileEditor profileEditor;


        #region Backpack&Glasses toggle references

        /// <summary>
        /// backpack and helmetParts are not serialized; they are assigned through the write-only
        /// properties below and read by OnBackpackToggle and OnHelmetToggle.
        /// </summary>
        [Header("Player assets visuals")]
        private GameObject backpack;

        private FacePartsChanger faceToggler;

        private List<GameObject> helmetParts;

        /// <summary>
        /// Name of a child under the FlagUiLoader object. Because FlagUiLoader names each patch
        /// button after its PNG file without the extension, this picks the patch that is clicked
        /// when certain suits are chosen.
        /// </summary>
        [SerializeField]
        private string asusPatchName ;
        #endregion

        #region ProfileEditor

        /// <summary>
        /// These lists are also filled through properties rather than the Inspector;
        /// TurnProfileCreation and TurnMainMenu iterate both, so both must be set first.
        /// </summary>
        [Header("Toggled Transition Assets")]
        private List<GameObject> mainMenuAssets;
        private List<GameObject> profileEditorAssets;

        #endregion
        
        #region UI Elements

        [SerializeField] [Header("Ui Elements")]
        private TMP_InputField textInputField;
        [SerializeField]
        private Button femaleButton, maleButton;
        [SerializeField]
        private GameObject discardButton;

        [SerializeField]
        private TabGroupProfile sexButtonsScript;

        [SerializeField]
        private Button faceLookButton, whiteSpaceSuitBtn, blackSpaceSuitBtn, exclusiveSpaceSuitBtn;

        [SerializeField] [Header("Slider")]
        private Slider ageSlider, physiqueSlider;


        #endregion

        #region Face Parts Lists

        [SerializeField]  [Header("Lists of face elements")]     
        private List<Button> maleFacialHairs;

        [SerializeField]
        private List<Sprite> maleFacesImages,femaleFacesImages,maleHairImages,femaleHairImages;
        #endregion

        #region Face Parts Keepers

        [SerializeField]  [Header("Face Elements Keepers")]
        public ButtonKeepSelectedStatus faceButtonsKeeper ,

            hairButtonsKeeper, facialButtonsKeeper,

            hairColorsButtonsKeeper, eyeColorsButtonsKeeper,
            skinColorsButtonsKeeper;

        #endregion

        #region Image and Text for color representation

        [SerializeField] [Space]
        private Image ColorRepresentationImage;

        [SerializeField]
        private TextMeshProUGUI ColorRepresentationText;

        #endregion

        #region UI Menus

        [SerializeField] [Space]
        private GameObject facialHairPanel;

        [SerializeField]
        private RectTransform faceLookDetailsPanel;

        /// <summary>
        /// Bottom offset given to faceLookDetailsPanel while the facial hair panel is hidden; 0 is
        /// used while it shows.
        /// </summary>
        [SerializeField]
        private float faceLookDetailsPanelValue;

        #endregion

        #region Forcing creation values
        /// <summary>
        /// When true, disableReturnButton hides the discard button; TurnMainMenu clears this flag.
        /// </summary>
        [SerializeField]
        private bool isForced;
        #endregion

        #region Kickstarter References

        [SerializeField]
        [Header("Kickstarter Elements")]
        private Button kickstarterButton;

        [SerializeField]
        private Button restoreButton;

        #endregion

        #region Public variables
        public GameObject Backpack
        {
            set { backpack = value; }
        }

        public FacePartsChanger FaceToggler
        {
            set { faceToggler = value; }
        }

        public List<GameObject> HelmetParts
        {
            set { helmetParts = value; }
        }

        public List<GameObject> MainMenuAssets
        {
            set { mainMenuAssets = value; }
        }

        public List<GameObject> ProfileEditorAssets
        {
            set { profileEditorAssets = value; }
        }

        public bool IsForced
        {
            get { return isForced; }
            set { isForced = value; }
        }

        public TabGroupProfile SexButtonsScript => sexButtonsScript;

        #endregion

        #region External references public GETs

        public Button MaleButton => maleButton;

        #endregion
        /// <summary>
        /// kickstarterButton and restoreButton follow CheckIfKickstartersExists regardless of
        /// activity. activity then locks or unlocks face look, both sex buttons and every skin
        /// colour button under its keeper.
        /// </summary>
        public void ToggleButtonsActivity(bool activity)
        {
            bool isKikstarterActive = MonoSingleton<KickstarterModelImporter>.Instance.CheckIfKickstartersExists();
            kickstarterButton.gameObject.SetActive(isKikstarterActive);
            restoreButton.gameObject.SetActive(isKikstarterActive);

            Button[] tempSkinColors = skinColorsButtonsKeeper.GetComponentsInChildren<Button>();
            faceLookButton.interactable = activity; 
            femaleButton.interactable = activity;
            maleButton.interactable = activity;
            for(int i = 0 ; i < tempSkinColors.Length;i++)
            {
                tempSkinColors[i].interactable = activity;
            }
        }

        public void OnColorChanged(Color newColor)
        {
            SetImageRepresentationColor(newColor);
            SetTextRepresentationColor(newColor);
            profileEditor.ChangeSuitAccentColor(newColor);
        }

        public void OnPlayerNameChanged(string newName)
        {
            profileEditor.ChangeName(newName);
        }

        public void OnSexChanged(int clickedSex)
        {
            // Previews and navigation are updated first, then the editor. SetSexDisplay then
            // refreshes the previews again and swaps the sex button sprites.
            OnSexChangedButtonsPreviews(clickedSex);

            profileEditor.ChangeSex(clickedSex);

            // The int is cast straight to PlayerAvatarSex, and SetSexDisplay treats only Male as
            // male.
            SetSexDisplay((PlayerAvatarSex)clickedSex);
        }

        public void OnSexChangeNav(int clickedSex)
        {

            // Both searches start from the keepers' parents, so they collect the Buttons across
            // those whole sections; GetComponentsInChildren skips inactive objects by default.
            Button[] tempHairButtons = (hairButtonsKeeper.transform.parent).GetComponentsInChildren<Button>();
            Button[] tempColoursButtons = (hairColorsButtonsKeeper.transform.parent).GetComponentsInChildren<Button>();

            // Each navigation target is simply its keeper's first child.
            GameObject lastFacial =  facialButtonsKeeper.transform.GetChild(0).GetComponent<Button>().gameObject;
            GameObject lastColour = hairColorsButtonsKeeper.transform.GetChild(0).GetComponent<Button>().gameObject;
            GameObject lastHair = hairButtonsKeeper.transform.GetChild(0).GetComponent<Button>().gameObject;
            
            // For 0 the facial hair row is visible, so hair buttons link down to its first button
            // and hair colour buttons link up to it. Any other value hides that row, so hair links
            // straight down to the first colour and colours link up to the first hair button.
            if (clickedSex == 0)
            {
                
                for (int i = 0; i < tempHairButtons.Length; i++)
                {
                    tempHairButtons[i].SetNavigationDown( lastFacial.GetComponent<Button>());
                }

                for (int i = 0; i < tempColoursButtons.Length; i++)
                {
                    tempColoursButtons[i].SetNavigationUp( lastFacial.GetComponent<Button>());
                }

            }
            else
            {
                for (int i = 0; i < tempHairButtons.Length; i++)
                {
                    tempHairButtons[i].SetNavigationDown(lastColour.GetComponent<Button>());
                }

                for (int i = 0; i < tempColoursButtons.Length; i++)
                {
                    tempColoursButtons[i].SetNavigationUp( lastHair.GetComponent<Button>());
                }
            }



        }

        public void FacialHairsAvailable(int clickedSex)
        {
            // For 0, the facial hair panel and every male facial hair button are shown, and the
            // details panel's bottom offset goes to zero. Any other value sets that offset to
            // faceLookDetailsPanelValue and hides the panel.
            if (clickedSex == 0)
            {
                facialHairPanel.SetActive(true);
                faceLookDetailsPanel.offsetMin = new Vector2(0f, 0f);

                foreach (Button facialHairButton in maleFacialHairs)
                {
                    facialHairButton.gameObject.SetActive(true);
                }

            }
            else
            {
                faceLookDetailsPanel.offsetMin = new Vector2(0f, faceLookDetailsPanelValue);
                facialHairPanel.SetActive(false);
            }
        }

        public void OnSexChangedButtonsPreviews(int clickedSex)
        {
            var Faces = faceButtonsKeeper.gameObject.transform
                .GetComponentsInChildren<Button>();

            var Hair = hairButtonsKeeper.gameObject.transform
                .GetComponentsInChildren<Button>();


            // Index i of Faces also indexes Hair and the chosen sprite lists, so these need at
            // least as many entries as there are face buttons. Each sprite goes on the button's
            // first child Image.
            if (clickedSex == 0)
            {
                for (var i = 0; i < Faces.Length; i++)
                {
                    Faces[i].transform.GetChild(0)
                        .GetComponent<Image>()
                        .sprite = maleFacesImages[i];

                    Hair[i].transform.GetChild(0)
                        .GetComponent<Image>()
                        .sprite = maleHairImages[i];
                }

            }
            else
            {
                
                for (var i = 0; i < Faces.Length; i++)
                {
                    Faces[i].transform.GetChild(0)
                        .GetComponent<Image>()
                        .sprite = femaleFacesImages[i];

                    Hair[i].transform.GetChild(0)
                        .GetComponent<Image>()
                        .sprite = femaleHairImages[i];
                }
            }

            // These run after the sprites, so facial hair visibility and navigation follow the
            // same sex value.
            FacialHairsAvailable(clickedSex);
            OnSexChangeNav(clickedSex);
        }

        public void OnHelmetToggle(bool isOn)
        {
            foreach (GameObject helmetPart in helmetParts)
            {
                helmetPart.SetActive(isOn);
            }

            // Helmet parts are toggled locally first; the avatar editor is then told to update
            // head and helmet and to store the state.
            profileEditor.AvatarEditor.UpdateHeadAndHelmet(isOn);

            profileEditor.AvatarEditor.IsHelmetOnInEditor = isOn;
        }

        public void OnBackpackToggle(bool isOn)
        {
            backpack.SetActive(isOn);
        }

        public void OnAsusToggle(bool isOn)
        {
            // When on, suit texture 1 is set and the named patch is applied by invoking its
            // button's onClick, which runs FlagUiLoader's listener and so
            // ProfileEditor.ChangePatch. If the loader or the child is not found, only the suit
            // changes. When off, texture 0 is restored.
            if (isOn)
            {
                profileEditor.ChangeSuitTexture(1);

                // FindObjectOfType returns the first active FlagUiLoader it finds, or null when
                // none is active.
                var holder = FindObjectOfType<FlagUiLoader>();
                if (holder != null)
                {
                    Transform patch = holder.transform.Find(asusPatchName);

                    if (patch != null)
                    {
                        
                        patch.gameObject.GetComponent<Button>().onClick.Invoke();
                    }
                }
               
            }
            else
            {
                profileEditor.ChangeSuitTexture(0);
            }
        }

        public void ChangeSuitTexture(int intSuitProfile)
        {
            
            var suit = (SuitProfile)intSuitProfile;
            // A12 and X15 pass their own enum value. B12 does the same and also applies the named
            // patch, like the toggle handler above. Heavy maps to texture 0, and any other value
            // changes nothing.
            switch (suit)
            {
                
                case SuitProfile.A12:
                    profileEditor.ChangeSuitTexture((int)suit);
                    break;
                case SuitProfile.B12:
                    profileEditor.ChangeSuitTexture((int)suit);
                    var holder = FindObjectOfType<FlagUiLoader>();
                    if (holder != null)
                    {
                        Transform patch = holder.transform.Find(asusPatchName);

                        if (patch != null)
                        {
                        
                            patch.gameObject.GetComponent<Button>().onClick.Invoke();
                        }
                    }
                    break;
                case SuitProfile.X15:
                    profileEditor.ChangeSuitTexture((int)suit);
                    break;
                case SuitProfile.Heavy:
                    profileEditor.ChangeSuitTexture(0);
                    break;
            }
        }

        public void ChangeHairColorIndex(int newHairColor)
        {
            profileEditor.ChangeHairColor(newHairColor);
        }

        public void ChangeSkinColorIndex(int newSkinColorIndex)
        {
            profileEditor.ChangeSkinColor(newSkinColorIndex);
        }

        public void ChangeEyeColorIndex(int newEyeColorIndex)
        {
            profileEditor.ChangeEyeColor(newEyeColorIndex);
        }

        public void ChangeAgeIndex()
        {
            // The float slider value is truncated, for example 3.7 becomes 3.
            profileEditor.ChangeAge((int)ageSlider.value);
        }

        public void ChangePhysiqueIndex()
        {
            profileEditor.ChangePhysique((int)physiqueSlider.value);
        }



        public void SetDefaultData(PlayerProfileData defaultDataToSet)
        {
            textInputField.text = defaultDataToSet.profileName;

            // Each stored index is used as a child index under its keeper, so it must be within
            // that keeper's child count; ChangeToSelected then marks that child's Button.
            faceButtonsKeeper.ChangeToSelected(
                (faceButtonsKeeper.gameObject.transform.GetChild(defaultDataToSet.playerHeadIndex))
                .GetComponent<Button>());

            hairButtonsKeeper.ChangeToSelected(
                (hairButtonsKeeper.gameObject.transform.GetChild(defaultDataToSet.playerHairIndex))
                .GetComponent<Button>());

            facialButtonsKeeper.ChangeToSelected(
                (facialButtonsKeeper.gameObject.transform.GetChild(defaultDataToSet.playerBeardIndex))
                .GetComponent<Button>());

            hairColorsButtonsKeeper.ChangeToSelected(
                (hairColorsButtonsKeeper.gameObject.transform.GetChild(defaultDataToSet.playerHairColorIndex))
                .GetComponent<Button>());

            eyeColorsButtonsKeeper.ChangeToSelected(
                (eyeColorsButtonsKeeper.gameObject.transform.GetChild(defaultDataToSet.playerEyeColorIndex))
                .GetComponent<Button>());

            skinColorsButtonsKeeper.ChangeToSelected(
                (skinColorsButtonsKeeper.gameObject.transform.GetChild(defaultDataToSet.playerSkinColorIndex))
                .GetComponent<Button>());

            // Only value is assigned here, so Slider clamps each number to that slider's existing
            // min and max.
            UpdateAgeSlider(defaultDataToSet.playerAgeIndex);
            UpdatePhysiqueSlider(defaultDataToSet.playerPhysiqueIndex);

            SetSexDisplay(defaultDataToSet.playerAvatarSex);

            // Clicking the matching suit button runs its listeners, so the suit is applied through
            // the same path as a player click; Heavy and other values click nothing.
            switch ((SuitProfile)defaultDataToSet.playerSuit)
            {
                
                case SuitProfile.A12:
                    whiteSpaceSuitBtn.onClick.Invoke();
                    break;
                case SuitProfile.B12:
                    blackSpaceSuitBtn.onClick.Invoke();
                    break;
                case SuitProfile.X15:
                    exclusiveSpaceSuitBtn.onClick.Invoke();
                    break;
            }
        }

        public void disableReturnButton()
        {
            discardButton.SetActive(!isForced);
        }

        public void TurnProfileCreation()
        { 
            Deactivate(mainMenuAssets);
            Activate(profileEditorAssets);
            disableReturnButton();

            // Editing controls are locked while IsKikstarterActive is true and unlocked otherwise;
            // both paths also refresh kickstarterButton and restoreButton.
            if (profileEditor.IsKikstarterActive())
            {
                ToggleButtonsActivity(false);
            }
            else
            {
                ToggleButtonsActivity(true);
            }
        }

        public void TurnMainMenu()
        {
            // Clears the forced flag, so a later call to disableReturnButton shows the discard
            // button again.
            IsForced = false;

            Deactivate(profileEditorAssets);
            Activate(mainMenuAssets);
        }

        public void UpdateAgeSlider(int updatedIndexvalue)
        {
            ageSlider.value = updatedIndexvalue;
        }

        public void UpdatePhysiqueSlider(int updatedIndexvalue)
        {
            physiqueSlider.value = updatedIndexvalue;
        }

        public void UpdateSlider(Slider slider,int updatedIndexvalue, int maxValue) 
        {
            slider.value = updatedIndexvalue;
            slider.maxValue = maxValue;
        }

        void Start()
        {
            // A missing editor is only logged here, and start-up continues.
            if (profileEditor == null)
            {
                Debug.Log("Profile editor module is missing from object " + gameObject.name);
            }

            // the exclusive suit is only offered if the player owns the DLC
            exclusiveSpaceSuitBtn.gameObject.SetActive(SDKFacade.Instance.IsDLCBought(DLC.DLC_Steam_ExclusiveSuit)); 
        }

        #region Mian Methods

        private void SetImageRepresentationColor(Color newColor)
        {
            ColorRepresentationImage.color = newColor;
        }

        private void SetTextRepresentationColor(Color newColor)
        {
            // ToHtmlStringRGB drops alpha, so for example pure red is shown as #FF0000.
            string newHexColor = "#" + ColorUtility.ToHtmlStringRGB(newColor);
            ColorRepresentationText.text = newHexColor;
        }

        private void SetSexDisplay(PlayerAvatarSex newPlayerSex)
        {
            if (newPlayerSex == PlayerAvatarSex.Male)
            {
                OnSexChangedButtonsPreviews(0);
                // SelectedSprites and DeselectedSprites are indexed 0 for male and 1 for female;
                // any sex other than Male takes the female branch.
                maleButton.GetComponent<Image>().sprite = sexButtonsScript.SelectedSprites[0];
                femaleButton.GetComponent<Image>().sprite = sexButtonsScript.DeselectedSprites[1];
            }
            else
            {
                OnSexChangedButtonsPreviews(1);
                maleButton.GetComponent<Image>().sprite = sexButtonsScript.DeselectedSprites[0];
                femaleButton.GetComponent<Image>().sprite = sexButtonsScript.SelectedSprites[1];
            }
        }

        private void Deactivate(List<GameObject> deactivatedObjects)
        {
            // Both helpers set every object in the list and require the list to be non-null.
            foreach (GameObject obj in deactivatedObjects)
            {
                obj.SetActive(false);
            }
        }

        private void Activate(List<GameObject> activatedObjects)
        {
            foreach (GameObject obj in activatedObjects)
            {
                obj.SetActive(true);
            }
        }

        #endregion
    }
}
