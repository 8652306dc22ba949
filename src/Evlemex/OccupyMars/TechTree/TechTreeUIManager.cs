/*
 * Switches the tech tree view between categories, each described by a TechTreeUIData entry holding
 * sprites, colours, content width and cached dev-point progress. Init builds a category lookup,
 * fills each entry's cached progress (after save loading when data is being loaded) and subscribes
 * to the dev-point manager's events. ChangeTree applies one entry's visuals and raises
 * OnTreeChange. Technology nodes get pointer-down and pointer-up triggers that run a two-second
 * hold before the technology is researched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UltimateSurvivalMod;
using UltimateSurvival;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechTreeUIManager : MonoBehaviour
    {
        /// <summary>
        /// Per-category view data; only the first entry for each category goes into the lookup.
        /// </summary>
        [SerializeField] private List<TechTreeUIData> technologyTreesDataList;

        [SerializeField] private Image techTreeWaterMarkBG;
        [SerializeField] private Image techTreeTopBar;
        [SerializeField] private Image techTreeBottomBar;
        [SerializeField] private Image toolTipBackGround;
        [SerializeField] private Image progressBar;
        [SerializeField] private Image developmentPointsPanel;
        [SerializeField] private Image horizontalScrollBar;
        [SerializeField] private Image techTreeTopBarLine;

        [SerializeField] private Scrollbar scrollbar;

        [SerializeField] private ProgressBarTechTree progressBarTechTree;

        [SerializeField] private RectTransform techTreeContentRect;


        private Dictionary<TechTreeEnums.Category, TechTreeUIData> technologyDictionary;

        /// <summary>
        /// Raised with the category each time a tree is shown.
        /// </summary>
        public TechEvent OnTreeChange = new TechEvent();

        [SerializeField] private string toolTipProgressText;
        public string ToolTipProgressText
        { get { return toolTipProgressText; } }

        public TreeController treeController;

        [Header("Notification parameters")]
        [SerializeField] private Vector2 notifSize;
        [SerializeField] private Sprite notifImage;
        [SerializeField] private NotificationSystemManager.NotificationPositionType posType;
        [SerializeField] private Vector2 posOffside;
        public List<GameObject> objectsForNotifications;

        /// <summary>
        /// Hold coroutine started on pointer down and stopped on release.
        /// </summary>
        private Coroutine holdButtonCoroutine;

        [SerializeField] private Translate unlockInfoTranslate;

        /// <summary>
        /// Entry of the tree now shown; the science-table border check reads it.
        /// </summary>
        [SerializeField] private TechTreeUIData currentTechTreeUIData;


        /// <summary>
        /// Must run before anything that looks up a category in the dictionary. Category.None falls
        /// back to Botany.
        /// </summary>
        public void Init(TechTreeEnums.Category tech = TechTreeEnums.Category.Botany)
        {
            InitTechnologies();
            // The listeners are added again on every call, so a second Init would register each of
            // them twice.
            GameControllerSecond.Instance.DevPointsManager.AddExpEvent.AddListener(UpdateTechData);
            GameControllerSecond.Instance.DevPointsManager.AddDevPointEvent.AddListener(UpdateTechData);
            GameControllerSecond.Instance.DevPointsManager.AddDevPointEvent.AddListener(AddNotification);
            GameControllerSecond.Instance.DevPointsManager.OnSetDevPointEvent.AddListener(UpdateTechData);
            if (tech == TechTreeEnums.Category.None)
            {
                tech = TechTreeEnums.Category.Botany;
            }
            ChangeTree(tech);
        }

        public void AddNotification(TechTreeEnums.Category category)
        {
            // Plays an alert, then raises a notification on each listed object whose trigger type
            // matches the category; every listed object must carry a NotificationTriggerTechTree.
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[129], 0f);
            foreach (GameObject obj in objectsForNotifications)
            {
                if(obj.GetComponent<NotificationTriggerTechTree>().notificationType == category)
                {
                    GameControllerSecond.Instance.NotificationSystemManager.CreateNotification(obj, notifSize, notifImage, posType, posOffside);
                }
            }
        }

        private void InitTechnologies()
        {
            technologyDictionary = new Dictionary<TechTreeEnums.Category, TechTreeUIData>();
            foreach (var data in technologyTreesDataList)
            {
                // A later entry with an already-seen category is ignored.
                if (!technologyDictionary.ContainsKey(data.TechTreeType))
                {
                    technologyDictionary.Add(data.TechTreeType, data);
                    if (DataManager.isLoadData)
                    {
                        // While save data is loading, the update waits for OnLoadFinish. The
                        // handler is declared first so the lambda can pass itself along and be
                        // unsubscribed after its single run.
                        DataManager.OnDataManagerEvent delayedInit = null;
                        delayedInit = () => DelayedUpdateTechData(data.TechTreeType, delayedInit);
                        DataManager.OnLoadFinish += delayedInit;
                    }
                    else
                    {
                        UpdateTechData(data.TechTreeType);
                    }
                }
            }
        }

        public void ChangeTree(int index)
        {
            // Indexes the serialized list by position, not by category.
            TechTreeUIData data = technologyTreesDataList[index];
            ChangeUIElements(data);
        }

        public void ChangeTree(TechTreeEnums.Category tech)
        {
            // A category missing from the lookup throws KeyNotFoundException.
            TechTreeUIData data = technologyDictionary[tech];
            ChangeUIElements(data);
        }

        public bool IsScienceTableRequiredBorderReached()
        {
            // True only when the scrollbar is strictly past the tree's border: border 0.6 with
            // value 0.7 is true, 0.6 is false.
            if(currentTechTreeUIData.ScrollbarScienceTableBorderValue < scrollbar.value)
            {
                return true;
            }
            return false;
        }

        public void ChangeUnlockInfoText()
        {
            if (IsScienceTableRequiredBorderReached())
            {
                unlockInfoTranslate.translation = KeyTranslation.TechTreeUnlockTable;
            }
            else
            {
                unlockInfoTranslate.translation = KeyTranslation.TechTreeUnlockHold;
            }
            unlockInfoTranslate.Refresh();
        }

        private void ChangeUIElements(TechTreeUIData techTreeUIData)
        {
            // Set first, because ChangeUnlockInfoText below checks the border through this field.
            currentTechTreeUIData = techTreeUIData;
            techTreeContentRect.sizeDelta = new Vector2(techTreeUIData.TechTreeContentSize, techTreeContentRect.sizeDelta.y);

            techTreeWaterMarkBG.sprite = techTreeUIData.TechTreeWaterMarkBG;
            techTreeTopBar.sprite = techTreeUIData.TechTreeTopBar;
            techTreeBottomBar.sprite = techTreeUIData.TechTreeBottomBar;
            // Shows the cached progress stored by UpdateTechData; nothing is fetched from the
            // dev-point manager here.
            RefreshDevPointsProgress(techTreeUIData);
            toolTipBackGround.sprite = techTreeUIData.TechTreeToolTip;
            developmentPointsPanel.sprite = techTreeUIData.TechTreePointsPanel;

            horizontalScrollBar.color = techTreeUIData.ScrollBarColor;
            techTreeTopBarLine.color = techTreeUIData.TopBarColor;
            OnTreeChange.Invoke(techTreeUIData.TechTreeType);
            // The hint switches between the table message and the hold message by the current
            // scroll position.
            ChangeUnlockInfoText();
        }

        private void RefreshDevPointsProgress(TechTreeUIData techTreeUIData)
        {
            progressBarTechTree.RefreshProgressBar(techTreeUIData.ProgressBarValue);
            progressBarTechTree.RefreshDevPoints(techTreeUIData.DevelopmentPoints);
            progressBarTechTree.RefreshToolTipInfo(techTreeUIData.ToolTipProgressInfo);
            progressBar.sprite = techTreeUIData.ProgressBar;
        }

        public void RefreshDevPointsProgress(TechTreeEnums.Category tech)
        {
            RefreshDevPointsProgress(technologyDictionary[tech]);
        }

        public void UpdateTechData(TechTreeEnums.Category tech)
        {
            // Only refreshes the cached values in the entry; the view changes only when
            // RefreshDevPointsProgress or ChangeTree runs afterwards.
            TechTreeUIData data = technologyDictionary[tech];
            data.ProgressBarValue = GameControllerSecond.Instance.DevPointsManager.GetExpProgress(tech);
            data.DevelopmentPoints = GameControllerSecond.Instance.DevPointsManager.GetCurrentDevPoints(tech);
            data.ToolTipProgressInfo = GameControllerSecond.Instance.DevPointsManager.GetStringForToolTip(tech);
        }


        private void DelayedUpdateTechData(TechTreeEnums.Category tech, DataManager.OnDataManagerEvent delayedInit)
        {
            // Unsubscribes before updating so the handler runs once per load.
            DataManager.OnLoadFinish -= delayedInit;
            UpdateTechData(tech);
        }
        
        public void AttachTriggersToInteract(TechTreeTechnology tech)
        {
            
            // The node must already have an EventTrigger; each call adds another pointer-down and
            // pointer-up pair.
            EventTrigger eventTrigger = tech.GetComponent<EventTrigger>();
            EventTrigger.Entry hold = new EventTrigger.Entry();
            EventTrigger.Entry released = new EventTrigger.Entry();
            hold.eventID = EventTriggerType.PointerDown;
            hold.callback.AddListener((eventData) => { OnButtonDown(tech); });
            released.eventID = EventTriggerType.PointerUp;
            released.callback.AddListener((eventData) => { OnButtonReleased(tech); });
            eventTrigger.triggers.Add(hold);
            eventTrigger.triggers.Add(released);
        }


        public void OnButtonDown(TechTreeTechnology tech)
        {
            // A technology not available to buy starts no hold, so releasing it later does nothing
            // new.
            if (!tech.IsAvailableToBuy())
            {
                return;
            }
            holdButtonCoroutine = StartCoroutine(HoldButtonAction(tech));
        }

        public void OnButtonReleased(TechTreeTechnology tech)
        {
            // Releasing stops the hold and empties the fill shown on the node's first child image.
            // The field is not cleared, so it still refers to the last hold started.
            if (holdButtonCoroutine != null)
            {
                StopCoroutine(holdButtonCoroutine);
                tech.gameObject.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }

        IEnumerator HoldButtonAction(TechTreeTechnology tech)
        {
            // Uses unscaled time, so the two-second hold runs even when the game's time scale is
            // 0. One second in, the fill is 0.5.
            float targetTime = 2;
            float percent = 0;
            tech.gameObject.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            for(float elapsed = 0; elapsed < targetTime; elapsed += Time.unscaledDeltaTime)
            {
                percent = elapsed / targetTime;
                tech.gameObject.transform.GetChild(0).GetComponent<Image>().fillAmount = percent;
                yield return null;
            }
            // Reached only when the hold lasts the full two seconds without being stopped by a
            // release.
            tech.OnTechnologyResearchedUsePoint();
        }
    }
}
