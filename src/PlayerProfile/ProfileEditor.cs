/*
 * Holds the state of the avatar customisation screen and keeps three things in step: the loaded
 * profile record, the preview avatar and the editor's selection buttons and sliders. Each public
 * Change method writes one profile field, copies the same value into a per-sex cache and forwards
 * it to the preview. Switching sex replays the new sex's cached values through those same methods,
 * so each sex keeps its own choices. Start loads the profile, seeds the cache for the saved sex,
 * resets the other sex to defaults, then hands the profile to the UI and preview. Within this
 * class, storage is written only by the save button handler.
 */
using PlayerProfile.TranslateElements;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using _01_TelsaRen.Scripts.SDK;

namespace PlayerProfile
{
    [DisallowMultipleComponent]
    public class ProfileEditor : MonoBehaviour
    {
        /// <summary>
        /// UI facade that owns the per-category button keepers, the sliders and the sex tab group
        /// that the replay code drives by child index.
        /// </summary>
        [SerializeField] private ProfileEditorUi profileEditorUi;
        [SerializeField] private PlayerProfileDataLoader profileLoader;
        [SerializeField] private TabGroupProfileDetails tabButtons;
        /// <summary>
        /// Reports which tab button is currently selected; the Next and Accept logic looks that
        /// button up in the tab list.
        /// </summary>
        [SerializeField] private ButtonKeepSelectedStatus selectedKeeper;
        [SerializeField] private GameObject acceptButton;
        [SerializeField] private GameObject nextButton;

        /// <summary>
        /// Not serialized, so it must be assigned through AvatarEditor before Start runs, because
        /// every Change method and the start-up sequence call into it.
        /// </summary>
        private PlayerProfileAvatarEditor avatarEditor;
        /// <summary>
        /// Has a setter only and is used only when saving, so it must be assigned before the save
        /// button can be pressed.
        /// </summary>
        private ActorProfileUpdater mainMenuActor;
        
        /// <summary>
        /// Stays null until ReloadData runs in Start. Every Change method dereferences it without a
        /// check, so those handlers must not fire before Start; only IsKikstarterActive loads it
        /// lazily.
        /// </summary>
        private PlayerProfileData currentPlayerProfileData = null;

        /// <summary>
        /// From here down, each look category has one cache slot per sex. The Save helpers route
        /// into the slot for the profile's current sex, and UpdateCreationVisuals reads them back
        /// on a sex switch.
        /// </summary>
        private int lastMaleHeadIndex;
        private int lastFemaleHeadIndex;
        
        private int lastMaleHairIndex;
        private int lastFemaleHairIndex;

        /// <summary>
        /// The male beard slot. The female slot is written, but every female replay forces beard 0,
        /// so the female slot is reset to 0 whenever that happens.
        /// </summary>
        private int lastBeardIndex;
        private int lastFemaleBeardIndex;
       
        private int lastMaleHairColorIndex;
        private int lastFemaleHairColorIndex;

        private int lastMaleEyesColorIndex;
        private int lastFemaleEyesColorIndex;
        
        private int lastMaleSkinColorIndex;
        private int lastFemaleSkinColorIndex;

        private int lastMaleAgeIndex;
        private int lastFemaleAgeIndex;

        /// <summary>
        /// Physique starts at 100 for both sexes, and both reset blocks in SetPreviewSexData
        /// restore 100, whereas every other index resets to 0.
        /// </summary>
        private int lastMalePhysiqueIndex = 100;
        private int lastFemalePhysiqueIndex = 100;
        
        /// <summary>
        /// Suit accent colour per sex. A reset sets it to yellow, but UpdateCreationVisuals never
        /// reapplies it, so the suit colour carries over unchanged when the sex is switched.
        /// </summary>
        private Color lastMaleColor;
        private Color lastFemaleColor;


        /// <summary>
        /// Assigned by another component, since this class never creates the preview editor itself.
        /// </summary>
        public PlayerProfileAvatarEditor AvatarEditor
        {
            get => avatarEditor;
            set => avatarEditor = value;
        }

        public ActorProfileUpdater MainMenuActor
        {
            set => mainMenuActor = value;
        }

        /// <summary>
        /// Takes an int so it can be bound to a UI event; the value is cast to the sex enum inside
        /// ChangePlayerSex.
        /// </summary>
        public void ChangeSex(int clickedSex)
        {
            ChangePlayerSex(clickedSex);
        }

