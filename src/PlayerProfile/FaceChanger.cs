/*
 * Switches which head model an avatar shows, choosing from per-sex lists of pre-placed head
 * objects, and tints the chosen head's materials with a hair colour. FaceChanger keeps the shown
 * head in currentHead; before one is known, it finds it by asking FacesData for any head already
 * active in either list. UpdateHead activates an optional head container (only when
 * isInitiallySuited), hides the old head, activates the new one, then deactivates the container
 * again. A new head's visibility follows the last value passed to ToggleDisplayHead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerProfile
{
    public class FaceChanger : MonoBehaviour
    {
        [SerializeField] private bool isInitiallySuited;
        [SerializeField] private GameObject headTransform;
        [SerializeField] private FacesData avatarHeads;

        private const string playerHairColorVarName = "_HairColor";
        
        private GameObject currentHead;
        public int GetMaleHeadsCount => avatarHeads.GetMaleHeadsCount;
        public int GetFemaleHeadsCount => avatarHeads.GetFemaleHeadsCount;

        public void UpdateHead(int index, PlayerAvatarSex playerSex)
        {
            ToggleHeadTransformActiveStatus(true);
            TurnOffOldHead();
            SetNewHead(index, playerSex);
            ToggleHeadTransformActiveStatus(false);
        }

        public void ToggleDisplayHead(bool isOn)
        {
            if (currentHead != null)
            {
                currentHead.SetActive(isOn);
                shouldBeShowed = isOn;
            }
        }

        /// <summary>
        /// Only updated when a head exists; ActivateHead reuses it so a newly picked head stays
        /// hidden if the previous one was hidden.
        /// </summary>
        private bool shouldBeShowed = true;

        public void UpdateHairColor(Color hairColorToChange)
        {
            // Needs currentHead set and carrying a SkinnedMeshRenderer; reading materials rather
            // than sharedMaterials gives this renderer its own instances, so other objects sharing
            // the material keep their colour.
            Material[] materials = currentHead.GetComponent<SkinnedMeshRenderer>().materials;
            foreach (Material material in materials)
            {
                if (material == null)
                {
                    continue;
                }

                material.SetColor(playerHairColorVarName, hairColorToChange);
            }
        }

        private void ToggleHeadTransformActiveStatus(bool newHeadTransformState)
        {
            if (isInitiallySuited && headTransform != null)
            {
                headTransform.SetActive(newHeadTransformState);
            }
        }

        private void TurnOffOldHead()
        {
            if (currentHead == null)
            {
                // The callback fires once per active head in both lists, so every active head is
                // hidden and the last one found (female list last) becomes currentHead; if none is
                // active, nothing changes.
                avatarHeads.GetCurrentlyActiveHead(FindAndDeactivateOldFace);
                return;
            }

            currentHead.SetActive(false);
        }

        private void FindAndDeactivateOldFace(GameObject startingHead)
        {
            currentHead = startingHead;
            currentHead.SetActive(false);
        }

        private void SetNewHead(int headIndex, PlayerAvatarSex playerSex)
        {
            try
            {
                ActivateHead(headIndex, playerSex);
            }
            catch (ArgumentOutOfRangeException)
            {
                // A negative or too-large index lands here, e.g. index 7 with five heads retries
                // at 4; with an empty list the retry index is -1 and the exception propagates.
                Debug.Log("Provided face/head exceeds the range of the array assigning maximal value");
                int maxIndexOfHeads = avatarHeads.GetHead(playerSex).Count - 1;
                ActivateHead(maxIndexOfHeads, playerSex);
            }
        }

        private void ActivateHead(int index, PlayerAvatarSex playerSex)
        {
            currentHead = avatarHeads.GetHead(playerSex)[index];
            currentHead.SetActive(shouldBeShowed);
        }
    }

    [Serializable]
    public class FacesData
    {
        [SerializeField] private List<GameObject> maleHeads;
        [SerializeField] private List<GameObject> femaleHeads;

        /// <summary>
        /// This is the highest valid index, not the count: four heads give 3.
        /// </summary>
        public int GetMaleHeadsCount => maleHeads.Count - 1;
        public int GetFemaleHeadsCount => femaleHeads.Count - 1;

        public List<GameObject> GetHead(PlayerAvatarSex headGender)
        {
            // Any value other than Male selects the female list.
            if (headGender == PlayerAvatarSex.Male)
            {
                return maleHeads;
            }
            else
            {
                return femaleHeads;
            }
        }

        public void GetCurrentlyActiveHead(Action<GameObject> headCallback)
        {
            TryGetActiveHeadFromList(maleHeads, headCallback);
            TryGetActiveHeadFromList(femaleHeads, headCallback);
        }

        private void TryGetActiveHeadFromList(List<GameObject> headsToCheck, Action<GameObject> headCallback)
        {
            foreach (GameObject head in headsToCheck)
            {
                if (head.activeSelf)
                {
                    headCallback(head);
                }
            }
        }
    }
}
