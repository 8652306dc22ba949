/*
 * Drives the tech tree window: switching category tabs, showing the chosen technology in the info
 * panel, scrolling the content so a node stays in view, and lending the whole panel to a remote
 * screen. Category switches from the arrows, from an int or on enable all go through
 * OnCategoryChange. That method toggles panels, restores the remembered selection through
 * changePanel and clears the tab's notification. The arrow and type-based paths also pass the list
 * index to uiManager.ChangeTree, so categories must be listed in tree order. Content moves either
 * by a hand-timed coroutine or by a DOTween normalized-position tween, and both turn off
 * horizontal dragging until they finish. RemoteUse and BackFromRemoteUse work as a pair, because
 * the second restores the transform captured by the first.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechTreePanel : MonoBehaviour, IRemotePanel
    {
        #region CLASSES / STRUCTURES

        /// <summary>
        /// Inspector-set pairing of one category with its tab button, tab icon, content panel and
        /// the object selected when that panel has no remembered node.
        /// </summary>
        [System.Serializable]

        public class Category
        {
            #region PUBLIC VARIABLES

            public CategoryType CategoryType { get => categoryType; }
            public Button CategoryButton { get => categoryButton; }
            public Image CategoryImage { get => categoryImage; }
            public GameObject Panel { get => panel; set => panel = value; }
            public GameObject FirstSelected { get => firstSelected; set => firstSelected = value; }

            #endregion

            #region PRIVATE VARIABLES

            [SerializeField] private CategoryType categoryType;
            [SerializeField] private Button categoryButton;
            [SerializeField] private Image categoryImage;
            [SerializeField] private GameObject panel;
            [SerializeField] private GameObject firstSelected;

            #endregion

        }

        #endregion

        #region PUBLIC VARIABLES

        public TreeController techTreeController;
        public TechTreeInfoPanel infoPanel;


        public RectTransform contentTransform;
        public RectTransform viewport;

        public ScrollRect scrollRect;
        /// <summary>
        /// Scroll view's own rect, cached in Start; the on-screen check and the scroll math measure
        /// in its space, so they need Start to have run.
        /// </summary>
        private RectTransform mScrollTransform;

        /// <summary>
        /// Shown while the MoveContentToPoint move runs and hidden again when it ends.
        /// </summary>
        public GameObject clickMask;
        /// <summary>
        /// State of the MoveContentToPoint move: the anchored x goes from startPosition to
        /// targetPosition over duration seconds of real time, counted from startTime, while
        /// proceedMove is set.
        /// </summary>
        private float targetPosition;
        private float startPosition;
        private bool proceedMove = false;
        private float duration;
        private float startTime;

        /// <summary>
        /// Multiplies the normalized step in ScrollToTarget; values above 1 overshoot the measured
        /// distance, so 1.5 moves half again as far.
        /// </summary>
        public float scrollOffsideFactor = 1.5f;
        #endregion

        #region PRIVATE VARIABLES

        [SerializeField] private List<Category> categories = new List<Category>();
        [SerializeField] private AudioClip showClip;
        [SerializeField] private AudioClip hideClip;

        [SerializeField] private ChangePanel changePanel;
        /// <summary>
        /// Starts as BOTANY, the enum's zero value, until OnCategoryChange sets it. The arrow and
        /// on-enable methods look it up in categories and do nothing if no entry has this type.
        /// </summary>
        private CategoryType currentSelected;

        /// <summary>
        /// Tab widths applied by ChangeButtonSizeToNormal and ChangeButtonSizeToGamepad; only the
        /// width changes, the height is kept.
        /// </summary>
        [SerializeField] protected float buttonsCategoryWidthNormal;
        [SerializeField] protected float buttonsCategoryWidthGamepad;

        [SerializeField] protected ButtonKeepSelectedStatus buttonKeepSelectedStatus;

        [SerializeField] private TechTreeUIManager uiManager;


        /// <summary>
        /// Edge markers inside the scroll view; a node lying beyond either one by more than a
        /// twentieth of its height triggers ScrollToTarget.
        /// </summary>
        [SerializeField] private RectTransform rectScrolingTargetLeft;
        [SerializeField] private RectTransform rectScrolingTargetRight;

        /// <summary>
        /// Fetched from the helmet GUI the first time a tab notification is cleared, then reused.
        /// </summary>
        private NotificationPanelHUD panelHUD;

        #region  REMOTE USAGE

        [Header("Remote Panel")]
        [SerializeField] private RectTransform objectToRemoteMove;
        /// <summary>
        /// Local scale given to objectToRemoteMove while it sits under the remote anchor; the
        /// default is zero, so the Inspector value decides whether it shows at all.
        /// </summary>
        [SerializeField] private Vector3 remotePanelScale = new Vector3(0, 0, 0);
        [SerializeField] private List<Image> decorsToDisableOnRemote = new List<Image>();
        [SerializeField] private List<GameObject> miscObjectsToDisableOnRemote = new List<GameObject>();

        [SerializeField] private ToolTipSystem toolTipSystem;

        private TechnologyTableChangePanel remotePanel;
        private bool inRemoteMode = false;
        private Canvas toolTipCanvas;
        /// <summary>
        /// Tooltip anchor kept by SetToolTipWindow and handed back by RestoreToolTipWindow.
        /// </summary>
        private RectTransform toolTipTransformSaved;
        private Vector2 minSavedToolTipSize;
        private Vector2 maxSavedToolTipSize;

        /// <summary>
        /// Transform values captured by RemoteUse before reparenting and restored by
        /// BackFromRemoteUse.
        /// </summary>
        public Transform RemotePanelStartParent { get; set; }
        public Vector3 RemotePanelStartPosition { get; set; }
        public Vector3 RemotePanelStartScale { get; set; }
        public Quaternion RemotePanelStartRotation { get; set; }

        public TechnologyTableChangePanel RemotePanel => remotePanel;

        public bool InRemoteMode
        {
            get => inRemoteMode;
            private set => inRemoteMode = value;
        }

        public Canvas ToolTipCanvas => toolTipCanvas;
        #endregion
        #endregion
        /// <summary>
        /// Looks up the tooltip canvas here so RemoteUse can change its sorting.
        /// </summary>
        private void Awake()
        {
            toolTipCanvas = toolTipSystem.GetComponentInChildren<Canvas>();
        }

        /// <summary>
        /// Moves to the next tab and wraps past the end to index 0. Index 1 is never landed on, so
        /// from index 0 the step goes to 2. The new index drives both the panel switch and
        /// uiManager.ChangeTree.
        /// </summary>
        public void OnCategoryRight()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].CategoryType == currentSelected)
                {
                    int newIndex = i + 1;
                    if (newIndex >= categories.Count)
                    {
                        newIndex = 0;
                    }
                    if (newIndex == 1)//herb hotfix
                    {
                        newIndex = 2;
                    }
                    OnCategoryChange(categories[newIndex].CategoryType);
                    uiManager.ChangeTree(newIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// Mirror of OnCategoryRight: steps back, wrapping from 0 to Count - 1, and a result of 1
        /// becomes 0. From index 2 it lands on 0, and from 0 on the last entry.
        /// </summary>
        public void OnCategoryLeft()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].CategoryType == currentSelected)
                {
                    int newIndex = i - 1;
                    if (newIndex < 0)
                    {
                        newIndex = categories.Count - 1;
                    }
                    if (newIndex == 1)//herb hotfix
                    {
                        newIndex = 0;
                    }
                    OnCategoryChange(categories[newIndex].CategoryType);
                    uiManager.ChangeTree(newIndex);
                    return;
                }
            }
        }


        /// <summary>
        /// Casts the int to CategoryType in enum order, so 2 selects ELECTRICITY.
        /// </summary>
        public void OnCategoryChange(int change)
        {
            OnCategoryChange((CategoryType)change);
        }
        /// <summary>
        /// changePanel gets an action-button release and loses selectable queue entry 0 before the
        /// switch. Then each category is shown only if its type matches and every other panel is
        /// hidden. The selection applied after the loop is the shown panel's remembered node, or
        /// its FirstSelected when there is none.
        /// </summary>
        public void OnCategoryChange(CategoryType change)
        {
            changePanel.OnActionButtonUp();
            changePanel.RemoveFromSelectableQueue(0);
            currentSelected = change;
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].CategoryType == currentSelected)
                {
                    buttonKeepSelectedStatus.ChangeToSelected(categories[i].CategoryButton); 
                    categories[i].Panel.SetActive(true);
                    // Each panel needs a TechTreeUIData; its last selected node wins over
                    // FirstSelected, so reopening a tab returns to that node.
                    if (categories[i].Panel.GetComponent<TechTreeUIData>().LastSelectedTechNode != null)
                    {
                        changePanel.SetLastSelected(categories[i].Panel.GetComponent<TechTreeUIData>().LastSelectedTechNode);
                    }
                    else
                    {
                        changePanel.SetLastSelected(categories[i].FirstSelected);
                    }
                    destroyNotificationIfExist();
                }
                else
                {
                    categories[i].Panel.SetActive(false);
                }
            }
            changePanel.SelectLastSelected();
        }

        /// <summary>
        /// Re-runs OnCategoryChange for currentSelected if some category has that type; unlike
        /// EnableTechTreePanel it does not call uiManager.ChangeTree.
        /// </summary>
        public void OnCategoryChangeOnEnable()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].CategoryType == currentSelected)
                {
                    OnCategoryChange(categories[i].CategoryType);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the badge on the current tab when the tab button's first child carries a
        /// NotificationElement. The badge object is destroyed through the notification manager, and
        /// the HUD entry at the category's enum value is hidden; for example, CHEMISTRY reads entry
        /// 1. GetChild(0) needs every category button to have at least one child.
        /// </summary>
        public void destroyNotificationIfExist()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].CategoryType == currentSelected 
                    && categories[i].CategoryButton.transform.GetChild(0).GetComponent<NotificationElement>() != null)
                {
                    int index = (int)categories[i].CategoryType;
                    
                    MonoSingleton<GameControllerSecond>.Instance.NotificationSystemManager.DestroyNotification(categories[i].CategoryButton.transform.GetChild(0).gameObject);

                    if (panelHUD == null)
                    {
                        panelHUD = GameControllerSecond.helmetGUI.NotificationPanelHUD;
                    }
                    TechTreeEnums.Category key = panelHUD.Notifications[index].Tech;
                    panelHUD.HideLevelNotification(key);
                }
            }
        }

        public void ChangeButtonSizeToNormal()
        {
            foreach (Category cat in categories)
            {
                cat.CategoryButton.GetComponent<RectTransform>().sizeDelta = new Vector2(buttonsCategoryWidthNormal, cat.CategoryButton.GetComponent<RectTransform>().sizeDelta.y);
            }
        }
        public void ChangeButtonSizeToGamepad()
        {
            foreach (Category cat in categories)
            {
                cat.CategoryButton.GetComponent<RectTransform>().sizeDelta = new Vector2(buttonsCategoryWidthGamepad, cat.CategoryButton.GetComponent<RectTransform>().sizeDelta.y);
            }
        }

        /// <summary>
        /// Returns early when this tech is already shown, so reselecting the same node does not
        /// re-run Init.
        /// </summary>
        public void SelectTechnolog(TechTreeTechnology tech)
        {
            if (tech == infoPanel.currentTechnology)
            {
                return;
            }
            infoPanel.Init(tech, techTreeController);
        }

        /// <summary>
        /// One frame of the MoveContentToPoint move. It waits a frame, sets the anchored x by
        /// Sinerp at the elapsed fraction, and starts a fresh copy of itself while proceedMove
        /// holds. The timing uses real time, so timeScale has no effect; 0.25 s into a 0.5 s move
        /// the fraction is 0.5. At 1 or more the flag clears and dragging and the click mask are
        /// restored, and the last copy ends after its frame wait.
        /// </summary>
        private IEnumerator UpdateWindow()
        {
            yield return null;
            if (proceedMove)
            {
                float percentage = ((Time.realtimeSinceStartup - startTime) / this.duration);

                Vector2 contetnPosition = contentTransform.anchoredPosition;
                contetnPosition.x = Mathfx.Sinerp(this.startPosition, this.targetPosition, percentage);

                contentTransform.anchoredPosition = contetnPosition;
                if (percentage >= 1)
                {
                    scrollRect.horizontal = true;
                    proceedMove = false;
                    clickMask.SetActive(false);
                }
                StartCoroutine(UpdateWindow());
            }
        }

        /// <summary>
        /// Starts a 0.5 s move of the content's anchored x to newPosition. Dragging is off and the
        /// click mask shown until UpdateWindow reaches the end; a new call restarts the timing from
        /// the current x.
        /// </summary>
        public void MoveContentToPoint(float newPosition)
        {
            scrollRect.horizontal = false;
            targetPosition = newPosition;
            startPosition = contentTransform.anchoredPosition.x;
            startTime = Time.realtimeSinceStartup;
            duration = 0.5f;
            proceedMove = true;
            clickMask.SetActive(true);
            StartCoroutine(UpdateWindow());
        }

        /// <summary>
        /// Closes the info panel through its cancel path; the upgrade flag it reports is not used
        /// here.
        /// </summary>
        public void HidePanel()
        {
            bool isNodeUpggraded;
            infoPanel.OnCancel(out isNodeUpggraded);
        }

        /// <summary>
        /// Converts the target and both edge markers into scroll-view space and scrolls only if the
        /// target lies past a marker by more than a twentieth of its height. For a 100-high node
        /// with the left marker 8 units to its right, leftLimitDiff.x = 8 &gt; 5, so it scrolls;
        /// the right side needs a difference below -5. The left check returns first, so at most one
        /// side is handled per call.
        /// </summary>
        public void ScrollToTargetIfIsNotOnScreen(RectTransform target)
        {
            Vector3 pos = UltimateSurvival.Extensions.GetWorldPointInWidget(mScrollTransform, UltimateSurvival.Extensions.GetWidgetWorldPoint(target));
            Vector3 leftLimitDiff = UltimateSurvival.Extensions.GetWorldPointInWidget(mScrollTransform, UltimateSurvival.Extensions.GetWidgetWorldPoint(rectScrolingTargetLeft)) - pos;
            float widthLimitLeft = target.sizeDelta.y / 20;
            if (leftLimitDiff.x > widthLimitLeft)
            {
                scrollRect.horizontal = false;
                ScrollToTarget(leftLimitDiff);
                return;
            }

            Vector3 rightLimitDiff = UltimateSurvival.Extensions.GetWorldPointInWidget(mScrollTransform, UltimateSurvival.Extensions.GetWidgetWorldPoint(rectScrolingTargetRight)) - pos;
            float widthLimitRight = target.sizeDelta.y / 20;
            if  (rightLimitDiff.x < -widthLimitRight)
            {
                scrollRect.horizontal = false;
                ScrollToTarget(rightLimitDiff);
                return;
            }
        }

        /// <summary>
        /// Turns the pixel offset into a normalized step by dividing it by how far the content can
        /// travel (content size minus view size), scales it by scrollOffsideFactor and subtracts
        /// it. An offset of 200 with content 2200 and view 1200 wide gives 0.2, times 1.5 is 0.3,
        /// so the normalized x drops by 0.3. The result is clamped to 0..1 unless movement is
        /// unrestricted, then tweened over 1 s in unscaled time with OutExpo, and EndMove
        /// re-enables dragging when the tween completes.
        /// </summary>
        private void ScrollToTarget(Vector3 difference)
        {
            difference.z = 0;
            difference.y = 0;
            RectTransform cr = contentTransform.GetComponent<RectTransform>();
            Vector2 pos = new Vector2(difference.x / (cr.rect.size.x - mScrollTransform.rect.size.x), difference.y / (cr.rect.size.y - mScrollTransform.rect.size.y));
            Vector2 newNormalizedPosition = scrollRect.normalizedPosition - pos * scrollOffsideFactor;
            if (scrollRect.movementType != ScrollRect.MovementType.Unrestricted)
            {
                newNormalizedPosition.x = Mathf.Clamp01(newNormalizedPosition.x);
                newNormalizedPosition.y = Mathf.Clamp01(newNormalizedPosition.y);
            }

            scrollRect.DONormalizedPos(newNormalizedPosition, 1, false).SetUpdate(true).SetEase(Ease.OutExpo).OnComplete(EndMove);
        }

        void EndMove()
        {
            scrollRect.horizontal = true;
        }

        private void Start()
        {
            mScrollTransform = scrollRect.transform as RectTransform;
        }
        /// <summary>
        /// Forwards the action button to the object the EventSystem has selected, but only if it is
        /// a tech node; with nothing selected nothing happens.
        /// </summary>
        public void ActionButtonUnlockTech()
        {
            GameObject clickCurrentObj = EventSystem.current.currentSelectedGameObject;
            if (clickCurrentObj == null)
            {
                return;
            }
            if (clickCurrentObj.GetComponent<TechTreeTechnology>() != null)
            {
                clickCurrentObj.GetComponent<TechTreeTechnology>().OnButtonClickedActionButton();
            }

        }
        /// <summary>
        /// List position of the first category with this type, or -1 if there is none; this is the
        /// index handed to uiManager.ChangeTree.
        /// </summary>
        private int GetIndexOfCategory(CategoryType categoryType)
        {
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].CategoryType == categoryType)
                {
                    return i;
                }
            }
            return -1;
        }

        #region REMOTE USAGE
        /// <summary>
        /// Lends the panel to a remote screen and ignores repeat calls. It switches to the remote
        /// panel's category tree and saves the local transform and parent, then places
        /// objectToRemoteMove under whereToMove at its origin, unrotated, at remotePanelScale. The
        /// start values must be read before reparenting because BackFromRemoteUse restores them.
        /// Tabs, misc objects and decors are hidden, changePanel is enabled, and the tooltip canvas
        /// stops overriding sorting.
        /// </summary>
        public void RemoteUse(RectTransform whereToMove, TechnologyTableChangePanel basePanel)
        {
            if (InRemoteMode)
            {
                return;
            }
            InRemoteMode = true;
            remotePanel = basePanel;

            uiManager.ChangeTree(GetIndexOfCategory(remotePanel.CategoryTypeToEnable));
            RemotePanelStartRotation = objectToRemoteMove.transform.localRotation;
            RemotePanelStartPosition = objectToRemoteMove.transform.localPosition;
            RemotePanelStartScale = objectToRemoteMove.transform.localScale;

            RemotePanelStartParent = objectToRemoteMove.transform.parent;
            objectToRemoteMove.transform.parent = whereToMove.transform;
            objectToRemoteMove.transform.localPosition = Vector3.zero;
            objectToRemoteMove.transform.localRotation = Quaternion.identity;
            objectToRemoteMove.transform.localScale = remotePanelScale;

            changePanel.Enable(true);

            DisableButtons();
            DisableMiscDetails();
            DisableDecors();

            toolTipCanvas.overrideSorting = false;
        }

        /// <summary>
        /// Undoes RemoteUse if it is active. It restores the parent and local transform, shows the
        /// tabs, misc objects and decors again, restores the tooltip anchor, disables changePanel
        /// and raises the back-from-remote game event.
        /// </summary>
        public void BackFromRemoteUse()
        {
            if (!InRemoteMode)
            {
                return;
            }
            InRemoteMode = false;
            remotePanel = null;

            objectToRemoteMove.transform.parent = RemotePanelStartParent;
            objectToRemoteMove.transform.localPosition = RemotePanelStartPosition;
            objectToRemoteMove.transform.localRotation = RemotePanelStartRotation;
            objectToRemoteMove.transform.localScale = RemotePanelStartScale;

            EnableButtons();
            EnableMiscDetails();
            EnableDecors();

            // Relies on an anchor kept earlier by SetToolTipWindow.
            RestoreToolTipWindow();

            changePanel.Disable(true);

            MonoSingleton<GameEvents>.Instance.CallOnTechTreeTableBackFromRemote();

        }
        /// <summary>
        /// Shows a category and its tree together; the tree index is the category's list position.
        /// </summary>
        public void EnableTechTreePanel(CategoryType categoryType)
        {
            OnCategoryChange(categoryType);
            uiManager.ChangeTree(GetIndexOfCategory(categoryType));
        }

        /// <summary>
        /// Swaps the tooltip anchor for newRectTransformParent at 2.5 times scale and keeps the old
        /// anchor for RestoreToolTipWindow.
        /// </summary>
        public void SetToolTipWindow(RectTransform newRectTransformParent)
        {
            toolTipTransformSaved = toolTipSystem.ObjectRectTransform;
            toolTipSystem.ObjectRectTransform = newRectTransformParent;
            toolTipSystem.ObjectRectTransform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        }

        /// <summary>
        /// Resets the swapped anchor's scale to 1 before handing back the saved one, so it does not
        /// stay enlarged.
        /// </summary>
        public void RestoreToolTipWindow()
        {
            toolTipSystem.ObjectRectTransform.localScale = new Vector3(1f, 1f, 1f);
            toolTipSystem.ObjectRectTransform = toolTipTransformSaved;
        }

        /// <summary>
        /// Hides every tab button and its image for remote mode; EnableButtons below reverses this.
        /// </summary>
        void DisableButtons()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                categories[i].CategoryButton.gameObject.SetActive(false);
                categories[i].CategoryImage.enabled = false;
            }
        }
        void EnableButtons()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                categories[i].CategoryButton.gameObject.SetActive(true);
                categories[i].CategoryImage.enabled = true;
            }
        }
        void DisableMiscDetails()
        {
            foreach (var item in miscObjectsToDisableOnRemote)
            {
                item.SetActive(false);
            }
        }
        void EnableMiscDetails()
        {
            foreach (var item in miscObjectsToDisableOnRemote)
            {
                item.SetActive(true);
            }
        }

        /// <summary>
        /// Only the Image components are switched off; their objects stay active.
        /// </summary>
        void DisableDecors()
        {
            foreach (var item in decorsToDisableOnRemote)
            {
                item.enabled = false;
            }
        }

        void EnableDecors()
        {
            foreach (var item in decorsToDisableOnRemote)
            {
                item.enabled = true;
            }
        }

        #endregion
         
        /// <summary>
        /// The order sets the int values used by OnCategoryChange(int) and as indices into
        /// panelHUD.Notifications, from BOTANY 0 to MECHANICS 4.
        /// </summary>
        public enum CategoryType { BOTANY, CHEMISTRY, ELECTRICITY, MATERIALS, MECHANICS }
    }
}