        /// <summary>
        /// A name of zero or one character is replaced rather than stored. The SDK player name is
        /// used when the SDK is initialized, otherwise a fixed literal. For example, "A" is
        /// replaced, while "Al" is kept as typed. A null string would throw on Length.
        /// </summary>
        public void ChangeName(string newName)
        {
            if (newName.Length <= 1)
            {
                if (SDKFacade.Instance.Initialized)
                {
                    currentPlayerProfileData.profileName = SDKFacade.Instance.GetPlayerName();
                }

                else
                {
                    currentPlayerProfileData.profileName = "Elon";
                }
            }
            else
            {
                currentPlayerProfileData.profileName = newName;
            }
        }

        /// <summary>
        /// Marks the profile as using the special model, updates the preview, and disables the
        /// editor buttons through ToggleButtonsActivity(false).
        /// </summary>
        public void ChangeToKickstarter()
        {
            currentPlayerProfileData.isKickstarter = true;
            avatarEditor.ChangePreviewKickstarter();
            
            profileEditorUi.ToggleButtonsActivity(false);

            // If the profile is female, the sex tab group is asked to select the male button, so
            // the UI shows the male tab while the special model is active.
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Female)
            {
                profileEditorUi.SexButtonsScript.OnTabSelected(profileEditorUi.MaleButton);
            }
        }

        /// <summary>
        /// The guard makes the call a no-op when the flag is already false, so it can be wired to
        /// any exit path without undoing a normal avatar.
        /// </summary>
        public void RestoreFromKickstarter()
        {
            if (!currentPlayerProfileData.isKickstarter) return;

            currentPlayerProfileData.isKickstarter = false;
            avatarEditor.RestoreFromKickstarter();

            // Replays head, hair and beard from the profile, which kept those fields while the
            // special model was shown, so the preview again shows the stored choices before the
            // buttons are re-enabled.
            ChangeHead(currentPlayerProfileData.playerHeadIndex);
            ChangeHair(currentPlayerProfileData.playerHairIndex);
            ChangeBeard(currentPlayerProfileData.playerBeardIndex);
            
            profileEditorUi.ToggleButtonsActivity(true);
        }

        /// <summary>
        /// Each Change method follows the same three steps: write the profile field, update the
        /// cache slot for the current sex, then update the preview. The cache step reads
        /// playerAvatarSex, so that field must already hold the right sex when this runs.
        /// </summary>
        public void ChangeHead(int newHeadIndex)
        {
            currentPlayerProfileData.playerHeadIndex = newHeadIndex;
            SaveCorrespondingFaceIndex(newHeadIndex);

            avatarEditor.ChangePreviewHead(newHeadIndex);
        }

        public void ChangeHair(int newHairIndex)
        {
            currentPlayerProfileData.playerHairIndex = newHairIndex;
            SaveCorrespondingHairIndex(newHairIndex);
            
            avatarEditor.ChangePreviewHair(newHairIndex);
        }

        public void ChangeBeard(int newBeardIndex)
        {
            currentPlayerProfileData.playerBeardIndex = newBeardIndex;
            SaveCorrespondingBeardIndex(newBeardIndex);

            avatarEditor.ChangePreviewBeard(newBeardIndex);
        }

        public void ChangeHairColor(int newHairColorIndex)
        {
            currentPlayerProfileData.playerHairColorIndex = newHairColorIndex;
            SaveCorrespondingHairColorIndex(newHairColorIndex);
            
            avatarEditor.ChangePreviewHairColor(newHairColorIndex);
        }

        public void ChangeEyeColor(int newEyeColorIndex)
        {
            currentPlayerProfileData.playerEyeColorIndex = newEyeColorIndex;
            SaveCorrespondingEyeColorIndex(newEyeColorIndex);

            avatarEditor.ChangePreviewEyesColor(newEyeColorIndex);
        }

        public void ChangeSkinColor(int newSkinColorIndex)
        {
            currentPlayerProfileData.playerSkinColorIndex = newSkinColorIndex;
            SaveCorrespondingSkinColorIndex(newSkinColorIndex);
            
            avatarEditor.ChangePreviewSkinColor(newSkinColorIndex);
        }

