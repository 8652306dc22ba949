/*
 * Shows, hides, swaps and tints the parts of a player avatar's face. The parts are head, hair and
 * beard models chosen by index and sex from serialized lists, plus an optional imported
 * kickstarter head that stands in for all three. Each change is applied locally first and then
 * mirrored: at once through facePartChangerSync when it is set, otherwise through a handler on the
 * onPlayerRefferenceSet channel that replays the call when the event is raised and is removed by
 * an ExecuteAfter.Delay(10f) callback. A part swap runs in a fixed order: enable headTransform for
 * suited avatars, deactivate the old part, activate the new one, then disable headTransform again.
 * headIndex selects which hair and beard blend shapes are driven to 100, either at once or through
 * per-shape coroutines tracked in adjustingHairCoroutine, while the flags shouldBeShowed and
 * kickstarterHeadActive decide visibility and which renderers the colour, age and getter methods
 * touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PlayerProfile
{
    public class FacePartsChanger : MonoBehaviour
    {
        /// <summary>
        /// Holds the male and female head models and answers which of them are active; the hair and
        /// beard data classes below follow the same pattern for their own lists.
        /// </summary>
        [System.Serializable]
        public class FacesPartsData
        {
            [SerializeField] private List<GameObject> maleHeads;
            [SerializeField] private List<GameObject> femaleHeads;

            /// <summary>
            /// Returns the highest valid index rather than the count: with four male heads this is
            /// 3, and with an empty list it is -1.
            /// </summary>
            public int GetMaleHeadsCount => maleHeads.Count - 1;
            public int GetFemaleHeadsCount => femaleHeads.Count - 1;

            /// <summary>
            /// Hands back the live serialized list itself, so callers index straight into it; any
            /// value other than Male selects the female list.
            /// </summary>
            public List<GameObject> GetHead(PlayerAvatarSex headGender)
            {
                return headGender == PlayerAvatarSex.Male ? maleHeads : femaleHeads;
            }

            /// <summary>
            /// Invokes the callback once for every active head, male list first and then female, so
            /// it may fire several times or not at all. TurnOffOldHead relies on this to find heads
            /// when it does not yet hold a reference.
            /// </summary>
            public void GetCurrentlyActiveHead(Action<GameObject> headCallback)
            {
                TryGetActiveHeadFromList(maleHeads, headCallback);
                TryGetActiveHeadFromList(femaleHeads, headCallback);
            }

            private void TryGetActiveHeadFromList(List<GameObject> headsToCheck, Action<GameObject> headCallback)
            {
                foreach (var head in headsToCheck)
                {
                    if (head.activeSelf)
                    {
                        headCallback.Invoke(head);
                    }
                }
            }

            /// <summary>
            /// Reports indices within whichever list the active head sits in, so the callback
            /// cannot tell male index 2 from female index 2.
            /// </summary>
            public void GetCurrentlyActiveHeadByIndex(Action<int> headCallback)
            {
                TryGetActiveHeadFromListByIndex(maleHeads, headCallback);
                TryGetActiveHeadFromListByIndex(femaleHeads, headCallback);
            }

            private void TryGetActiveHeadFromListByIndex(List<GameObject> headsToCheck, Action<int> headCallback)
            {
                for (int i = 0; i < headsToCheck.Count; i++)
                {
                    if (headsToCheck[i].activeSelf)
                    {
                        headCallback.Invoke(i);
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as the head data: male and female hair lists, highest-index getters, and
        /// scans that report every active hair by object or by index.
        /// </summary>
        [System.Serializable]
        public class HairsPartsData
        {
            [SerializeField] private List<GameObject> maleHairs;
            [SerializeField] private List<GameObject> femaleHairs;

            /// <summary>
            /// As with heads, this is Count - 1, the last valid hair index, and -1 for an empty
            /// list.
            /// </summary>
            public int GetMaleHairCount => maleHairs.Count - 1;
            public int GetFemaleHairCount => femaleHairs.Count - 1;

            public List<GameObject> GetHair(PlayerAvatarSex hairGender)
            {
                return hairGender == PlayerAvatarSex.Male ? maleHairs : femaleHairs;
            }

            /// <summary>
            /// Fires the callback for each active hair across both lists; TurnOffOldHair uses it
            /// when currentHair is still null.
            /// </summary>
            public void GetCurrentlyActiveHair(Action<GameObject> headCallback)
            {
                TryGetActiveHairFromList(maleHairs, headCallback);
                TryGetActiveHairFromList(femaleHairs, headCallback);
            }

            private void TryGetActiveHairFromList(List<GameObject> hairsToCheck, Action<GameObject> headCallback)
            {
                foreach (var hair in hairsToCheck)
                {
                    if (hair.activeSelf)
                    {
                        headCallback.Invoke(hair);
                    }
                }
            }

            public void GetCurrentlyActiveHairByIndex(Action<int> headCallback)
            {
                TryGetActiveHairFromListByIndex(maleHairs, headCallback);
                TryGetActiveHairFromListByIndex(femaleHairs, headCallback);
            }

            private void TryGetActiveHairFromListByIndex(List<GameObject> hairsToCheck, Action<int> headCallback)
            {
                for (int i = 0; i < hairsToCheck.Count; i++)
                {
                    if (hairsToCheck[i].activeSelf)
                    {
                        headCallback.Invoke(i);
                    }
                }
            }
        }

        /// <summary>
        /// Male and female beard lists. Slot 0 of the female list is treated elsewhere as the "no
        /// beard" entry: AdjustBeard and GetCurrentBeard test against it.
        /// </summary>
        [System.Serializable]
        public class BeardsPartsData
        {
            [SerializeField] private List<GameObject> maleBeards;
            [SerializeField] private List<GameObject> femaleBeards;

            /// <summary>
            /// Last valid male beard index; AdjustBeard adds 1 back to get the male beard count and
            /// uses that as its blend shape loop bound.
            /// </summary>
            public int GetMaleBeardsCount => maleBeards.Count - 1;
            public int GetFemaleBeardsCount => femaleBeards.Count - 1;

            public List<GameObject> GetBeard(PlayerAvatarSex gender)
            {
                return gender == PlayerAvatarSex.Male ? maleBeards : femaleBeards;
            }

            /// <summary>
            /// Invokes the callback for every active beard in both lists, male first.
            /// </summary>
            public void GetCurrentlyActiveBeard(Action<GameObject> headCallback)
            {
                TryGetActiveBeardFromList(maleBeards, headCallback);
                TryGetActiveBeardFromList(femaleBeards, headCallback);
            }

            private void TryGetActiveBeardFromList(List<GameObject> beardsToCheck, Action<GameObject> headCallback)
            {
                foreach (var beard in beardsToCheck)
                {
                    if (beard.activeSelf)
                    {
                        headCallback.Invoke(beard);
                    }
                }
            }

            public void GetCurrentlyActiveBeardByIndex(Action<int> headCallback)
            {
                TryGetActiveBeardFromListByIndex(maleBeards, headCallback);
                TryGetActiveBeardFromListByIndex(femaleBeards, headCallback);
            }

            private void TryGetActiveBeardFromListByIndex(List<GameObject> beardsToCheck, Action<int> headCallback)
            {
                for (int i = 0; i < beardsToCheck.Count; i++)
                {
                    if (beardsToCheck[i].activeSelf)
                    {
                        headCallback.Invoke(i);
                    }
                }
            }
        }
        
        /// <summary>
        /// When set, every head, hair or beard swap turns headTransform on for the swap and off
        /// again afterwards.
        /// </summary>
        [SerializeField] private bool isInitiallySuited;
        [SerializeField] private GameObject headTransform;
        
        /// <summary>
        /// The three colour lists are exposed as the same list instances through HairColors, Eyes
        /// and Skins; this class never reads them itself.
        /// </summary>
        [SerializeField] private List<Color> hairColors;
        [SerializeField] private List<Color> eyeColors;
        [SerializeField] private List<Color> skinColors;
        
        [SerializeField] private FacesPartsData avatarHeads;
        [SerializeField] private HairsPartsData avatarHairs;
        [SerializeField] private BeardsPartsData avatarBeards;

        public List<Color> HairColors => hairColors;
        public List<Color> Eyes => eyeColors;
        public List<Color> Skins => skinColors;
        
        /// <summary>
        /// Shader property names written by UpdateHairColor and UpdateBeardColor.
        /// </summary>
        private const string playerHairColorVarName = "_HairColor";
        private const string playerBeardColorVarName = "_Beard_Color";

        public float GetAdjustingHairTime => adjustingHairTime;
        public float AppearHairTimeOnHelmetRemoving => appearHairTimeOnHelmetRemoving;
        public float DisappearHairTimeOnHelmetPutOn => disappearHairTimeOnHelmetPutOn;
        
        /// <summary>
        /// One visibility flag shared by head, hair and beard. Any ToggleDisplay* call overwrites
        /// it, and every newly activated part, including the kickstarter head, takes its active
        /// state from it, so a part chosen while hidden stays hidden.
        /// </summary>
        private bool shouldBeShowed = true;

        /// <summary>
        /// headIndex is both the chosen head and the blend shape index that hair and beard meshes
        /// raise to 100 to fit that head.
        /// </summary>
        public int GetCurrentHeadIndex => headIndex;
        public int GetMaleHeadsCount => avatarHeads.GetMaleHeadsCount;
        public int GetFemaleHeadsCount => avatarHeads.GetFemaleHeadsCount;
        
        public int GetMaleHairCount => avatarHairs.GetMaleHairCount;
        public int GetFemaleHairCount => avatarHairs.GetFemaleHairCount;
        
        public int GetMaleBeardsCount => avatarBeards.GetMaleBeardsCount;

        /// <summary>
        /// Serialized so a head can be preassigned. When null, TurnOffOldHead adopts whichever head
        /// is active in the lists.
        /// </summary>
        [SerializeField] private GameObject currentHead;
        private GameObject currentHair;
        private GameObject currentBeard;


        private int headIndex;
        private SkinnedMeshRenderer currentHairRenderer;
        /// <summary>
        /// Shape count of currentHairRenderer's mesh, stored by the smooth and helmet adjust
        /// methods. AdjustHair uses a local of the same name instead.
        /// </summary>
        private int blendShapeCount;

        [SerializeField] private float adjustingHairTime;
        [SerializeField] private float disappearHairTimeOnHelmetPutOn;
        [SerializeField] private float appearHairTimeOnHelmetRemoving;
        [SerializeField] private Transform headScaleObject;
        /// <summary>
        /// Head scale used while the balaclava is on; it defaults to 0.95 on every axis and goes
        /// back to Vector3.one when the balaclava is turned off.
        /// </summary>
        [SerializeField] private Vector3 headScaleInHelmet = Vector3.one * 0.95f;

        /// <summary>
        /// Both curves are evaluated at the elapsed fraction (0 to 1) of adjustingHairTime, and the
        /// result is the Lerp factor between the start and target blend shape weights.
        /// </summary>
        [SerializeField] private AnimationCurve hairHidingBlendCurveNormalized;
        [SerializeField] private AnimationCurve hairAppearingBlendCurveNormalized;

        [SerializeField] private float balaclavaOnDelay;

        /// <summary>
        /// When true, LoadKickstarter moves the whole kickstarter head hierarchy to the "miniMap"
        /// layer.
        /// </summary>
        [SerializeField] private bool kickstarterLayerChange;

        /// <summary>
        /// True while any tracked hair coroutine entry remains. The list is emptied by
        /// StopAllAdjustingHairCoroutine or once the last coroutine has marked its own slot null.
        /// </summary>
        public bool IsAdjustingHairSmoothly => adjustingHairCoroutine.Count > 0;
        /// <summary>
        /// One entry per blend shape, added in shape-index order after a Clear, because each
        /// coroutine clears the slot at its own blendShapeIndex when it finishes.
        /// </summary>
        private List<Coroutine> adjustingHairCoroutine = new List<Coroutine>();

        /// <summary>
        /// Set by ActivateKickstarterElement and cleared only by TurnOffOldHead. While true,
        /// display, skin, age, balaclava and getter calls go to kickstarterHeadElement, and the
        /// hair and beard adjust methods do nothing.
        /// </summary>
        private bool kickstarterHeadActive;
        
        /// <summary>
        /// Created once by LoadKickstarter; it stays null when the importer returns no model, which
        /// is what CanWearKickstarterHead reports.
        /// </summary>
        private KickstarterHeadElement kickstarterHeadElement;

        /// <summary>
        /// When non-null, every change is sent through it right away. When null, changes are queued
        /// on onPlayerRefferenceSet instead.
        /// </summary>
        [SerializeField] private FacePartChangerSync facePartChangerSync;

        public void SetFaceSynchronization(FacePartChangerSync sync)
        {
            facePartChangerSync = sync;
        }

        /// <summary>
        /// Hides whatever head, hair and beard are showing and nulls all three references, so a
        /// later UpdateHead, UpdateHair or UpdateBeard falls back to scanning the lists. It needs a
        /// loaded kickstarter head, since ActivateKickstarterElement dereferences
        /// kickstarterHeadElement; check CanWearKickstarterHead first.
        /// </summary>
        public void ChooseKickstarterHead()
        {
            ToggleHeadTransformActiveStatus(true);
            TurnOffOldHead();
            currentHead = null;
            TurnOffOldHair();
            currentHair = null;
            TurnOffOldBeard();
            currentBeard = null;
            SetNewKickstarterElements();
            ToggleHeadTransformActiveStatus(false);
        }

        public bool CanWearKickstarterHead()
        {
            return kickstarterHeadElement != null;
        }

        /// <summary>
        /// Only the head changes here. An out-of-range index is clamped to the last head of that
        /// sex by SetNewHead, and hair and beard blend shapes pick up the new headIndex only when
        /// their adjust methods next run.
        /// </summary>
        public void UpdateHead(int index, PlayerAvatarSex playerSex)
        {
            ToggleHeadTransformActiveStatus(true);
            TurnOffOldHead();
            SetNewHead(index, playerSex);
            ToggleHeadTransformActiveStatus(false);
        }
        /// <summary>
        /// Event channel used as the fallback route for mirroring. Handlers added to it resend a
        /// change when it is raised, and each one is removed 10 seconds after being added.
        /// </summary>
        [SerializeField] private VoidEventChannelSO onPlayerRefferenceSet;
        /// <summary>
        /// With the kickstarter head active, this toggles it and returns. Otherwise it acts on
        /// currentHead only; when there is no head, nothing changes, not even shouldBeShowed.
        /// </summary>
        public void ToggleDisplayHead(bool isOn)
        {
            if (kickstarterHeadActive)
            {
                kickstarterHeadElement.ToggleDisplayHead(isOn);
                shouldBeShowed = isOn;
                if (facePartChangerSync != null)
                {
                    facePartChangerSync.CmdToggleDisplayHead(isOn);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    // A local function, so it can remove itself before resending. That keeps one
                    // raise of the event from replaying the toggle more than once.
                    void DeferredDisplayHead()
                    {
                        onPlayerRefferenceSet.OnEventRaised -= DeferredDisplayHead;
                        CoopDisplayHead(isOn);
                    }
                    onPlayerRefferenceSet.OnEventRaised += DeferredDisplayHead;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= DeferredDisplayHead;
                    });
                }

                return;
            }

            if (currentHead != null)
            {
                currentHead.SetActive(isOn);
                shouldBeShowed = isOn;
                if (facePartChangerSync != null)
                {
                    CoopDisplayHead(isOn);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    // Stored in a local so the very same delegate instance can be removed by the
                    // delayed callback below.
                    UnityAction deferred = () =>
                    {
                        CoopDisplayHead(isOn);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
            }
        }

        /// <summary>
        /// Calls facePartChangerSync with no null check, so on the deferred route it relies on the
        /// sync having been assigned before onPlayerRefferenceSet is raised.
        /// </summary>
        private void CoopDisplayHead(bool isOn)
        {
            facePartChangerSync.CmdToggleDisplayHead(isOn);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopDisplayHead(isOn);
            };
        }

        /// <summary>
        /// Acts only for suited avatars with an assigned headTransform. Both the local SetActive
        /// and the mirrored call carry the same state.
        /// </summary>
        private void ToggleHeadTransformActiveStatus(bool newHeadTransformState)
        {
            if (isInitiallySuited && headTransform != null)
            {
                headTransform.SetActive(newHeadTransformState);
                if (facePartChangerSync != null)
                {
                    CoopToggleHeadTransform(newHeadTransformState);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleHeadTransform(newHeadTransformState);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
            }
        }

        private void CoopToggleHeadTransform(bool newHeadTransformState)
        {
            facePartChangerSync.CmdToggleHeadTransformActiveStatus(newHeadTransformState);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopToggleHeadTransform(newHeadTransformState);
            };
        }

        /// <summary>
        /// The kickstarter branch turns only that head off and returns, leaving stock heads
        /// untouched. Otherwise a null currentHead triggers a scan of both lists in which every
        /// active head is hidden and adopted in turn, so the last one found becomes currentHead.
        /// </summary>
        private void TurnOffOldHead()
        {
            if (kickstarterHeadActive)
            {
                kickstarterHeadElement.ToggleDisplayHead(false);
                kickstarterHeadActive = false;
                if (facePartChangerSync != null)
                {
                    CoopTurnOffOldHead();
                }
                else if (onPlayerRefferenceSet != null)
                {
                    // Subscribed as a method group; CoopTurnOffOldHead unsubscribes itself when it
                    // runs, because method-group delegates for the same target and method compare
                    // equal.
                    onPlayerRefferenceSet.OnEventRaised += CoopTurnOffOldHead;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldHead;
                    });
                }

                return;
            }

            if (currentHead == null)
            {
                avatarHeads.GetCurrentlyActiveHead(FindAndDeactivateOldFace);
            }
            else
            {
                currentHead.SetActive(false);
            }

            if (facePartChangerSync != null)
            {
                CoopTurnOffOldHead();
            }
            else if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopTurnOffOldHead;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldHead;
                });
            }
        }

        private void CoopTurnOffOldHead()
        {
            facePartChangerSync.CmdTurnOffOldHead();
            onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldHead;
        }

        /// <summary>
        /// Callback for the active-head scan: it records the head as current before hiding it, so
        /// the next swap can hide it directly.
        /// </summary>
        private void FindAndDeactivateOldFace(GameObject startingHead)
        {
            currentHead = startingHead;
            currentHead.SetActive(false);
        }

        /// <summary>
        /// If the index is outside the list, the List indexer throws ArgumentOutOfRangeException
        /// and the call is retried with the last index. With 3 female heads, index 7 or -1 becomes
        /// 2. An empty list gives -1 on retry, which throws again uncaught.
        /// </summary>
        private void SetNewHead(int headIndex, PlayerAvatarSex playerSex)
        {
            try
            {
                ActivateHead(headIndex, playerSex);
            }
            catch (ArgumentOutOfRangeException)
            {
                Debug.Log($"Provided face/head exceeds the range of the array assigning maximal value");

                int index = avatarHeads.GetHead(playerSex).Count - 1;
                ActivateHead(index, playerSex);
            }
        }

        private void SetNewKickstarterElements()
        {
            ActivateKickstarterElement();
        }

        /// <summary>
        /// Needs a non-null currentHair and uses only the first SkinnedMeshRenderer below it.
        /// Reading .materials gives the renderer's own material instances, and every non-null one
        /// gets _HairColor.
        /// </summary>
        public void UpdateHairColor(Color hairColorToChange)
        {
            foreach (var Materials in currentHair.GetComponentInChildren<SkinnedMeshRenderer>().materials)
            {
                if (Materials == null) continue;

                Materials.SetColor(playerHairColorVarName, hairColorToChange);
            }
            if (facePartChangerSync != null)
            {
                CoopUpdateHairColor(hairColorToChange);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopUpdateHairColor(hairColorToChange);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
        }

        private void CoopUpdateHairColor(Color color)
        {
            facePartChangerSync.CmdUpdateHairColor(color);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopUpdateHairColor(color);
            };
        }

        /// <summary>
        /// Unlike hair, only the first material of the beard renderer is tinted, and currentBeard
        /// must be non-null.
        /// </summary>
        public void UpdateBeardColor(Color hairColorToChange)
        {
            currentBeard.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor(playerBeardColorVarName, hairColorToChange);
            if (facePartChangerSync != null)
            {
                CoopUpdateBeardColor(hairColorToChange);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopUpdateBeardColor(hairColorToChange);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
        }

        private void CoopUpdateBeardColor(Color color)
        {
            facePartChangerSync.CmdUpdateBeardColor(color);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopUpdateBeardColor(color);
            };
        }

        /// <summary>
        /// Relies on the head prefab's child order: eyes are child 2 on male heads and child 1 on
        /// female heads. Both the inner and outer eye colour get the same value, and the
        /// kickstarter head is not handled.
        /// </summary>
        public void UpdateEyesColor(Color eyesColorToChange, PlayerAvatarSex playerSex)
        {
            SkinnedMeshRenderer currentEyesRenderer;

            if (playerSex == PlayerAvatarSex.Male)
            {
                currentEyesRenderer = currentHead.transform.GetChild(2).GetComponent<SkinnedMeshRenderer>();
            }
            else
            {
                currentEyesRenderer = currentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
            }

            currentEyesRenderer.materials[0].SetColor("_Color_Inside", eyesColorToChange);
            currentEyesRenderer.materials[0].SetColor("_Color_Outside", eyesColorToChange);

            if (facePartChangerSync != null)
            {
                CoopUpdateEyesColor(eyesColorToChange, playerSex);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopUpdateEyesColor(eyesColorToChange, playerSex);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
        }

        private void CoopUpdateEyesColor(Color color, PlayerAvatarSex playerSex)
        {
            facePartChangerSync.UpdateEyesColor(color, playerSex);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopUpdateEyesColor(color, playerSex);
            };
        }

        /// <summary>
        /// Picks the kickstarter face when active, otherwise the child index convention shared with
        /// UpdateAge and GetCurrentSkin: child 1 on male heads and child 0 on female heads.
        /// </summary>
        public void UpdateSkinColor(Color skinColorToChange, PlayerAvatarSex playerSex)
        {
            SkinnedMeshRenderer currentSkinRenderer;

            if (kickstarterHeadActive)
            {
                currentSkinRenderer = kickstarterHeadElement.Face;
            }
            else if (playerSex == PlayerAvatarSex.Male)
            {
                currentSkinRenderer = currentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
            }
            else
            {
                currentSkinRenderer = currentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
            }

            currentSkinRenderer.material.SetColor("_color", skinColorToChange);
            if (facePartChangerSync != null)
            {
                CoopUpdateSkinColor(skinColorToChange, playerSex);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopUpdateSkinColor(skinColorToChange, playerSex);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
        }

        /// <summary>
        /// Unlike its siblings, this only forwards the call and never touches the event
        /// subscription.
        /// </summary>
        private void CoopUpdateSkinColor(Color color, PlayerAvatarSex playerSex)
        {
            facePartChangerSync.CmdUpdateSkinColor(color, playerSex);
        }

        /// <summary>
        /// The shader value is the age scaled by 0.1 with no clamping, so age 5 gives 0.5 and age
        /// 12 gives 1.2. The kickstarter branch returns before any mirroring.
        /// </summary>
        public void UpdateAge(int ageToChange, PlayerAvatarSex playerSex)
        {
            SkinnedMeshRenderer currentSkinRenderer;
            float agingValue = 0;
            if (kickstarterHeadActive)
            {
                currentSkinRenderer = kickstarterHeadElement.Face;
                // Same 0.1 scaling as the stock head path below.
                agingValue = ageToChange * 0.1f;
                currentSkinRenderer.material.SetFloat("_Aging", agingValue);
                return;
            }
            if (playerSex == PlayerAvatarSex.Male)
            {
                currentSkinRenderer = currentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
            }
            else
            {
                currentSkinRenderer = currentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
            }

            agingValue = ageToChange * 0.1f;
            currentSkinRenderer.material.SetFloat("_Aging", agingValue);
            if (facePartChangerSync != null)
            {
                CoopUpdateAge(ageToChange, playerSex);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopUpdateAge(ageToChange, playerSex);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
        }

        private void CoopUpdateAge(int ageToChange, PlayerAvatarSex playerSex)
        {
            facePartChangerSync.CmdUpdateAge(ageToChange, playerSex);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopUpdateAge(ageToChange, playerSex);
            };
        }

        /// <summary>
        /// Records headIndex before indexing, so a throwing index is stored briefly until
        /// SetNewHead's retry overwrites it.
        /// </summary>
        private void ActivateHead(int index, PlayerAvatarSex playerSex)
        {
            headIndex = index;
            currentHead = avatarHeads.GetHead(playerSex)[index];
            currentHead.SetActive(shouldBeShowed);
            if (facePartChangerSync != null)
            {
                CoopActivateHead(index, playerSex, shouldBeShowed);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopActivateHead(index, playerSex, shouldBeShowed);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
        }

        /// <summary>
        /// Sends the head index together with the visibility the head was activated with.
        /// </summary>
        private void CoopActivateHead(int index, PlayerAvatarSex playerSex, bool shouldBeShowed)
        {
            facePartChangerSync.CmdActivateHead(index, playerSex, shouldBeShowed);
            ExecuteAfter.Delay(10f, () =>
            {
                onPlayerRefferenceSet.OnEventRaised -= () =>
                {
                    CoopActivateHead(index, playerSex, shouldBeShowed);
                };
            });
        }

        /// <summary>
        /// Same bookkeeping as ActivateHead, but it hides the head and mirrors nothing.
        /// </summary>
        private void DeactivateHead(int index, PlayerAvatarSex playerSex)
        {
            headIndex = index;
            currentHead = avatarHeads.GetHead(playerSex)[index];
            currentHead.SetActive(false);
        }

        /// <summary>
        /// Shown or hidden according to shouldBeShowed and, unlike stock parts, not mirrored
        /// through the sync.
        /// </summary>
        private void ActivateKickstarterElement()
        {
            kickstarterHeadActive = true;
            kickstarterHeadElement.KickstarterMainHead.SetActive(shouldBeShowed);
        }

        /// <summary>
        /// Null entries belong to coroutines that have already finished. Clearing the list
        /// afterwards makes IsAdjustingHairSmoothly false.
        /// </summary>
        private void StopAllAdjustingHairCoroutine()
        {
            foreach (var coroutine in adjustingHairCoroutine)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            adjustingHairCoroutine.Clear();
        }

        /// <summary>
        /// Same four-step swap as UpdateHead. ToggleHairTransformActiveStatus switches the same
        /// headTransform object.
        /// </summary>
        public void UpdateHair(int index, PlayerAvatarSex playerSex)
        {
            ToggleHairTransformActiveStatus(true);
            TurnOffOldHair();
            SetNewHair(index, playerSex);
            ToggleHairTransformActiveStatus(false);
        }

        /// <summary>
        /// Mirrors ToggleDisplayHead: the kickstarter head takes precedence, and a null currentHair
        /// makes this a no-op that leaves shouldBeShowed unchanged.
        /// </summary>
        public void ToggleDisplayHair(bool isOn)
        {
            if (kickstarterHeadActive)
            {
                kickstarterHeadElement.ToggleDisplayHair(isOn);
                shouldBeShowed = isOn;
                if (facePartChangerSync != null)
                {
                    CoopToggleDisplayHair(isOn);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleDisplayHair(isOn);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
                return;
            }
            if (currentHair != null)
            {
                currentHair.SetActive(isOn);
                shouldBeShowed = isOn;
                if (facePartChangerSync != null)
                {
                    CoopToggleDisplayHair(isOn);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleDisplayHair(isOn);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
            }
        }

        private void CoopToggleDisplayHair(bool isOn)
        {
            facePartChangerSync.CmdToggleDisplayHair(isOn);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopToggleDisplayHair(isOn);
            };
        }

        private void ToggleHairTransformActiveStatus(bool newHairTransformState)
        {
            if (isInitiallySuited && headTransform != null)
            {
                headTransform.SetActive(newHairTransformState);
                if (facePartChangerSync != null)
                {
                    CoopToggleHairTransform(newHairTransformState);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleHairTransform(newHairTransformState);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
            }
        }

        private void CoopToggleHairTransform(bool isOn)
        {
            facePartChangerSync.CmdToggleHairTransformActiveStatus(isOn);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopToggleHairTransform(isOn);
            };
        }

        /// <summary>
        /// Has no kickstarter branch. A null currentHair starts the active-hair scan, which hides
        /// every active hair and keeps the last one as currentHair.
        /// </summary>
        private void TurnOffOldHair()
        {
            if (currentHair == null)
            {
                avatarHairs.GetCurrentlyActiveHair(FindAndDeactivateOldHair);
            }
            else
            {
                currentHair.SetActive(false);
            }

            if (facePartChangerSync != null)
            {
                CoopTurnOffOldHair();
            }
            else if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopTurnOffOldHair;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldHair;
                });
            }
        }

        private void CoopTurnOffOldHair()
        {
            facePartChangerSync.CmdTurnOffOldHair();
            onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldHair;
        }

        private void FindAndDeactivateOldHair(GameObject startingHair)
        {
            currentHair = startingHair;
            currentHair.SetActive(false);
        }

        /// <summary>
        /// Same clamping as SetNewHead: an index past either end of the hair list is replaced by
        /// that list's last index.
        /// </summary>
        private void SetNewHair(int hairIndex, PlayerAvatarSex playerSex)
        {
            try
            {
                ActivateHair(hairIndex, playerSex);
            }
            catch (ArgumentOutOfRangeException)
            {
                Debug.Log($"Provided face/head exceeds the range of the array assigning maximal value");

                int index = avatarHairs.GetHair(playerSex).Count - 1;
                ActivateHair(index, playerSex);
            }
        }

        /// <summary>
        /// After the hair is shown, its blend shapes are fitted at once. With a helmet on, the
        /// helmet shapes are used and the balaclava is turned on; otherwise only the head shape is
        /// used. A missing GameControllerSecond instance counts as no helmet here.
        /// </summary>
        private void ActivateHair(int index, PlayerAvatarSex playerSex)
        {
            currentHair = avatarHairs.GetHair(playerSex)[index];
            currentHair.SetActive(shouldBeShowed);
            if (facePartChangerSync != null)
            {
                facePartChangerSync.CmdActivateHair(index, playerSex, shouldBeShowed);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopActivateHair(index, playerSex, shouldBeShowed);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }

            if (UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance != null && UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerHasHelmet)
            {
                AdjustHairInHelmet();
                changeBalaclavaStateIfItExists(true);
            }
            else
            {
                AdjustHair();
            }
        }

        private void CoopActivateHair(int index, PlayerAvatarSex playerSex, bool shouldBeShowed)
        {
            facePartChangerSync.CmdActivateHair(index, playerSex, shouldBeShowed);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopActivateHair(index, playerSex, shouldBeShowed);
            };
        }

        /// <summary>
        /// Drives only the blend shape whose index equals headIndex to 100 and every other shape to
        /// 0. With headIndex 2 and four shapes the weights become 0, 0, 100, 0; with headIndex at
        /// or past the shape count, all become 0.
        /// </summary>
        public void AdjustHair()
        {
            StopAllAdjustingHairCoroutine();
            if (currentHair == null || kickstarterHeadActive) return;

            currentHairRenderer = currentHair.GetComponentInChildren<SkinnedMeshRenderer>();
            int blendShapeCount = currentHairRenderer.sharedMesh.blendShapeCount;

            for (int i = 0; i < blendShapeCount; i++)
            {
                // A per-iteration copy for the deferred lambdas, because a C# for-loop variable is
                // shared by all iterations and would hold the final count by the time a deferred
                // handler runs.
                int shapeIndex = i;
                if (i == headIndex)
                {
                    currentHairRenderer.SetBlendShapeWeight(i, 100);
                    if (facePartChangerSync != null)
                    {
                        CoopAdjustHair(i, 100);
                    }
                    else if (onPlayerRefferenceSet != null)
                    {
                        UnityAction deferred = () =>
                        {
                            CoopAdjustHair(shapeIndex, 100);
                        };
                        onPlayerRefferenceSet.OnEventRaised += deferred;
                        ExecuteAfter.Delay(10f, () =>
                        {
                            onPlayerRefferenceSet.OnEventRaised -= deferred;
                        });
                    }
                }
                else
                {
                    currentHairRenderer.SetBlendShapeWeight(i, 0);
                    if (facePartChangerSync != null)
                    {
                        CoopAdjustHair(i, 0);
                    }
                    else if (onPlayerRefferenceSet != null)
                    {
                        UnityAction deferred = () =>
                        {
                            CoopAdjustHair(shapeIndex, 0);
                        };
                        onPlayerRefferenceSet.OnEventRaised += deferred;
                        ExecuteAfter.Delay(10f, () =>
                        {
                            onPlayerRefferenceSet.OnEventRaised -= deferred;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors a single blend shape weight; AdjustHair sends one of these for each shape.
        /// </summary>
        private void CoopAdjustHair(int index, int value)
        {
            facePartChangerSync.CmdAdjustHair(index, value);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopAdjustHair(index, value);
            };
        }

        /// <summary>
        /// Animates every hair shape from its current weight toward the no-helmet target (headIndex
        /// at 100, the rest 0) along the appearing curve over adjustingHairTime. Separately, it
        /// turns the balaclava off after appearHairTimeOnHelmetRemoving; that coroutine is not
        /// tracked, so StopAllAdjustingHairCoroutine does not cancel it.
        /// </summary>
        public void AdjustHairOnHelmetRemoveSmooth()
        {
            StopAllAdjustingHairCoroutine();
            if (currentHair == null || kickstarterHeadActive) return;

            currentHairRenderer = currentHair.GetComponentInChildren<SkinnedMeshRenderer>();
            blendShapeCount = currentHairRenderer.sharedMesh.blendShapeCount;

            StartCoroutine(changeBalaclavaStateIfItExistsCor(false, appearHairTimeOnHelmetRemoving));

            for (int i = 0; i < blendShapeCount; i++)
            {
                var weightToChangeStart = currentHairRenderer.GetBlendShapeWeight(i);
                Coroutine coroutine;
                if (i == headIndex)
                {
                    coroutine = StartCoroutine(adjustingHairSmoothCoroutine(weightToChangeStart, 100, i, hairAppearingBlendCurveNormalized));
                }
                else
                {
                    coroutine = StartCoroutine(adjustingHairSmoothCoroutine(weightToChangeStart, 0, i, hairAppearingBlendCurveNormalized));
                }
                adjustingHairCoroutine.Add(coroutine);
            }
        }

        /// <summary>
        /// Sets to 100 every shape whose name contains "In_Helmet", plus the shape at headIndex,
        /// and all others to 0. With shapes named Short, In_Helmet_A, Long and headIndex 0, the
        /// weights become 100, 100, 0.
        /// </summary>
        public void AdjustHairInHelmet()
        {
            StopAllAdjustingHairCoroutine();
            if (currentHair == null || kickstarterHeadActive) return;

            currentHairRenderer = currentHair.GetComponentInChildren<SkinnedMeshRenderer>();
            blendShapeCount = currentHairRenderer.sharedMesh.blendShapeCount;

            for (int i = 0; i < blendShapeCount; i++)
            {
                // Copied for the same reason as in AdjustHair: the deferred lambdas must keep this
                // iteration's index.
                int shapeIndex = i;
                if (currentHairRenderer.sharedMesh.GetBlendShapeName(i).Contains("In_Helmet") || i == headIndex)
                {
                    currentHairRenderer.SetBlendShapeWeight(i, 100);
                    if (facePartChangerSync != null)
                    {
                        facePartChangerSync.CmdAdjustHairInHelmet(i, 100);
                    }
                    else if (onPlayerRefferenceSet != null)
                    {
                        UnityAction deferred = () =>
                        {
                            CoopAdjustHairInHelmet(shapeIndex, 100);
                        };
                        onPlayerRefferenceSet.OnEventRaised += deferred;
                        ExecuteAfter.Delay(10f, () =>
                        {
                            onPlayerRefferenceSet.OnEventRaised -= deferred;
                        });
                    }
                }
                else
                {
                    currentHairRenderer.SetBlendShapeWeight(i, 0);
                    if (facePartChangerSync != null)
                    {
                        facePartChangerSync.CmdAdjustHairInHelmet(i, 0);
                    }
                    else if (onPlayerRefferenceSet != null)
                    {
                        UnityAction deferred = () =>
                        {
                            CoopAdjustHairInHelmet(shapeIndex, 0);
                        };
                        onPlayerRefferenceSet.OnEventRaised += deferred;
                        ExecuteAfter.Delay(10f, () =>
                        {
                            onPlayerRefferenceSet.OnEventRaised -= deferred;
                        });
                    }
                }
            }
        }

        private void CoopAdjustHairInHelmet(int index, int value)
        {
            facePartChangerSync.CmdAdjustHairInHelmet(index, value);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopAdjustHairInHelmet(index, value);
            };
        }

        /// <summary>
        /// Schedules by method name through MonoBehaviour.Invoke, so renaming
        /// AdjustHairOnHelmetPuttingOnSmooth would silently stop it. StopAllAdjustingHairCoroutine
        /// does not cancel it either.
        /// </summary>
        public void AdjustingHairInHelmetSmoothAfterTime(float delay)
        {
            Invoke("AdjustHairOnHelmetPuttingOnSmooth", delay);
        }

        /// <summary>
        /// Smooth counterpart of AdjustHairInHelmet using the hiding curve. The balaclava-on
        /// coroutine starts after the shape coroutines and fires after
        /// disappearHairTimeOnHelmetPutOn. Both are skipped entirely on the early return.
        /// </summary>
        public void AdjustHairOnHelmetPuttingOnSmooth()
        {
            StopAllAdjustingHairCoroutine();
            if (currentHair == null || kickstarterHeadActive) return;

            currentHairRenderer = currentHair.GetComponentInChildren<SkinnedMeshRenderer>();
            blendShapeCount = currentHairRenderer.sharedMesh.blendShapeCount;

            for (int i = 0; i < blendShapeCount; i++)
            {
                Coroutine coroutine;
                if (currentHairRenderer.sharedMesh.GetBlendShapeName(i).Contains("In_Helmet") || i == headIndex)
                {
                    var currentWeight = currentHairRenderer.GetBlendShapeWeight(i);
                    coroutine = StartCoroutine(adjustingHairSmoothCoroutine(currentWeight, 100, i, hairHidingBlendCurveNormalized));
                }
                else
                {
                    var currentWeight = currentHairRenderer.GetBlendShapeWeight(i);
                    coroutine = StartCoroutine(adjustingHairSmoothCoroutine(currentWeight, 0, i, hairHidingBlendCurveNormalized));
                }
                adjustingHairCoroutine.Add(coroutine);
            }
            StartCoroutine(changeBalaclavaStateIfItExistsCor(true, disappearHairTimeOnHelmetPutOn));
        }

        /// <summary>
        /// The kickstarter head handles its own balaclava. Otherwise currentHead must exist, and
        /// the head scale is changed whether or not a balaclava child was found.
        /// </summary>
        public void changeBalaclavaStateIfItExists(bool setBalaclavaActive)
        {
            if (kickstarterHeadActive)
            {
                kickstarterHeadElement.SetBalaclavaActive(setBalaclavaActive);
                if (facePartChangerSync != null)
                {
                    facePartChangerSync.CmdChangeBalaclavaStateIfExists(setBalaclavaActive);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        ChangeBalaclavaStateIfExists(setBalaclavaActive);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
                return;
            }
            if (currentHead == null) return;

            // Child 0 of a head counts as a balaclava only if its name contains "Balaclava". While
            // it is shown the hair is hidden, and while it is off the hair follows shouldBeShowed.
            SkinnedMeshRenderer maleBalaclava = currentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
            // currentHair is dereferenced here without a null check, so a head with a balaclava
            // child needs a hair assigned before this runs.
            if (maleBalaclava.gameObject.name.Contains("Balaclava"))
            {
                maleBalaclava.gameObject.SetActive(setBalaclavaActive);
                currentHair.SetActive(!setBalaclavaActive && shouldBeShowed);
            }
            if (headScaleObject != null)
            {
                headScaleObject.localScale = setBalaclavaActive ? headScaleInHelmet : Vector3.one;
            }
            if (facePartChangerSync != null)
            {
                facePartChangerSync.CmdChangeBalaclavaStateIfExists(setBalaclavaActive);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    ChangeBalaclavaStateIfExists(setBalaclavaActive);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }

        }
        /// <summary>
        /// Deferred sender for the balaclava state; note the capitalised name, distinct from the
        /// public changeBalaclavaStateIfItExists.
        /// </summary>
        private void ChangeBalaclavaStateIfExists(bool setBalaclavaActive)
        {
            facePartChangerSync.CmdChangeBalaclavaStateIfExists(setBalaclavaActive);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                ChangeBalaclavaStateIfExists(setBalaclavaActive);
            };
        }

        /// <summary>
        /// Waits the given seconds, then applies the balaclava state through the public method,
        /// including its mirroring.
        /// </summary>
        private IEnumerator changeBalaclavaStateIfItExistsCor(bool setBalaclavaActive, float delay = 0)
        {
            yield return new WaitForSeconds(delay);
            changeBalaclavaStateIfItExists(setBalaclavaActive);
        }
        /// <summary>
        /// Runs one blend shape from startValue to endValue. normalizedTime is taken before
        /// deltaTime is added, so the first frame evaluates the curve at 0. Mathf.Lerp clamps the
        /// curve output to 0..1. When elapsed time reaches adjustingHairTime, the weight is snapped
        /// to endValue: with 0.5 seconds at 60 fps that is about 30 frames and then the snap.
        /// </summary>
        private IEnumerator adjustingHairSmoothCoroutine(float startValue, float endValue, int blendShapeIndex, AnimationCurve normalizedValuesCurve)
        {
            float actualTime = 0;
            float latestValue = startValue;
            // On the deferred route, a single handler stays subscribed and reads latestValue, so
            // one later raise sends only the newest weight rather than a frame-by-frame backlog.
            void DeferredLatestWeight()
            {
                onPlayerRefferenceSet.OnEventRaised -= DeferredLatestWeight;
                CoopAdjustHairOnHelmetRemoveSmooth(blendShapeIndex, latestValue);
            }
            while (actualTime < adjustingHairTime)
            {
                var normalizedTime = actualTime / adjustingHairTime;
                actualTime += Time.deltaTime;
                var currentValue = Mathf.Lerp(startValue, endValue, normalizedValuesCurve.Evaluate(normalizedTime));
                currentHairRenderer.SetBlendShapeWeight(blendShapeIndex, currentValue);
                if (facePartChangerSync != null)
                {
                    CoopAdjustHairOnHelmetRemoveSmooth(blendShapeIndex, currentValue);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    latestValue = currentValue;
                    // Removing before adding keeps at most one copy of the handler on the event,
                    // however many frames pass.
                    onPlayerRefferenceSet.OnEventRaised -= DeferredLatestWeight;
                    onPlayerRefferenceSet.OnEventRaised += DeferredLatestWeight;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= DeferredLatestWeight;
                    });
                }

                yield return null;
            }
            currentHairRenderer.SetBlendShapeWeight(blendShapeIndex, endValue);
            if (facePartChangerSync != null)
            {
                CoopAdjustHairOnHelmetRemoveSmooth(blendShapeIndex, endValue);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopAdjustHairOnHelmetRemoveSmooth(blendShapeIndex, endValue);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }
            // Marks this shape's slot as done. This depends on the list holding one coroutine per
            // shape in index order; once every slot is null, the list is emptied and
            // IsAdjustingHairSmoothly turns false.
            adjustingHairCoroutine[blendShapeIndex] = null;
            if (adjustingHairCoroutine.TrueForAll(c => c == null))
            {
                adjustingHairCoroutine.Clear();
            }
        }

        private void CoopAdjustHairOnHelmetRemoveSmooth(int blendShapeIndex, float currentValue)
        {
            facePartChangerSync.CmdAdjustHairOnHelmetRemoveSmooth(blendShapeIndex, currentValue);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopAdjustHairOnHelmetRemoveSmooth(blendShapeIndex, currentValue);
            };
        }

        /// <summary>
        /// Waits only for a positive time, then toggles hair, head and beard; each call rewrites
        /// shouldBeShowed. The balaclava comes on when parts are shown with a helmet on or with no
        /// GameControllerSecond instance, goes off when parts are hidden, and is left alone when
        /// parts are shown without a helmet.
        /// </summary>
        private IEnumerator toggleFacePartsCoroutineOn(bool isOn, float time, bool ignoreBalaclava)
        {
            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            }
            ToggleDisplayHair(isOn);
            ToggleDisplayHead(isOn);
            ToggleDisplayBeard(isOn);
            if (ignoreBalaclava)
                yield break;

            if (isOn &&
                (UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance == null ||
                 UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerHasHelmet))
            {
                changeBalaclavaStateIfItExists(true);
                yield break;
            }

            if (!isOn)
            {
                changeBalaclavaStateIfItExists(false);
            }
        }

        /// <summary>
        /// Returns at once; the work happens in the coroutine. Earlier pending calls are not
        /// cancelled, so overlapping calls each apply in turn.
        /// </summary>
        public void ToggleDisplayFaceParts(bool isOn, float time = 0, bool ignoreBalaclava = false)
        {
            StartCoroutine(toggleFacePartsCoroutineOn(isOn, time, ignoreBalaclava));

        }

        /// <summary>
        /// Same swap order as UpdateHead and UpdateHair; the beard index is resolved by
        /// SetNewBeard.
        /// </summary>
        public void UpdateBeard(int index, PlayerAvatarSex playerSex)
        {
            ToggleBeardTransformActiveStatus(true);
            TurnOffOldBeard();
            SetNewBeard(index, playerSex);
            ToggleBeardTransformActiveStatus(false);
        }

        /// <summary>
        /// Same shape as ToggleDisplayHair: kickstarter first, then currentBeard if present,
        /// otherwise nothing changes.
        /// </summary>
        public void ToggleDisplayBeard(bool isOn)
        {
            if (kickstarterHeadActive)
            {
                kickstarterHeadElement.ToggleDisplayBeard(isOn);
                shouldBeShowed = isOn;
                if (facePartChangerSync != null)
                {
                    facePartChangerSync.CmdToggleDisplayBeard(isOn);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleDisplayBeard(isOn);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
                return;
            }
            if (currentBeard != null)
            {
                currentBeard.SetActive(isOn);
                shouldBeShowed = isOn;
                if (facePartChangerSync != null)
                {
                    facePartChangerSync.CmdToggleDisplayBeard(isOn);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleDisplayBeard(isOn);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
            }
        }

        private void CoopToggleDisplayBeard(bool isOn)
        {
            facePartChangerSync.CmdToggleDisplayBeard(isOn);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopToggleDisplayBeard(isOn);
            };
        }

        /// <summary>
        /// Unlike the head and hair versions this does not check headTransform, so it must be
        /// assigned whenever isInitiallySuited is set.
        /// </summary>
        private void ToggleBeardTransformActiveStatus(bool newBeardTransformState)
        {
            if (isInitiallySuited)
            {
                headTransform.SetActive(newBeardTransformState);
                if (facePartChangerSync != null)
                {
                    CoopToggleBeardTransform(newBeardTransformState);
                }
                else if (onPlayerRefferenceSet != null)
                {
                    UnityAction deferred = () =>
                    {
                        CoopToggleBeardTransform(newBeardTransformState);
                    };
                    onPlayerRefferenceSet.OnEventRaised += deferred;
                    ExecuteAfter.Delay(10f, () =>
                    {
                        onPlayerRefferenceSet.OnEventRaised -= deferred;
                    });
                }
            }
        }

        private void CoopToggleBeardTransform(bool isOn)
        {
            facePartChangerSync.CmdToggleBeardTransformActiveStatus(isOn);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopToggleBeardTransform(isOn);
            };
        }

        /// <summary>
        /// A null currentBeard triggers the active-beard scan, hiding every active beard and
        /// keeping the last one found as currentBeard.
        /// </summary>
        private void TurnOffOldBeard()
        {
            if (currentBeard == null)
            {
                avatarBeards.GetCurrentlyActiveBeard(FindAndDeactivateOldBeard);
            }
            else
            {
                currentBeard.SetActive(false);
            }

            if (facePartChangerSync != null)
            {
                CoopTurnOffOldBeard();
            }
            else if (onPlayerRefferenceSet != null)
            {
                onPlayerRefferenceSet.OnEventRaised += CoopTurnOffOldBeard;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldBeard;
                });
            }
        }

        private void CoopTurnOffOldBeard()
        {
            facePartChangerSync.CmdTurnOffOldBeard();
            onPlayerRefferenceSet.OnEventRaised -= CoopTurnOffOldBeard;
        }

        private void FindAndDeactivateOldBeard(GameObject startingBeard)
        {
            currentBeard = startingBeard;
            currentBeard.SetActive(false);
        }

        /// <summary>
        /// Female avatars always get beard index 0 whatever is passed in. A male index outside the
        /// list also falls back to index 0, emptyBeardIndex, rather than to the last beard.
        /// </summary>
        private void SetNewBeard(int hairIndex, PlayerAvatarSex playerSex)
        {
            const int emptyBeardIndex = 0;
            if (playerSex == PlayerAvatarSex.Male)
            {
                try
                {
                    ActivateBeard(hairIndex, playerSex);
                }
                catch (ArgumentOutOfRangeException)
                {
                    Debug.Log($"Provided face/head exceeds the range of the array assigning maximal value");

                    int index = emptyBeardIndex;
                    ActivateBeard(index, playerSex);
                }
            }
            else
            {
                int index = emptyBeardIndex;
                ActivateBeard(index, playerSex);
            }
        }

        /// <summary>
        /// Shows the beard according to shouldBeShowed, mirrors it, then fits its blend shapes to
        /// the current headIndex.
        /// </summary>
        private void ActivateBeard(int index, PlayerAvatarSex playerSex)
        {
            currentBeard = avatarBeards.GetBeard(playerSex)[index];
            currentBeard.SetActive(shouldBeShowed);
            if (facePartChangerSync != null)
            {
                facePartChangerSync.CmdActivateBeard(index, playerSex, shouldBeShowed);
            }
            else if (onPlayerRefferenceSet != null)
            {
                UnityAction deferred = () =>
                {
                    CoopActivateBeard(index, playerSex, shouldBeShowed);
                };
                onPlayerRefferenceSet.OnEventRaised += deferred;
                ExecuteAfter.Delay(10f, () =>
                {
                    onPlayerRefferenceSet.OnEventRaised -= deferred;
                });
            }

            AdjustBeard();
        }

        private void CoopActivateBeard(int index, PlayerAvatarSex playerSex, bool shouldBeShowed)
        {
            facePartChangerSync.CmdActivateBeard(index, playerSex, shouldBeShowed);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopActivateBeard(index, playerSex, shouldBeShowed);
            };
        }

        /// <summary>
        /// Skips the female "no beard" entry and the kickstarter head. The loop bound is the male
        /// beard count, not the mesh's blend shape count: with 3 male beards and headIndex 1,
        /// shapes 0 to 2 get 0, 100, 0.
        /// </summary>
        private void AdjustBeard()
        {
            if (currentBeard == avatarBeards.GetBeard(PlayerAvatarSex.Female)[0] || kickstarterHeadActive) return;

            SkinnedMeshRenderer currentBeardRenderer = currentBeard.GetComponentInChildren<SkinnedMeshRenderer>();

            for (int i = 0; i < GetMaleBeardsCount + 1; i++)
            {
                int shapeIndex = i;
                if (i == headIndex)
                {
                    currentBeardRenderer.SetBlendShapeWeight(i, 100);
                    if (facePartChangerSync != null)
                    {
                        facePartChangerSync.CmdAdjustBeard(i, 100);
                    }
                    else if (onPlayerRefferenceSet != null)
                    {
                        UnityAction deferred = () =>
                        {
                            CoopAdjustBeard(shapeIndex, 100);
                        };
                        onPlayerRefferenceSet.OnEventRaised += deferred;
                        ExecuteAfter.Delay(10f, () =>
                        {
                            onPlayerRefferenceSet.OnEventRaised -= deferred;
                        });
                    }
                }
                else
                {
                    currentBeardRenderer.SetBlendShapeWeight(i, 0);
                    if (facePartChangerSync != null)
                    {
                        facePartChangerSync.CmdAdjustBeard(i, 0);
                    }
                    else if (onPlayerRefferenceSet != null)
                    {
                        UnityAction deferred = () =>
                        {
                            CoopAdjustBeard(shapeIndex, 0);
                        };
                        onPlayerRefferenceSet.OnEventRaised += deferred;
                        ExecuteAfter.Delay(10f, () =>
                        {
                            onPlayerRefferenceSet.OnEventRaised -= deferred;
                        });
                    }
                }
            }
        }

        private void CoopAdjustBeard(int index, int value)
        {
            facePartChangerSync.CmdAdjustBeard(index, value);
            onPlayerRefferenceSet.OnEventRaised -= () =>
            {
                CoopAdjustBeard(index, value);
            };
        }

        /// <summary>
        /// Runs at most once. The model is placed under the parent of male head 0, beside the stock
        /// heads, and is then built, linked to the follow transforms, hidden and given a
        /// balaclava-off state. GetFollowElements must come after Init because it reads the element
        /// names Init sets up.
        /// </summary>
        public void LoadKickstarter()
        {
            if (kickstarterHeadElement != null)
                return;
            GameObject kickstarterHead = UltimateSurvival.MonoSingleton<KickstarterModelImporter>.Instance.ImportBundle();
            if (kickstarterHead != null)
            {
                GameObject kickstarterHeadGO = Instantiate(kickstarterHead, avatarHeads.GetHead(PlayerAvatarSex.Male)[0].transform.parent);
                kickstarterHeadElement = new KickstarterHeadElement(UltimateSurvival.MonoSingleton<KickstarterModelImporter>.Instance.GetCurrentKickstarterToCopy());
                kickstarterHeadElement.Init(kickstarterHeadGO);
                GetFollowElements();
                kickstarterHeadElement.KickstarterMainHead.SetActive(false);
                kickstarterHeadElement.SetBalaclavaActive(false);
                if (kickstarterLayerChange)
                {
                    kickstarterHeadElement.ChangeLayerInAllChild(LayerMask.NameToLayer("miniMap"));
                }
            }
        }

        /// <summary>
        /// Searches male head 0 for CopyTransforms, including inactive children, and copies the
        /// settings of the ones whose names match the kickstarter head and neck element names.
        /// </summary>
        private void GetFollowElements()
        {
            foreach (var copyTransform in avatarHeads.GetHead(PlayerAvatarSex.Male)[0].transform.GetComponentsInChildren<CopyTransforms>(true))
            {
                if (copyTransform.name == kickstarterHeadElement.HeadElementName)
                {
                    kickstarterHeadElement.HeadCopyTransforms.CopyVariables(copyTransform);
                    continue;
                }

                if (copyTransform.name == kickstarterHeadElement.NeckElementName)
                {
                    kickstarterHeadElement.NeckCopyTransforms.CopyVariables(copyTransform);
                }
            }
        }

        /// <summary>
        /// Uses the same renderer choice as UpdateSkinColor, so the child order convention must
        /// hold for any head that is current.
        /// </summary>
        public SkinnedMeshRenderer GetCurrentSkin(PlayerAvatarSex playerSex)
        {
            SkinnedMeshRenderer currentSkinRenderer = null;

            if (kickstarterHeadActive)
            {
                currentSkinRenderer = kickstarterHeadElement.Face;
            }
            else
            {
                if (playerSex == PlayerAvatarSex.Male)
                {
                    currentSkinRenderer = currentHead.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();
                }
                else
                {
                    currentSkinRenderer = currentHead.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
                }
            }

            return currentSkinRenderer;
        }

        /// <summary>
        /// currentHairRenderer is set by the adjust methods, which ActivateHair always calls, so it
        /// stays null until a stock hair has been activated.
        /// </summary>
        public SkinnedMeshRenderer GetCurrentHair()
        {
            if (kickstarterHeadActive)
            {
                return kickstarterHeadElement.Hair;
            }

            return currentHairRenderer;
        }

        /// <summary>
        /// Returns null for the female "no beard" entry. Otherwise currentBeard must be non-null.
        /// </summary>
        public SkinnedMeshRenderer GetCurrentBeard()
        {
            if (kickstarterHeadActive)
            {
                return kickstarterHeadElement.Beard;
            }

            if (currentBeard == avatarBeards.GetBeard(PlayerAvatarSex.Female)[0])
            {
                return null;
            }

            return currentBeard.GetComponentInChildren<SkinnedMeshRenderer>();
        }

        /// <summary>
        /// Only the kickstarter head has a long beard; stock heads always return null.
        /// </summary>
        public SkinnedMeshRenderer GetCurrentLongBeard()
        {
            if (kickstarterHeadActive)
            {
                return kickstarterHeadElement.LongBeard;
            }

            return null;
        }

        /// <summary>
        /// The kickstarter head is loaded in Start, so CanWearKickstarterHead is false before Start
        /// and stays false if the importer returns no model.
        /// </summary>
        private void Start()
        {
            LoadKickstarter();
        }
    }
}
