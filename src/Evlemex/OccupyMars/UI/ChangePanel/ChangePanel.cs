/*
 * Drives one UI panel for keyboard, mouse and gamepad input. It shows and hides the panel through
 * its CanvasGroup, tracks which GameObject the EventSystem should select, and routes cancel,
 * scroll, action, info and category-switch input. Windows opened over the panel are pushed as
 * IUICancelElement entries on a level-ordered stack. Cancel and scroll input go to the top entry
 * first and reach the panel's own events and scrollbars only when the stack is empty or no entry
 * consumes them. A panel enabled as master registers as the game's MasterChangePanel and keeps the
 * info text in step with the last used input device, and disabling it as master undoes this.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public class ChangePanel : MonoBehaviour
    {
        #region Variables


        /// <summary>
        /// Stack of open cancelable elements, with the top at the end of the list. Levels rise
        /// toward the top: adding an element at level L first force-cancels and removes every entry
        /// whose level is L or higher.
        /// </summary>
        [SerializeField] 
        protected List<SelectableQueueElement> selectableQueue = new List<SelectableQueueElement>();
        [SerializeField] protected AdditionalDisableCondition additionalDisableCondition;

        /// <summary>
        /// Fallback selection used when lastSelected is not set.
        /// </summary>
        public GameObject firstSelected;

        /// <summary>
        /// Object selected again when the panel is enabled as master, or restored with an empty
        /// stack; set through SetLastSelected.
        /// </summary>
        [SerializeField] protected GameObject lastSelected;
        /// <summary>
        /// When false, RestoreSelected does nothing.
        /// </summary>
        protected bool restoreSelectedEnabled = true;
        /// <summary>
        /// Gates scrolling, the action press, the info press, category switching and both delayed
        /// and instant selection; OnCancel, the alternate action and both button-release handlers
        /// do not check it.
        /// </summary>
        protected bool inputEnabled = true;
        /// <summary>
        /// Optional and looked up once in Awake; when it is absent, Enable and Disable only raise
        /// events and toggle the component.
        /// </summary>
        protected CanvasGroup canvasGroup;

        [SerializeField] public UnityEvent WhenEnable;
        [SerializeField] public UnityEvent WhenDisable;
        [SerializeField] public UnityEvent OnCancelEvents;
        [SerializeField] public UnityEvent OnSwitchCategoryRightEvent;
        [SerializeField] public UnityEvent OnSwitchCategoryLeftEvent;
        [SerializeField] public UnityEvent OnActionElementInstantEvent;
        [SerializeField] public UnityEvent OnAltActionElementInstantEvent;

        /// <summary>
        /// Hold-to-confirm element: when set, holding the action button fills its progress; when
        /// null, releasing the button fires OnActionElementInstantEvent instead.
        /// </summary>
        [SerializeField] protected UIActionElement actionElement;

        /// <summary>
        /// Running hold coroutine, kept so that a release or Disable can stop it.
        /// </summary>
        protected Coroutine actionElementCor;
        /// <summary>
        /// Running info-panel fade, stopped before another fade starts so that two fades never
        /// write alpha at the same time.
        /// </summary>
        protected Coroutine infoPanelCor;

        [SerializeField] protected Scrollbar scrollVertical;
        [SerializeField] protected Scrollbar scrollHorizontal;
        /// <summary>
        /// One-shot flag: the next master Enable skips selection and clears the flag.
        /// </summary>
        protected bool disableNextSelection;

        public GameObject LastSelected => lastSelected;

        public bool RestoreSelectedEnabled
        {
            get => restoreSelectedEnabled;
            set => restoreSelectedEnabled = value;
        }

        public bool InputEnabled
        {
            get => inputEnabled;
            set => inputEnabled = value;
        }

        public bool DisableNextSelection
        {
            get => disableNextSelection;
            set => disableNextSelection = value;
        }

        public AdditionalDisableCondition AdditionalDisableCondition => additionalDisableCondition;


        #endregion

        #region Methods

        /// <summary>
        /// Before pushing, walks the stack from the top and force-cancels and removes every entry
        /// at or above the given level, including entries that sit below a lower-level one.
        /// Example: levels [1, 3, 2] with level 2 removes the 2, then the 3, leaving [1], and the
        /// push gives [1, 2].
        /// </summary>
        public void AddSelectableQueueElement(IUICancelElement selectable, int level = 2)
        {
            for (var i = selectableQueue.Count - 1; i >= 0; i--)
                if (selectableQueue[i].Level >= level)
                {
                    selectableQueue[i].OnCancelForce();
                    // OnCancelForce may already have shortened the list, so RemoveAt is skipped
                    // when index i no longer exists.
                    if (selectableQueue.Count > i)
                        selectableQueue.RemoveAt(i);
                }

            selectableQueue.Add(new SelectableQueueElement(selectable, level));
        }

        /// <summary>
        /// Adds only if the same element is nowhere in the stack. An existing entry keeps its level
        /// and position. Without a level the element goes in as a window over a panel (level 2).
        /// </summary>
        public void AddSelectableQueueElementIfNoExist(IUICancelElement selectable, int level = 2)
        {
            for (var i = selectableQueue.Count - 1; i >= 0; i--)
                if (selectableQueue[i].Selectable == selectable)
                    return;

            AddSelectableQueueElement(selectable, level);
        }

        /// <summary>
        /// Returns the top entry, or null when the stack is empty.
        /// </summary>
        public SelectableQueueElement GetSelectableQueueElement()
        {
            if (selectableQueue.Count == 0)
                return null;

            return selectableQueue[selectableQueue.Count - 1];
        }

        public bool IsSelectableQueueElementExist(IUICancelElement searchingElement)
        {
            foreach (var element in selectableQueue)
                if (element.Selectable == searchingElement)
                    return true;

            return false;
        }


        /// <summary>
        /// Removes only the topmost matching entry and sends it no forced cancel.
        /// </summary>
        public void RemoveSelectableQueueElement(IUICancelElement selectable)
        {
            for (var i = selectableQueue.Count - 1; i >= 0; i--)
                if (selectableQueue[i].Selectable == selectable)
                {
                    selectableQueue.RemoveAt(i);
                    return;
                }
        }

        /// <summary>
        /// Level of the top entry, or -1 when nothing is open.
        /// </summary>
        public int GetActualLevel()
        {
            if (selectableQueue.Count > 0)
                return selectableQueue[selectableQueue.Count - 1].Level;

            return -1;
        }


        /// <summary>
        /// As master, the panel registers itself and fills the info text before WhenEnable runs,
        /// and selection is requested only after the canvas is visible and the WhenEnable listeners
        /// have run. A non-master panel only becomes visible and enabled, with no change to
        /// selection or to the device subscription.
        /// </summary>
        public virtual void Enable(bool asMaster)
        {
            if (asMaster)
            {
                UltimateSurvivalMod.GameControllerSecond.MasterChangePanel = this;
                SetTextInfoPanel(PadDetector.Instance.GetLastUsedDevice());
                PadDetector.Instance.OnControllerLastUseChange += SetTextInfoPanel;
            }

            if (canvasGroup != null)
            {
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
                canvasGroup.alpha = 1f;
            }

            if (WhenEnable != null)
                WhenEnable.Invoke();

            if (asMaster)
            {
                // A pending DisableNextSelection request is consumed here, so it suppresses
                // exactly one master enable.
                if (disableNextSelection)
                    disableNextSelection = false;
                else
                    SelectLastSelected();
            }

            enabled = true;
        }

        /// <summary>
        /// Runs the same level sweep as AddSelectableQueueElement but pushes nothing; the default
        /// of 2 keeps entries below level 2.
        /// </summary>
        public virtual void RemoveFromSelectableQueue(int level = 2)
        {
            for (var i = selectableQueue.Count - 1; i >= 0; i--)
                if (selectableQueue[i].Level >= level)
                {
                    selectableQueue[i].OnCancelForce();
                    if (selectableQueue.Count > i)
                        selectableQueue.RemoveAt(i);
                }
        }

        /// <summary>
        /// Force-cancels every entry from the top down, then raises OnCancelEvents, even when the
        /// stack was already empty.
        /// </summary>
        public virtual void InstantCancel()
        {
            for (var i = selectableQueue.Count - 1; i >= 0; i--)
            {
                selectableQueue[i].OnCancelForce();
                if (selectableQueue.Count > i)
                    selectableQueue.RemoveAt(i);
            }

            if (OnCancelEvents != null)
                OnCancelEvents.Invoke();
        }


        /// <summary>
        /// As master, it empties the stack with forced cancels, gives up the MasterChangePanel slot
        /// and the device subscription, and resets the info panel to hidden text and a fully
        /// visible icon. Every caller then gets the hidden canvas, WhenDisable, and a stopped and
        /// reset hold progress.
        /// </summary>
        public virtual void Disable(bool asMaster)
        {
            if (asMaster)
            {
                for (var i = selectableQueue.Count - 1; i >= 0; i--)
                {
                    selectableQueue[i].OnCancelForce();
                    if (selectableQueue.Count > i)
                        selectableQueue.RemoveAt(i);
                }

                selectableQueue.Clear();
                UltimateSurvivalMod.GameControllerSecond.MasterChangePanel = null;
                PadDetector.Instance.OnControllerLastUseChange -= SetTextInfoPanel;
                if(infoPanelCor!=null)
                {
                    StopCoroutine(infoPanelCor);
                    infoPanelCor=null;
                }
                if (infoPanelCanvas)
                {
                    // set alphas to defaults
                    infoPanelCanvas.alpha = 0f;
                    infoPanelIconCanvas.alpha = 1f;
                }
            }

            if (canvasGroup != null)
            {
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
                canvasGroup.alpha = 0f;
            }

            if (WhenDisable != null)
                WhenDisable.Invoke();

            if (actionElement != null)
            {
                if (actionElementCor != null)
                {
                    StopCoroutine(actionElementCor);
                    actionElementCor = null;
                }
                
                actionElement.ResetProgress();
            }

            enabled = false;
        }

        /// <summary>
        /// Cancels the top entry through its normal OnCancel but removes it whatever removeElement
        /// says. It then runs a regular OnCancel, so the next entry also gets a cancel, or
        /// OnCancelEvents fire if the stack is now empty. Example: stack [A, B] pops B, then
        /// cancels A.
        /// </summary>
        public virtual void OnCancelForce()
        {
            if (selectableQueue.Count > 0)
            {
                bool removeElement;
                var index = selectableQueue.Count - 1;
                selectableQueue[index].OnCancel(out removeElement);
                selectableQueue.RemoveAt(index);
                OnCancel();
            }
            else
            {
                if (OnCancelEvents != null)
                    OnCancelEvents.Invoke();
            }
        }


        /// <summary>
        /// The top entry decides: a true removeElement pops it, and a false cancelDone then passes
        /// the cancel on to the next entry by recursion. When removeElement is false nothing is
        /// popped, whatever cancelDone is. With an empty stack, the panel's own OnCancelEvents
        /// fire.
        /// </summary>
        public virtual void OnCancel()
        {
            if (selectableQueue.Count > 0)
            {
                bool removeElement;
                var index = selectableQueue.Count - 1;
                var cancelDone = selectableQueue[index].OnCancel(out removeElement);
                if (removeElement)
                {
                    // The element's OnCancel may already have changed the list, so removal happens
                    // only if the index still exists.
                    if (selectableQueue.Count > index)
                        selectableQueue.RemoveAt(index);

                    if (!cancelDone)
                        OnCancel();
                }
            }
            else
            {
                if (OnCancelEvents != null)
                    OnCancelEvents.Invoke();
            }
        }



        /// <summary>
        /// A panel with a CanvasGroup starts hidden and non-interactive until Enable is called.
        /// </summary>
        public virtual void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
                canvasGroup.alpha = 0f;
            }
        }

        /// <summary>
        /// Applies the selection one frame later and checks InputEnabled at that moment, not at the
        /// time of the request.
        /// </summary>
        protected virtual IEnumerator SelectContinueButtonLater(GameObject what)
        {
            yield return null;
            if (InputEnabled)
            {
                EventSystem.current.SetSelectedGameObject(what);
            }
        }

        public virtual void setSelected(GameObject what)
        {
            StartCoroutine(SelectContinueButtonLater(what));
        }

        /// <summary>
        /// With open stack entries, the top entry's GetFirstSelected is chosen; otherwise the
        /// panel's own lastSelected or firstSelected is selected at once.
        /// </summary>
        public virtual void RestoreSelected()
        {
            if (RestoreSelectedEnabled && InputEnabled)
            {
                if (selectableQueue.Count == 0)
                {
                    SelectLastSelectedInstant();
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(selectableQueue[selectableQueue.Count - 1].Selectable
                        .GetFirstSelected());
                    
                }
            }
        }
        public virtual void OnDestroy()
        {
            if (PadDetector.Instance)
            {
                PadDetector.Instance.OnControllerLastUseChange -= SetTextInfoPanel;
            }
        }

        /// <summary>
        /// The stack is offered the scroll from the top down, and the first entry that returns true
        /// consumes it. Only if none does, the panel scrollbar moves by half its handle size per
        /// unit of input. Example: size 0.2 with value 1 adds 0.1 to the scrollbar value.
        /// </summary>
        public virtual void OnScrollVertical(float value)
        {
            if (!InputEnabled)
                return;

            for (var i = selectableQueue.Count - 1; i >= 0; i--)
                if (selectableQueue[i].OnScrollVertical(value))
                    return;

            if (!scrollVertical)
                return;

            scrollVertical.value += value * (scrollVertical.size / 2f);
        }

        /// <summary>
        /// Same routing as OnScrollVertical, for the horizontal axis.
        /// </summary>
        public virtual void OnScrollHorizontal(float value)
        {
            if (!InputEnabled)
                return;

            for (var i = selectableQueue.Count - 1; i >= 0; i--)
                if (selectableQueue[i].OnScrollHorizontal(value))
                    return;

            if (!scrollHorizontal)
                return;

            scrollHorizontal.value += value * (scrollHorizontal.size / 2f);
        }


        /// <summary>
        /// Starts the hold coroutine; a release or Disable stops it.
        /// </summary>
        public virtual void OnActionButtonDown()
        {
            if (!InputEnabled)
                return;

            if (actionElement != null)
                actionElementCor = StartCoroutine(ActionElementEnumerator());
        }

        /// <summary>
        /// The release is handled even when input is disabled, so a hold begun earlier is still
        /// stopped and its progress reset.
        /// </summary>
        public virtual void OnActionButtonUp()
        {
            if (actionElement != null)
            {
                if (actionElementCor != null)
                {
                    StopCoroutine(actionElementCor);
                    actionElementCor = null;
                }
                actionElement.ResetProgress();
            }
            else
            {
                if (OnActionElementInstantEvent != null)
                    OnActionElementInstantEvent.Invoke();
            }
        }

        public virtual void OnAltActionButtonDown()
        {
            if (OnActionElementInstantEvent != null)
                OnAltActionElementInstantEvent.Invoke();
        }
        /// <summary>
        /// Fades the info panel in while the button is held. Any running fade is stopped first, and
        /// the new one starts from the current alpha, so reversing mid-fade continues from where it
        /// was.
        /// </summary>
        public virtual void OnInfoButtonDown()
        {
            if (!InputEnabled)
                return;
            if(infoPanelCanvas!=null)
            {
                if(infoPanelCor!=null)
                {
                    StopCoroutine(infoPanelCor);
                    infoPanelCor=null;
                }
                infoPanelCor=StartCoroutine(InfoPanelShowEnumerator());
            }
        }

        /// <summary>
        /// On release, fades back out from the current alpha, without an InputEnabled check.
        /// </summary>
        public virtual void OnInfoButtonUp()
        {
            if(infoPanelCanvas!=null)
            {
                if(infoPanelCor != null)
                {
                    StopCoroutine(infoPanelCor);
                    infoPanelCor=null;
                }
                infoPanelCor=StartCoroutine(InfoPanelHideEnumerator());
            }
        }
        #endregion

        #region Enumerators



        /// <summary>
        /// Each tick of about 0.01 s adds 0.04, clamped to 1, so progress reads full after 25
        /// ticks.
        /// </summary>
        protected IEnumerator ActionElementEnumerator()
        {
            var progress = 0f;

            while (progress < 2f)
            {
                // WaitForSeconds follows scaled time and would not advance while timeScale is 0,
                // so real time is used then.
                if (Time.timeScale != 0)
                    yield return new WaitForSeconds(0.01f);
                else
                    yield return new WaitForSecondsRealtime(0.01f);


                progress = Mathf.Clamp(progress + 0.04f, 0f, 1f);
                actionElement.SetProgress(progress);
            }

            actionElementCor = null;
        }
        /// <summary>
        /// The text canvas alpha climbs by 0.08 per tick while the icon canvas gets the complement.
        /// Starting from 0, it reaches 1 on the 13th tick: 12 ticks give 0.96 and the next is
        /// clamped.
        /// </summary>
        protected IEnumerator InfoPanelShowEnumerator()
        {
            var progress = infoPanelCanvas.alpha;

            while (progress < 1f)
            {
                if (Time.timeScale != 0)
                    yield return new WaitForSeconds(0.01f);
                else
                    yield return new WaitForSecondsRealtime(0.01f);

                progress = Mathf.Clamp(progress + 0.08f, 0f, 1f);
                infoPanelCanvas.alpha = progress;
                infoPanelIconCanvas.alpha = 1f-progress;
            }

            infoPanelCor = null;
        }
                /// <summary>
                /// Mirror of the fade-in: steps down by 0.08 from the current alpha until 0,
                /// raising the icon alpha to match.
                /// </summary>
                protected IEnumerator InfoPanelHideEnumerator()
        {
            var progress = infoPanelCanvas.alpha;

            while (progress > 0f)
            {
                if (Time.timeScale != 0)
                    yield return new WaitForSeconds(0.01f);
                else
                    yield return new WaitForSecondsRealtime(0.01f);

                progress = Mathf.Clamp(progress - 0.08f, 0f, 1f);
                infoPanelCanvas.alpha = progress;
                infoPanelIconCanvas.alpha = 1f-progress;
            }

            infoPanelCor = null;
        }

        #endregion

        #region SwitchButtons

        /// <summary>
        /// Info overlay: a text canvas and an icon canvas that cross-fade, plus translation key
        /// lists for keyboard and mouse and for gamepad.
        /// </summary>
        [Header("InfoPanel")]
        [SerializeField] protected CanvasGroup infoPanelCanvas;
        [SerializeField] protected CanvasGroup infoPanelIconCanvas;
        [SerializeField] protected TextMeshProUGUI infoPanelText;
        [SerializeField] protected List<KeyTranslation> infoPanelTranslations = new List<KeyTranslation>();
        [SerializeField] protected List<KeyTranslation> infoPanelTranslationsGamepad = new List<KeyTranslation>();

        /// <summary>
        /// Rebuilds the info text from scratch, one translated key per line, each followed by a
        /// newline. The gamepad list is used only when the controller type is Joystick. Runs on
        /// master Enable and on every change of the last used device.
        /// </summary>
        protected void SetTextInfoPanel(Controller controller)
        {
            if (infoPanelText != null)
            {
                infoPanelText.text="";
                if(controller.type == ControllerType.Joystick)
                {
                    foreach(var tr in infoPanelTranslationsGamepad)
                    {
                        infoPanelText.text+=Language.Get(tr)+"\n";
                    }
                }
                else
                {
                    foreach(var tr in infoPanelTranslations)
                    {
                        infoPanelText.text+=Language.Get(tr)+"\n";
                    }
                }
            }
        }

        #endregion

        #region LastSelectedManager

        public virtual void SetLastSelected(GameObject value)
        {
            lastSelected = value;
        }

        /// <summary>
        /// Records the GameObject of the UIOnSelectInvoker on the slot's parent container, not the
        /// slot itself, so selection later returns to the container.
        /// </summary>
        public virtual void SetLastSelected<TContainer, TDragElement> (BaseEventData data, UIDragElement<TContainer, TDragElement> slot)
            where TContainer: UIDragContainer<TContainer, TDragElement>
            where TDragElement: UIDragElement<TContainer, TDragElement>
        {
            lastSelected = slot.Parent.UIOnSelectInvoker.gameObject;
        }

        /// <summary>
        /// Fallback chain: lastSelected, then firstSelected, each applied one frame later by a
        /// coroutine owned by DataManager.Instance rather than this panel. Failing both, the first
        /// Selectable found in the children is selected at once, without checking InputEnabled.
        /// </summary>
        public virtual void SelectLastSelected()
        {
            if (lastSelected)
                DataManager.Instance.StartCoroutine(SelectContinueButtonLater(lastSelected));
            else if (firstSelected)
                DataManager.Instance.StartCoroutine(SelectContinueButtonLater(firstSelected));
            else
            {
                if (GetComponentInChildren<Selectable>() && GetComponentInChildren<Selectable>().gameObject)
                    EventSystem.current.SetSelectedGameObject(GetComponentInChildren<Selectable>().gameObject);
            }
        }
        
        /// <summary>
        /// Unlike SelectLastSelected, this selects immediately and has no fallback to child
        /// Selectables; with neither field set, the current selection is left unchanged.
        /// </summary>
        public virtual void SelectLastSelectedInstant()
        {
            if (!InputEnabled)
                return;

            if (lastSelected)
                EventSystem.current.SetSelectedGameObject(lastSelected);
            else if (firstSelected)
                EventSystem.current.SetSelectedGameObject(firstSelected);
        }

        /// <summary>
        /// Both category switches forward to their UnityEvents only when input is enabled.
        /// </summary>
        public virtual void OnSwitchCategoryLeft()
        {
            if (!InputEnabled)
                return;

            if (OnSwitchCategoryLeftEvent != null)
                OnSwitchCategoryLeftEvent.Invoke();
        }

        public virtual void OnSwitchCategoryRight()
        {
            if (!InputEnabled)
                return;

            if (OnSwitchCategoryRightEvent != null)
                OnSwitchCategoryRightEvent.Invoke();
        }

        public bool isSelectableQuequeEmpty()
        {
            if (selectableQueue.Count == 0)
            {
                return true;
            }

            return false;
        }


        #endregion

        #region SelectableQueueElement

        /// <summary>
        /// Stack entry pairing a cancelable element with its level; its methods forward straight to
        /// the element.
        /// </summary>
        [System.Serializable]
        public class SelectableQueueElement
        {
            [SerializeField] private IUICancelElement selectable;
            [SerializeField] private int level;

            public SelectableQueueElement(IUICancelElement selectable, int level)
            {
                this.selectable = selectable;
                this.level = level;
            }

            public int Level => level;
            public IUICancelElement Selectable => selectable;

            /// <summary>
            /// Returns whether the cancel is finished and reports through removeElement whether the
            /// entry should leave the stack; ChangePanel.OnCancel acts on both.
            /// </summary>
            public bool OnCancel(out bool removeElement)
            {
                return Selectable.OnCancel(out removeElement);
            }

            public void OnCancelForce()
            {
                Selectable.OnCancelForce();
            }

            public bool OnScrollVertical(float value)
            {
                return Selectable.OnScrollVertical(value);
            }
            
            public bool OnScrollHorizontal(float value)
            {
                return Selectable.OnScrollHorizontal(value);
            }
            
        }

        #endregion
    }
}