        public void ChangeAge(int newAgeIndex)
        {
            currentPlayerProfileData.playerAgeIndex = newAgeIndex;
            SaveCorrespondingAgeIndex(newAgeIndex);

            avatarEditor.ChangePreviewAge(newAgeIndex);
        }

        /// <summary>
        /// The slider feeds into the physique slot. Its cache helper is named
        /// SaveCorrespondinBuildIndex but stores into the physique fields.
        /// </summary>
        public void ChangePhysique(int newPhysiqueIndex)
        {
            currentPlayerProfileData.playerPhysiqueIndex = newPhysiqueIndex;
            SaveCorrespondinBuildIndex(newPhysiqueIndex);

            avatarEditor.ChangePreviewPhysique(newPhysiqueIndex);
        }
        
        /// <summary>
        /// Updates the per-sex colour slot before the profile field, which is harmless because the
        /// helper reads only the sex.
        /// </summary>
        public void ChangeSuitAccentColor(Color newColor)
        {
            SaveCorrespondingColorIndex(newColor);   
            currentPlayerProfileData.playerSuitColor = newColor;
            avatarEditor.ChangePreviewSuitColor(newColor);
        }
        
        /// <summary>
        /// Patch and suit texture have no per-sex cache, so they persist on the profile across sex
        /// switches and are not replayed by UpdateCreationVisuals.
        /// </summary>
        public void ChangePatch(Texture2D newPatchTexture)
        {
            currentPlayerProfileData.playerPatch = newPatchTexture;
            avatarEditor.ChangePreviewPatch(newPatchTexture);
        }

        public void ChangeSuitTexture(int newSuitTextureIndex)
        {
            currentPlayerProfileData.playerSuit = newSuitTextureIndex;

            avatarEditor.ChangePreviewSuitTexture(newSuitTextureIndex);
        }


        /// <summary>
        /// Persists the whole in-memory profile through the static loader call, then passes the
        /// same instance to the menu actor so it can refresh. A null mainMenuActor would throw only
        /// after the data was already saved.
        /// </summary>
        public void OnSaveDataButton()
        {
            PlayerProfileDataLoader.SavePlayerData(currentPlayerProfileData);
            mainMenuActor.OnSaveFinished(currentPlayerProfileData);
        }

        /// <summary>
        /// Advances the tab group by one step, or on the last step swaps Next for Accept. The
        /// button visibility reflects the tab that was current when pressed, not the tab it moves
        /// to.
        /// </summary>
        public void OnNextButton()
        {
            List<Button> tabButtonsList = tabButtons.GetTabButtons();
            // Stays 0 when the tab list is empty. IndexOf returns -1 when the selected object is
            // not in the list, which still falls into the advance branch.
            int currentButtonIndex = 0;
            
            if (tabButtonsList.Count > 0)
            {
                currentButtonIndex = tabButtonsList.IndexOf(selectedKeeper.GetSelectedButtonObject());
            }
            
            // Indexes 0 and 1 advance. Index 2 or higher shows Accept instead of moving.
            if (currentButtonIndex < 2)
            {
                nextButton.SetActive(true);
                acceptButton.SetActive(false);
                
                // The special model skips one extra tab. For example, with the selected index at
                // 0, a normal profile moves to tab 1 and the special model moves to tab 2; from
                // index 1 the special model moves to tab 3. The list needs an entry at that
                // computed index.
                Button nextApparancepButton = 
                    tabButtons.GetTabButtons()[currentButtonIndex + 1 + (currentPlayerProfileData.isKickstarter ? 1 : 0)];
                
                tabButtons.OnTabSelected(nextApparancepButton);
            }
            else
            {
                nextButton.SetActive(false);
                acceptButton.SetActive(true);
            }
        }

        /// <summary>
        /// Start runs the initialisation, so serialized references and AvatarEditor must be ready
        /// before this component's first frame.
        /// </summary>
        private void Start()
        {
            InitProfileEditor();
        }

        /// <summary>
        /// Order matters: the profile must be loaded before the cache is seeded, because seeding
        /// reads it. SetDefaultData then runs on the values after replay has written them back,
        /// including a forced female beard of 0.
        /// </summary>
        private void InitProfileEditor()
        {
            ReloadData();

            SetPreviewSexData();

            SetStartingEditorValues();
        }

