/*
 * Shows the details of one tech-tree technology in an animated panel and lets the player claim it
 * or buy it with dev points. Init copies the name, image and localized description from the
 * technology, then fills the requirement rows and feature icons. It plays the show trigger and
 * sound, registers the panel with the master change panel, and picks which unlock button or the
 * not-available label is visible from the technology's state. The two unlock handlers check that
 * state again before calling into the technology, then report the outcome through the technology's
 * try-unlock event. Both hide paths clear currentTechnology, so the requirement and unlock methods
 * depend on Init having run since the last hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars.TechTree
{
    /// <summary>
    /// As an IUICancelElement the panel answers cancel input through OnCancel and OnCancelForce,
    /// and it never consumes scroll input.
    /// </summary>
    public class TechTreeInfoPanel : MonoBehaviour, IUICancelElement
    {
        public Animator panelAnimator;

        [Header("Panel main variables")]
        public TechTreeTechnology currentTechnology;
        public TextMeshProUGUI techName;
        public GameObject descriptionPanel;
        public GameObject requirementPanel;

        public Image techImage;

        [UnityEngine.SerializeField]
        private AudioClip showClip;
        [UnityEngine.SerializeField]
        private AudioClip hideClip;

        /// <summary>
        /// Used in step with featuresToUnlockText: slot i shows icon i and, when the entry has one,
        /// translated name i of the first feature entry.
        /// </summary>
        public List<Image> featuresToUnlockImages;
        public List<TextMeshProUGUI> featuresToUnlockText;

        [Header("Description info variables")]
        public TextMeshProUGUI descriptionText;

        [Header("Requirements panel variables")]
        public List<TechTreeUIRequirement> requirementsList;
        public Button unlockButton;
        public Button unlockByPointButton;
        public GameObject notAvailableText;

        /// <summary>
        /// Must run before any other member because it sets currentTechnology. It also takes the
        /// tree controller, which decides whether the point button is offered.
        /// </summary>
        [ContextMenu("TEST")]
        public void Init(TechTreeTechnology tech, TreeController treeController)
        {
            currentTechnology = tech;
            techName.text = tech.TechnologyName;
            techImage.sprite = tech.TechnologyImage;

            // A technology with no description key gets empty text, so the previous technology's
            // description does not stay on screen.
            if (currentTechnology.DescriptionKey != KeyTranslation.None)
                descriptionText.text = Language.Get(currentTechnology.DescriptionKey);
            else
                descriptionText.text = "";

            SetRequirements();
            SetFeatures();

            // The opposite trigger is reset before each one is set, so a hide still pending cannot
            // fire after the show; HidePanel does the same in reverse.
            panelAnimator.ResetTrigger("HideTTInfoPanel");
            panelAnimator.SetTrigger("ShowTTInfoPanel");

            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 0);

            UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceSounds.PlayOneShot(showClip);

            // The checks run in order. NotAvailable wins over any techState. ToClaim shows only
            // the claim button. Unlocked shows the point button only when the dev points are above
            // zero. Every other state hides both buttons.
            if (currentTechnology.NotAvailable)
            {
                unlockButton.gameObject.SetActive(false);
                unlockByPointButton.gameObject.SetActive(false);
                notAvailableText.SetActive(true);
            }
            else if (currentTechnology.techState == TechTreeEnums.TechnologyState.ToClaim)
            {
                unlockButton.gameObject.SetActive(true);
                unlockByPointButton.gameObject.SetActive(false);
                notAvailableText.SetActive(false);
            }
            else if (currentTechnology.techState == TechTreeEnums.TechnologyState.Unlocked)
            {
                unlockButton.gameObject.SetActive(false);

                // Reads the points of the controller's currently viewed category, which may differ
                // from this technology's own category; with 0 points the point button stays
                // hidden.
                if (treeController.GetCurrentDevPoints() > 0)
                {
                    unlockByPointButton.gameObject.SetActive(true);
                }
                else
                {
                    unlockByPointButton.gameObject.SetActive(false);
                }

                notAvailableText.SetActive(false);
            }
            else
            {
                unlockButton.gameObject.SetActive(false);
                unlockByPointButton.gameObject.SetActive(false);
                notAvailableText.SetActive(false);
            }


            // Runs after the buttons are toggled, because GetFirstSelected decides from their
            // active state.
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public void ShowRequirementPanel()
        {
            descriptionPanel.SetActive(false);
            requirementPanel.SetActive(true);
            // The rows are refilled on every switch so that recipe progress is current.
            SetRequirements();
        }

        public void ShowDescriptionPanel()
        {
            descriptionPanel.SetActive(true);
            requirementPanel.SetActive(false);
        }

        public void SetRequirements()
        {
            // The recipes and the shown required technologies are compared to the slots together;
            // each required technology that is shown takes one more slot after the recipes.
            if (currentTechnology.AllReceipes.Count + CountShownRequiredTechnologies() > requirementsList.Count)
            {
                Debug.LogError("TechTreeInfoPane :: Technology contains more than 4 receipes. Modify panel to let it use more receipes");
            }
            else
            {
                // All rows are hidden first, so rows left over from a technology with more
                // requirements do not stay visible.
                foreach (var req in requirementsList)
                {
                    req.gameObject.SetActive(false);
                }

                List<TreeBaseReceipe> receipes = currentTechnology.AllReceipes;
                int slot = 0;

                for (int i = 0; i < receipes.Count; i++)
                {
                    requirementsList[slot].gameObject.SetActive(true);
                    string title = Language.Get(receipes[i].receipeDescription);
                    // The current value is clamped to 0..taskRequirement, so any overshoot shows
                    // as full: a value of 7 with a requirement of 5 shows 5/5 and a bar fraction
                    // of 1.
                    string fraction = string.Format("{0}/{1}", Mathf.Clamp(receipes[i].GetCurrentTaskValue(), 0f, receipes[i].taskRequirement), receipes[i].taskRequirement);
                    float imgFraction = (float)Mathf.Clamp(receipes[i].GetCurrentTaskValue(), 0f, receipes[i].taskRequirement) / receipes[i].taskRequirement;

                    requirementsList[slot].Init(title, fraction, imgFraction);
                    slot++;
                }

                for (int i = 0; i < currentTechnology.TechnologiesRequired.Count; i++)
                {
                    // A prerequisite is listed only when it belongs to another category or has
                    // ForceShowOnInfoPanel set. This test must match
                    // CountShownRequiredTechnologies, or the slot check above will not match the
                    // rows filled here.
                    if (currentTechnology.GetCategory() != currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.GetCategory() || currentTechnology.TechnologiesRequired[i].ForceShowOnInfoPanel)
                    {
                        requirementsList[slot].gameObject.SetActive(true);

                        string title = currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.TechnologyName;
                        // A prerequisite shows as 0/1 or 1/1, and only the Completed state counts
                        // as 1.
                        string fraction = string.Format("{0}/{1}", (currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.techState == TechTreeEnums.TechnologyState.Completed ? 1 : 0), 1);
                        float imgFraction = (currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.techState == TechTreeEnums.TechnologyState.Completed ? 1 : 0);

                        requirementsList[slot].Init(title, fraction, imgFraction, currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.itemImage.sprite);
                        slot++;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Uses the same filter as the second loop of SetRequirements, so the slot check counts
        /// exactly the rows that loop fills.
        /// </summary>
        private int CountShownRequiredTechnologies()
        {
            int count = 0;
            for (int i = 0; i < currentTechnology.TechnologiesRequired.Count; i++)
            {
                if (currentTechnology.GetCategory() != currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.GetCategory() || currentTechnology.TechnologiesRequired[i].ForceShowOnInfoPanel)
                    count++;
            }
            return count;
        }

        public void SetFeatures()
        {
            // Only the icon count of the first entry is compared with the image slots. The text
            // slots are not checked, and an entry with no features skips the check.
            if(currentTechnology.FeaturesToUnlock.Count > 0 && currentTechnology.FeaturesToUnlock[0].icons.Count > featuresToUnlockImages.Count)
            {
                Debug.LogError("TechTreeInfoPane :: Technology contains more features to unlock than view is capable showing, fix that");
            }
            else
            {
                foreach (var feature in featuresToUnlockImages)
                {
                    feature.gameObject.SetActive(false);
                }
                foreach (var text in featuresToUnlockText)
                {
                    text.gameObject.SetActive(false);
                }

                // Only the first feature entry is shown; with no entry every image stays hidden.
                List<global::TechTree.SimpleFeatures> features = currentTechnology.FeaturesToUnlock;

                for (int i = 0; features.Count > 0 && i < features[0].icons.Count; i++)
                {
                    featuresToUnlockImages[i].gameObject.SetActive(true);
                    featuresToUnlockImages[i].sprite = features[0].icons[i];
                    // A caption is shown only where the entry has a translation name at that
                    // index, so an icon can appear without text.
                    if(features[0].translationNames.Count > i)
                    {
                        featuresToUnlockText[i].gameObject.SetActive(true);
                        featuresToUnlockText[i].text = Language.Get(features[0].translationNames[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The animated hide used by OnCancel. After the hide trigger it hands selection back
        /// through the master change panel's SelectLastSelected.
        /// </summary>
        void HidePanel()
        {
            UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceSounds.PlayOneShot(hideClip);

            panelAnimator.ResetTrigger("ShowTTInfoPanel");
            panelAnimator.SetTrigger("HideTTInfoPanel");
            currentTechnology = null;
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected();
        }

        /// <summary>
        /// Jumps the animator straight to the TTInfoPanelHidden state with no sound and no
        /// selection change; OnCancelForce uses it.
        /// </summary>
        void HidePanelInstant()
        {
            panelAnimator.ResetTrigger("ShowTTInfoPanel");
            panelAnimator.Play("TTInfoPanelHidden");
            currentTechnology = null;
        }

        /// <summary>
        /// The try-unlock event fires in both branches, carrying true only after the unlock has
        /// run, so listeners also hear of refused attempts.
        /// </summary>
        public void TryUnlockTechnology()
        {
            if (CanUnlockTechnology())
            {
                UnlockTechnology();
                currentTechnology.CallEventTryUnlock(true);
            }
            else
            {
                currentTechnology.CallEventTryUnlock(false);
            }
        }

        public void TryUnlockTechnologyAtPoint()
        {
            if (CanUnlockTechnologyWithPoints())
            {
                UnlockTechnologyByPoint();
                currentTechnology.CallEventTryUnlock(true);
            }
            else
            {
                currentTechnology.CallEventTryUnlock(false);
            }
        }

        bool CanUnlockTechnology()
        {
            if (currentTechnology.techState == TechTreeEnums.TechnologyState.ToClaim) return true;
            else return false;
        }
        /// <summary>
        /// Checks only techState; the dev-point count matters only when Init decides whether to
        /// show the point button.
        /// </summary>
        bool CanUnlockTechnologyWithPoints()
        {
            if (currentTechnology.techState == TechTreeEnums.TechnologyState.Unlocked) return true;
            else return false;
        }

        void UnlockTechnology()
        {
            currentTechnology.OnTechnologyResearched();
            // Both buttons are hidden right after research, so neither stays offered for the
            // technology just researched.
            unlockButton.gameObject.SetActive(false);
            unlockByPointButton.gameObject.SetActive(false);
        }
        void UnlockTechnologyByPoint()
        {
            currentTechnology.OnTechnologyResearchedUsePoint();
            unlockButton.gameObject.SetActive(false);
            unlockByPointButton.gameObject.SetActive(false);
        }

        public bool OnCancel(out bool removeElement)
        {
            // Always consumes the cancel and asks to be removed from the queue.
            removeElement = true;
            HidePanel();

            return true;
        }

        public void OnCancelForce()
        {
            HidePanelInstant();
        }

        public bool OnScrollVertical(float value) { return false; }
        public bool OnScrollHorizontal(float value) { return false; }

        public GameObject GetFirstSelected()
        {
            // The point button gets focus only when it is active and the claim button is not;
            // otherwise the claim button is returned, even when it is hidden.
            if (unlockByPointButton.gameObject.activeInHierarchy && !unlockButton.gameObject.activeInHierarchy)
            {
                return unlockByPointButton.gameObject;
            }

            return unlockButton.gameObject;
        }
    }
}