        /// <summary>
        /// Seeds the cache slots of the saved sex from the profile and replays each one through the
        /// UI keeper and the Change method. The other sex's slots are then reset to defaults, so
        /// switching sex later shows those defaults.
        /// </summary>
        private void SetPreviewSexData()
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleHeadIndex = currentPlayerProfileData.playerHeadIndex;
                lastMaleHairIndex = currentPlayerProfileData.playerHairIndex;
                lastBeardIndex = currentPlayerProfileData.playerBeardIndex;
                lastMaleColor = currentPlayerProfileData.playerSuitColor;
                lastMaleHairColorIndex = currentPlayerProfileData.playerHairColorIndex;
                lastMaleEyesColorIndex = currentPlayerProfileData.playerEyeColorIndex;
                lastMaleSkinColorIndex = currentPlayerProfileData.playerSkinColorIndex;
                lastMaleAgeIndex = currentPlayerProfileData.playerAgeIndex;
                lastMalePhysiqueIndex = currentPlayerProfileData.playerPhysiqueIndex;
                
                // Each button is found by using the stored index as a child index under its
                // keeper, so the keeper's children must be in index order and the saved index must
                // be within the child count, or GetChild throws.
                profileEditorUi.faceButtonsKeeper.ChangeToSelected(profileEditorUi.faceButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleHeadIndex).GetComponent<Button>());
                ChangeHead(lastMaleHeadIndex);

                profileEditorUi.hairButtonsKeeper.ChangeToSelected(profileEditorUi.hairButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleHairIndex).GetComponent<Button>());
                ChangeHair(lastMaleHairIndex);

                profileEditorUi.facialButtonsKeeper.ChangeToSelected(profileEditorUi.facialButtonsKeeper.gameObject.transform.
                    GetChild(lastBeardIndex).GetComponent<Button>());
                ChangeBeard(lastBeardIndex);

                profileEditorUi.hairColorsButtonsKeeper.ChangeToSelected(profileEditorUi.hairColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleHairColorIndex).GetComponent<Button>());
                ChangeHairColor(lastMaleHairColorIndex);

                profileEditorUi.eyeColorsButtonsKeeper.ChangeToSelected(profileEditorUi.eyeColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleEyesColorIndex).GetComponent<Button>());
                ChangeEyeColor(lastMaleEyesColorIndex);

                profileEditorUi.skinColorsButtonsKeeper.ChangeToSelected(profileEditorUi.skinColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleSkinColorIndex).GetComponent<Button>());
                ChangeSkinColor(lastMaleSkinColorIndex);

                profileEditorUi.UpdateAgeSlider(lastMaleAgeIndex);
                ChangeAge(lastMaleAgeIndex);
                
                profileEditorUi.UpdatePhysiqueSlider(lastMalePhysiqueIndex);
                ChangePhysique(lastMalePhysiqueIndex);
             
                /* FEMALE */
                lastFemaleHeadIndex = 0;
                // Female defaults. Changing sex for the first time after load shows head, hair and
                // colour index 0, age 0 and physique 100.
                lastFemaleHairIndex = 0;
                lastFemaleBeardIndex = 0;
                lastFemaleColor = Color.yellow;
                lastFemaleHairColorIndex = 0;
                lastFemaleEyesColorIndex = 0;
                lastFemaleSkinColorIndex = 0;
                lastFemaleAgeIndex = 0;
                lastFemalePhysiqueIndex = 100;
            }
            else
            {
                // The saved beard is copied into the female slot, but the replay below applies
                // beard 0 instead, which also writes 0 back into playerBeardIndex and the female
                // slot.
                lastFemaleBeardIndex = currentPlayerProfileData.playerBeardIndex;
                lastFemaleHeadIndex = currentPlayerProfileData.playerHeadIndex;
                lastFemaleHairIndex = currentPlayerProfileData.playerHairIndex;
                lastFemaleColor = currentPlayerProfileData.playerSuitColor;
                lastFemaleHairColorIndex = currentPlayerProfileData.playerHairColorIndex;
                lastFemaleEyesColorIndex = currentPlayerProfileData.playerEyeColorIndex;
                lastFemaleSkinColorIndex = currentPlayerProfileData.playerSkinColorIndex;
                lastFemaleAgeIndex = currentPlayerProfileData.playerAgeIndex;
                lastFemalePhysiqueIndex = currentPlayerProfileData.playerPhysiqueIndex;

                profileEditorUi.faceButtonsKeeper.ChangeToSelected(profileEditorUi.faceButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleHeadIndex).GetComponent<Button>());
                ChangeHead(lastFemaleHeadIndex);

                profileEditorUi.hairButtonsKeeper.ChangeToSelected(profileEditorUi.hairButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleHairIndex).GetComponent<Button>());
                ChangeHair(lastFemaleHairIndex);

                // Female replay always selects the first facial-hair button and applies beard 0,
                // whatever the profile held.
                profileEditorUi.facialButtonsKeeper.ChangeToSelected(profileEditorUi.facialButtonsKeeper.gameObject.transform.
                    GetChild(0).GetComponent<Button>());
                ChangeBeard(0);
                
                profileEditorUi.hairColorsButtonsKeeper.ChangeToSelected(profileEditorUi.hairColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleHairColorIndex).GetComponent<Button>());
                ChangeHairColor(lastFemaleHairColorIndex);

                profileEditorUi.eyeColorsButtonsKeeper.ChangeToSelected(profileEditorUi.eyeColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleEyesColorIndex).GetComponent<Button>());
                ChangeEyeColor(lastFemaleEyesColorIndex);

                profileEditorUi.skinColorsButtonsKeeper.ChangeToSelected(profileEditorUi.skinColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleSkinColorIndex).GetComponent<Button>());
                ChangeSkinColor(lastFemaleSkinColorIndex);

                profileEditorUi.UpdateAgeSlider(lastFemaleAgeIndex);
                ChangeAge(lastFemaleAgeIndex);
                
                profileEditorUi.UpdatePhysiqueSlider(lastFemalePhysiqueIndex);
                ChangePhysique(lastFemalePhysiqueIndex);

                /* MALE */
                lastMaleHeadIndex = 0;
                lastBeardIndex = 0;
                lastMaleHairIndex = 0;
                lastMaleColor = Color.yellow;
                lastMaleHairColorIndex = 0;
                lastMaleEyesColorIndex = 0;
                lastMaleSkinColorIndex = 0;
                lastMaleAgeIndex = 0;
                lastMalePhysiqueIndex = 100;
            }

        }

        /// <summary>
        /// Passes the post-replay profile to both the UI and the preview, then sets the initial
        /// Next and Accept visibility with the same index test that OnNextButton uses.
        /// </summary>
        private void SetStartingEditorValues()
        {
            profileEditorUi.SetDefaultData(currentPlayerProfileData);
            avatarEditor.SetDefaultData(currentPlayerProfileData);
            
            List<Button> tabButtonsList = tabButtons.GetTabButtons();
            int currentButtonIndex = 0;
            
            if (tabButtonsList.Count > 0)
            {
                currentButtonIndex = tabButtonsList.IndexOf(selectedKeeper.GetSelectedButtonObject());
            }
            
            // Same threshold as OnNextButton: a selected tab below index 2, or not found (-1),
            // shows Next; index 2 or higher shows Accept.
            if (currentButtonIndex < 2)
            {
                nextButton.SetActive(true);
                acceptButton.SetActive(false);
            }
            else
            {
                nextButton.SetActive(false);
                acceptButton.SetActive(true);
            }
        }
        
        /// <summary>
        /// Replaces the cached profile with whatever the loader returns. Any unsaved edits on the
        /// old instance are dropped.
        /// </summary>
        private void ReloadData()
        {
            currentPlayerProfileData = profileLoader.LoadPlayerData();
        }

        /// <summary>
        /// Each Save helper routes by the profile's current sex. Male writes to the male slot; any
        /// other enum value writes to the female slot.
        /// </summary>
        private void SaveCorrespondingFaceIndex(int newHeadIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleHeadIndex = newHeadIndex;
            }
            else
            {
                lastFemaleHeadIndex = newHeadIndex;
            }
        }

        private void SaveCorrespondingHairIndex(int newHairIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleHairIndex = newHairIndex;
            }
            else
            {
                lastFemaleHairIndex = newHairIndex;
            }
        }

        private void SaveCorrespondingBeardIndex(int newBeardIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastBeardIndex = newBeardIndex;
            }
            else
            {
                lastFemaleBeardIndex = newBeardIndex;
            }
        }

        private void SaveCorrespondingHairColorIndex(int newHairColorIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleHairColorIndex = newHairColorIndex;
            }
            else
            {
                lastFemaleHairColorIndex = newHairColorIndex;
            }
        }

        private void SaveCorrespondingEyeColorIndex(int newEyeColorIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleEyesColorIndex = newEyeColorIndex;
            }
            else
            {
                lastFemaleEyesColorIndex = newEyeColorIndex;
            }
        }

        private void SaveCorrespondingSkinColorIndex(int newSkinColorIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleSkinColorIndex = newSkinColorIndex;
            }
            else
            {
                lastFemaleSkinColorIndex = newSkinColorIndex;
            }
        }

        /// <summary>
        /// Stores the suit colour per sex but nothing here reads it back. Only SetPreviewSexData
        /// and the defaults ever write these fields.
        /// </summary>
        private void SaveCorrespondingColorIndex(Color newColor)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleColor = newColor;
            }
            else
            {
                lastFemaleColor = newColor;
            }
        }

        private void SaveCorrespondingAgeIndex(int newAgeIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMaleAgeIndex = newAgeIndex;
            }
            else
            {
                lastFemaleAgeIndex = newAgeIndex;
            }
        }

        private void SaveCorrespondinBuildIndex(int newBuildIndex)
        {
            if (currentPlayerProfileData.playerAvatarSex == PlayerAvatarSex.Male)
            {
                lastMalePhysiqueIndex = newBuildIndex;
            }
            else
            {
                lastFemalePhysiqueIndex = newBuildIndex;
            }
        }

        /// <summary>
        /// Ignores a click on the sex that is already active, so the cache is not replayed and the
        /// preview is not rebuilt needlessly.
        /// </summary>
        private void ChangePlayerSex(int clickedSex)
        {
            // A plain cast with no range check: any int becomes an enum value, and anything other
            // than Male takes the female paths.
            PlayerAvatarSex convertedSexIndex = (PlayerAvatarSex) clickedSex;
            if (convertedSexIndex != currentPlayerProfileData.playerAvatarSex)
            {
                // The sex must be set before replay. Otherwise the Save helpers inside the Change
                // calls would write one sex's cached values into the other sex's slots. For
                // example, if the profile still said Female, ChangeHead(lastMaleHeadIndex) would
                // overwrite lastFemaleHeadIndex.
                currentPlayerProfileData.playerAvatarSex = convertedSexIndex;
                
                UpdateCreationVisuals(convertedSexIndex);
            }
        }

        /// <summary>
        /// For the new sex, each category's button is reselected and its cached value is applied
        /// through the Change method, which rewrites the same value into the cache. The preview
        /// calls afterwards then reapply every value on top of ChangePreviewSex.
        /// </summary>
        private void UpdateCreationVisuals(PlayerAvatarSex newSex)
        {
            if (newSex == PlayerAvatarSex.Male)
            {
                profileEditorUi.faceButtonsKeeper.ChangeToSelected(profileEditorUi.faceButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleHeadIndex).GetComponent<Button>());
                ChangeHead(lastMaleHeadIndex);

                profileEditorUi.hairButtonsKeeper.ChangeToSelected(profileEditorUi.hairButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleHairIndex).GetComponent<Button>());
                ChangeHair(lastMaleHairIndex);

                profileEditorUi.facialButtonsKeeper.ChangeToSelected(profileEditorUi.facialButtonsKeeper.gameObject.transform.
                    GetChild(lastBeardIndex).GetComponent<Button>());
                ChangeBeard(lastBeardIndex);

                profileEditorUi.hairColorsButtonsKeeper.ChangeToSelected(profileEditorUi.hairColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleHairColorIndex).GetComponent<Button>());
                ChangeHairColor(lastMaleHairColorIndex);

                profileEditorUi.eyeColorsButtonsKeeper.ChangeToSelected(profileEditorUi.eyeColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleEyesColorIndex).GetComponent<Button>());
                ChangeEyeColor(lastMaleEyesColorIndex);

                profileEditorUi.skinColorsButtonsKeeper.ChangeToSelected(profileEditorUi.skinColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastMaleSkinColorIndex).GetComponent<Button>());
                ChangeSkinColor(lastMaleSkinColorIndex);

                profileEditorUi.UpdateAgeSlider(lastMaleAgeIndex);
                ChangeAge(lastMaleAgeIndex);
                
                profileEditorUi.UpdatePhysiqueSlider(lastMalePhysiqueIndex);
                ChangePhysique(lastMalePhysiqueIndex);
                
                // ChangePreviewSex receives the head index along with the sex, and the later
                // preview calls repeat the values the Change calls already sent.
                avatarEditor.ChangePreviewSex(newSex, lastMaleHeadIndex);
                avatarEditor.ChangePreviewHair(lastMaleHairIndex);
                avatarEditor.ChangePreviewBeard((lastBeardIndex));
                avatarEditor.ChangePreviewHairColor(lastMaleHairColorIndex);
                avatarEditor.ChangePreviewEyesColor(lastMaleEyesColorIndex);
                avatarEditor.ChangePreviewSkinColor(lastMaleSkinColorIndex);
                avatarEditor.ChangePreviewAge(lastMaleAgeIndex);
                avatarEditor.ChangePreviewPhysique(lastMalePhysiqueIndex);
            }
            else
            {
                profileEditorUi.faceButtonsKeeper.ChangeToSelected(profileEditorUi.faceButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleHeadIndex).GetComponent<Button>());
                ChangeHead(lastFemaleHeadIndex);

                profileEditorUi.hairButtonsKeeper.ChangeToSelected(profileEditorUi.hairButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleHairIndex).GetComponent<Button>());
                ChangeHair(lastFemaleHairIndex);

                // Female replay again forces beard 0. Because the sex is already Female,
                // ChangeBeard(0) sets lastFemaleBeardIndex to 0, so the preview call below also
                // passes 0.
                profileEditorUi.facialButtonsKeeper.ChangeToSelected(profileEditorUi.facialButtonsKeeper.gameObject.transform.
                    GetChild(0).GetComponent<Button>());
                ChangeBeard(0);

                profileEditorUi.hairColorsButtonsKeeper.ChangeToSelected(profileEditorUi.hairColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleHairColorIndex).GetComponent<Button>());
                ChangeHairColor(lastFemaleHairColorIndex);

                profileEditorUi.eyeColorsButtonsKeeper.ChangeToSelected(profileEditorUi.eyeColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleEyesColorIndex).GetComponent<Button>());
                ChangeEyeColor(lastFemaleEyesColorIndex);

                profileEditorUi.skinColorsButtonsKeeper.ChangeToSelected(profileEditorUi.skinColorsButtonsKeeper.gameObject.transform.
                    GetChild(lastFemaleSkinColorIndex).GetComponent<Button>());
                ChangeSkinColor(lastFemaleSkinColorIndex);

                profileEditorUi.UpdateAgeSlider(lastFemaleAgeIndex);
                ChangeAge(lastFemaleAgeIndex);

                profileEditorUi.UpdatePhysiqueSlider(lastFemalePhysiqueIndex);
                ChangePhysique(lastFemalePhysiqueIndex);
                
                avatarEditor.ChangePreviewSex(newSex, lastFemaleHeadIndex);
                avatarEditor.ChangePreviewHair(lastFemaleHairIndex);
                avatarEditor.ChangePreviewBeard((lastFemaleBeardIndex));
                avatarEditor.ChangePreviewHairColor(lastFemaleHairColorIndex);
                avatarEditor.ChangePreviewEyesColor(lastFemaleEyesColorIndex);
                avatarEditor.ChangePreviewSkinColor(lastFemaleSkinColorIndex);
                avatarEditor.ChangePreviewAge(lastFemaleAgeIndex);
                avatarEditor.ChangePreviewPhysique(lastFemalePhysiqueIndex);
            }
            
            // Called after both branches so the head and helmet state is refreshed with the
            // editor's current helmet flag after the model has changed.
            avatarEditor.UpdateHeadAndHelmet(avatarEditor.IsHelmetOnInEditor);
        }

        /// <summary>
        /// Switches to the special model only when the preview editor reports that it allows the
        /// special head; otherwise the call does nothing.
        /// </summary>
        public void LoadKickstarterModel()
        {
            if (avatarEditor.CanWearKickstarterHead())
            {
                ChangeToKickstarter();
            }
        }

        public bool IsKikstarterActive()
        {
            // The only lazy load in the class, so the flag can be queried before Start has run.
            // Without it the return line would dereference a null profile.
            if (currentPlayerProfileData == null) ReloadData();

            return currentPlayerProfileData.isKickstarter;
        }
       
    }
}
