/*
 * Drives the screen panel of a power or substance switch. It shows the input values of each slot
 * and lets the player set each output's share of the switch's total input as a percentage, paging
 * through slots four at a time. Page buttons move the in and out PageManager pages and call
 * SetImages, which redraws icons, numbers and device names and then refreshes values through
 * updateAllPanel, updateInValue and updateOutValue. Share edits go through setDistrbution, which
 * writes into elecSubsSwitch and trims the other shares so the total stays at or under 1. init
 * must bind elecSubsSwitch before Start or any paging, because nearly every method reads it.
 */
using System.Collections.Generic;
using static Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerSwitchPanel;
using Evlemex.OccupyMars.ElecSubsSystem.UI;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    public class ElecSubsPanel<DeviceType, SectionType, DragCableType, HubType, ContainerType> : MonoBehaviour, IElecSubsConnectionInfoPanel
        where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
        where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        /// <summary>
        /// Labels for the input values on the visible page; slot i shows valueInput[i + page * 4].
        /// </summary>
        public List<TextMeshProUGUI> inputValueTMP = new List<TextMeshProUGUI>();
        
        /// <summary>
        /// Editable whole-percent fields for the visible output shares; the selected share is
        /// written back into slot currentIndex % 4.
        /// </summary>
        public List<TMP_InputField> distributionTMP = new List<TMP_InputField>();
        /// <summary>
        /// Labels showing the absolute amount each visible output receives: total input times its
        /// share.
        /// </summary>
        public List<TextMeshProUGUI> distributionTMPValue = new List<TextMeshProUGUI>();

        [SerializeField]
        protected List<Sprite> inputSprites = new List<Sprite>();
        [SerializeField]
        protected List<Sprite> outputSprites = new List<Sprite>();

        [SerializeField]
        protected List<string> inDeviceNames = new List<string>();

        public List<TextMeshProUGUI> inDeviceTMP = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> inNumber = new List<TextMeshProUGUI>();
        public List<TextMeshProUGUI> outNumber = new List<TextMeshProUGUI>();

        public List<Image> inputImages = new List<Image>();
        public List<Image> outputImages = new List<Image>();

        public PageManager inPageManager = new PageManager();
        public PageManager outPageManager = new PageManager();

        /// <summary>
        /// Slots per page used by SetImages for sprites, numbers and names; the value and share
        /// code indexes in fixed blocks of four.
        /// </summary>
        [SerializeField]
        protected int elementsInOneScreen = 4;


        public BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType> elecSubsSwitch;

        /// <summary>
        /// Absolute index into valueDistribution of the share being edited, not a slot position on
        /// the current page.
        /// </summary>
        protected int currentIndex;

        public RectTransform scrollContent;
        public UnityEngine.UI.Scrollbar scrollbar;

        protected int actualPage;

        public GameObject pageManagerObj;

        public GameObject bazel;

        public TextMeshProUGUI totalInputTMP;
        public TextMeshProUGUI totalOutputTMP;

        /// <summary>
        /// When set, paging stops at upgradesCount and the page managers count by screens;
        /// otherwise the page limit is upgradesCount * 2.
        /// </summary>
        [SerializeField]
        private bool setIndexByPage;

        protected bool updateEventSubscribed;
        public List<Sprite> InputSprites {
            get {
                return inputSprites;
            }
        }

        public List<Sprite> OutputSprites {
            get {
                return outputSprites;
            }
        }

        public List<string> InDeviceNames {
            get {
                return inDeviceNames;
            }
        }

        /// <summary>
        /// The cap is upgradesCount when setIndexByPage is set and twice that otherwise; only a
        /// real move triggers the SetImages redraw.
        /// </summary>
        public void goUpInputPage()
        {
            if (setIndexByPage)
            {
                if (inPageManager.actualPage < elecSubsSwitch.upgradesCount)
                {
                    inPageManager.actualPage += 1;
                    SetImages();
                }
                return;
            }


            if( inPageManager.actualPage < elecSubsSwitch.upgradesCount * 2)
            {
                inPageManager.actualPage += 1;
                SetImages();
            }  
        }
        public void goUpOutputPage()
        {
            if (setIndexByPage)
            {
                if (outPageManager.actualPage < elecSubsSwitch.upgradesCount)
                {
                    outPageManager.actualPage += 1;
                    SetImages();
                }
                return;
            }


            if (outPageManager.actualPage < elecSubsSwitch.upgradesCount * 2)
            {
                outPageManager.actualPage += 1;
                SetImages();
            }
        }
        /// <summary>
        /// Lowers the input page, never below 0; at page 0 nothing is redrawn.
        /// </summary>
        public void goDawnInputPage()
        {
            if (inPageManager.actualPage > 0)
            {
                inPageManager.actualPage--;
                SetImages();
            }
        }
        public void goDawnOutputPage()
        {
            if (outPageManager.actualPage > 0)
            {
                outPageManager.actualPage--;
                SetImages();
            }
        }

        /// <summary>
        /// Moves the output page and then copies it to the input page, so both columns end on the
        /// same page even if they had drifted apart. It redraws even when the page did not change.
        /// </summary>
        public void PageLeft()
        {
            if(outPageManager.actualPage > 0)
            {
                outPageManager.actualPage--;
            }

            inPageManager.actualPage = outPageManager.actualPage;
            SetImages();
        }
        /// <summary>
        /// Mirror of PageLeft, capped at upgradesCount * 2 whatever setIndexByPage says.
        /// </summary>
        public void PageRight()
        {
            if (outPageManager.actualPage < elecSubsSwitch.upgradesCount * 2)
            {
                outPageManager.actualPage++;
            }
            inPageManager.actualPage = outPageManager.actualPage;
            SetImages();
        }

        /// <summary>
        /// Binds the panel to its switch and resets every existing sprite and input device name to
        /// the defaults from the switch's data storage; the list lengths set on the component stay
        /// unchanged.
        /// </summary>
        public virtual void init(BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType> elecSubsSwitch)
        {
            this.elecSubsSwitch = elecSubsSwitch;
            for (int i = 0; i < inputSprites.Count; i++)
            {
                inputSprites[i] = elecSubsSwitch.dataStorage.powerDefaultTabletIcon;
            }
            for (int i = 0; i < outputSprites.Count; i++)
            {
                outputSprites[i] = elecSubsSwitch.dataStorage.powerDefaultTabletIcon;
            }
            for (int i = 0; i < inDeviceNames.Count; i++)
            {
                inDeviceNames[i] = elecSubsSwitch.dataStorage.getDefaultInputDeviceName();
            }
        }

        /// <summary>
        /// Shows the page controls and hides bazel; disablePageManager does the opposite. Either
        /// object may be left unassigned.
        /// </summary>
        public void enablePageManager()
        {
            if (pageManagerObj)
            {
                pageManagerObj.SetActive(true);
            }
            if (bazel)
            {
                bazel.SetActive(false);
            }
        }

        public void disablePageManager()
        {
            if (pageManagerObj)
            {
                pageManagerObj.SetActive(false);
            }
            if (bazel)
            {
                bazel.SetActive(true);
            }
        }

        public virtual void setInDeviceTMP(string value, int index)
        {
            inDeviceTMP[index].text = value;
        }

        /// <summary>
        /// Fills each share field with its share in whole percent, so 0.35 shows as 35;
        /// valueDistribution needs at least as many entries as distributionTMP.
        /// </summary>
        public virtual void Start()
        {
            int iii = 0;
            foreach (TMP_InputField item in distributionTMP)
            {
                item.text = Mathf.Round((elecSubsSwitch.valueDistribution[iii]) * 100f).ToString();
                iii++;
            }
            return;
        }

        /// <summary>
        /// value is in percentage points. With the share at 0.25 and value 5, the new share is
        /// round(25 + 5) / 100 = 0.30, which is then clamped and rebalanced by setDistrbution.
        /// </summary>
        public virtual void ModifyPlusMinus(int value)
        {
            float newValue = (Mathf.Round(elecSubsSwitch.valueDistribution[currentIndex]*100f+value))/100f;
            setDistrbution(newValue);
        }

        /// <summary>
        /// The substance hooks do nothing in this class; they are virtual so a derived panel can
        /// supply the behaviour.
        /// </summary>
        public virtual void setNextSubstanceButtonOut(int id)
        {
            return;
        }

        public virtual void setNextSubstanceButtonIn(int id)
        {
            return;
        }

        public virtual void forceChangeSubstanceButtonOut(int id, SubstanceType newSubstance, bool withRecalculate = true)
        {
            return;
        }

        public virtual void forceChangeSubstanceButtonIn(int id, SubstanceType newSubstance)
        {
            return;
        }


        public virtual void setDistrbution(string value) //Don't change string on float this is calling on input
        {
            // An empty field or a lone minus sign, as while typing, restores the field to the
            // stored share and changes nothing.
            if (value == "" || value == "-")
            {
                distributionTMP[currentIndex%4].text = Mathf.Round((elecSubsSwitch.valueDistribution[currentIndex]) * 100f).ToString();
                return;
            }

            // The text is a percentage: "40" becomes 0.4, and results outside 0 to 100 are clamped
            // to 0 or 1.
            float newValue = float.Parse(value);
            newValue = newValue / 100f;
            if (newValue < 0f)
            {
                newValue = 0f;
            }
            if (newValue > 1f)
            {
                newValue = 1f;
            }
            setDistrbution(newValue);
        }


        public virtual void setDistrbution(float value)
        {
            if (value < 0f)
            {
                value = 0f;
            }
            if (value > 1f)
            {
                value = 1f;
            }
            // The new share is stored first; the sum below reads all shares back from the switch.
            elecSubsSwitch.distributionChanged(currentIndex, value);
            float recheck = 0f;
            foreach (float item in elecSubsSwitch.valueDistribution)
            {
                recheck += item;
            }
            // If the shares now exceed 1, the excess is taken from the other shares in proportion
            // to their size, rounded up to whole percent. Example: shares 0.8, 0.2, 0.2 with index
            // 0 edited give an excess of 0.2 over others summing to 0.4. Index 1 loses ceil(0.2 *
            // 0.2 / 0.4 * 100) / 100 = 0.1, leaving 0.1 still owed. Index 2 then loses 0.1, the
            // remainder reaches 0, and the result is 0.8, 0.1, 0.1.
            if (recheck > 1f)
            {
                float sumOfOtherPlayers = 0f;
                int ii = 0;
                foreach (float item in elecSubsSwitch.valueDistribution)
                {
                    if (currentIndex != ii)
                    {
                        sumOfOtherPlayers += item;
                    }
                    ii++;
                }
                float recheckover = recheck - 1f;
                // Rounding to whole percent lets the running remainder reach exactly 0, which ends
                // the loop.
                recheckover = (Mathf.Round(recheckover*100f))/100f;
                float overHaware = recheckover;
                ii = 0;
                for (int i = 0; i < elecSubsSwitch.valueDistribution.Count; i++)
                {
                    if (currentIndex != ii)
                    {
                        float shouldDo = (Mathf.Ceil((recheckover * elecSubsSwitch.valueDistribution[i]) / sumOfOtherPlayers*100f))/100f;
                        // A share never gives up more than it holds.
                        if (shouldDo > elecSubsSwitch.valueDistribution[i])
                        {
                            shouldDo = elecSubsSwitch.valueDistribution[i];
                        }
                        overHaware -= shouldDo;
                        overHaware = (Mathf.Round(overHaware * 100f)) / 100f;
                        // Rounding up can take one cent too much. When the remainder drops below
                        // 0, it is reset to 0 and this share gives one hundredth less.
                        if (overHaware < 0f)
                        {
                            overHaware = 0f;
                            shouldDo -= 0.01f;
                        }
                        elecSubsSwitch.distributionChanged(ii, (Mathf.Round((elecSubsSwitch.valueDistribution[i] - shouldDo)*100f)) / 100f);
                        // Refreshes the field in slot ii % 4 with the trimmed share.
                        distributionTMP[ii % 4].text = Mathf.Round((elecSubsSwitch.valueDistribution[i]) * 100f).ToString();
                        if (overHaware == 0f)
                        {
                            break;
                        }
                    }
                    ii++;
                }
            }
            // The edited field shows the clamped value, and the output amounts are then recomputed
            // from the new shares.
            distributionTMP[currentIndex%4].text = Mathf.Round((value) * 100f).ToString();
            updateOutValue();
        }

        
        /// <summary>
        /// Asks the switch to refresh its input values, then redraws the inputs and, through
        /// updateInValue, the outputs.
        /// </summary>
        public virtual void updateAllPanel()
        {
            elecSubsSwitch.updateValueInput();
            updateInValue();
        }

        public virtual void subscribeEvent()
        {
            return;
        }
        public virtual void unSubscribeEvent()
        {
            return;
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void updateInValue()
        {
            // The total is rebuilt from every input entry, not only the visible page, so the
            // totals and output amounts cover all slots.
            elecSubsSwitch.allValueInput = 0f;
            for (int i = 0; i < elecSubsSwitch.valueInput.Count; i++)
            {
                elecSubsSwitch.allValueInput += elecSubsSwitch.valueInput[i];
            }

            for (int i = 0; i < inputValueTMP.Count; i++)
            {

                // An index past the end of valueInput lands in the catch, which logs the slot's
                // current text and the switch and then continues with the next slot.
                try
                {
                    inputValueTMP[i].text = elecSubsSwitch.valueInput[i + inPageManager.actualPage*4].ToString("F1");                   
                }
                catch
                {
                    Debug.LogError("ForceUpdateError Text " + inputValueTMP[i].text);
                    Debug.LogError("ForceUpdateErro Switch " + elecSubsSwitch?.ToString());
                }

            }
            try
            {
                totalInputTMP.text = elecSubsSwitch.allValueInput.ToString("F1");
            }
            catch
            {
                Debug.LogError("ForceUpdateErrorAll Text " + totalInputTMP.text);
                Debug.LogError("ForceUpdateErro Switch " + elecSubsSwitch?.ToString());
            }
            updateOutValue();
        }

        public virtual void updateOutValue()
        {
            // Each visible slot shows total input times its share: input 10 and share 0.3 give 3.0
            // in the value label and 30 in the field.
            float sum = 0f;

            for (int i = 0; i < distributionTMPValue.Count; i++)
            {
                float done = elecSubsSwitch.allValueInput * elecSubsSwitch.valueDistribution[i + outPageManager.actualPage*4];
                distributionTMPValue[i].text = done.ToString("F1");
                distributionTMP[i].text = Mathf.Round((elecSubsSwitch.valueDistribution[i + outPageManager.actualPage*4])*100f).ToString();
            }
            // The total output sums over every share, not just this page, so input 10 with shares
            // 0.5 and 0.3 shows 8.0.
            for (int i = 0; i < elecSubsSwitch.valueDistribution.Count; i++)
            {
                float done = elecSubsSwitch.allValueInput * elecSubsSwitch.valueDistribution[i];
                sum += done;
            }
            totalOutputTMP.text = sum.ToString("F1");
        }

        public virtual void onLoad(PowerSwitchES2 fromES2)
        {
        }

        public virtual void setTextOnPanel()
        {

        }

        /// <summary>
        /// The label holds a 1-based slot number, so "3" selects index 2.
        /// </summary>
        public virtual void setCurrentIndex(TextMeshProUGUI newIndex)
        {
            setCurrentIndex(int.Parse(newIndex.text) - 1);
        }

        public virtual void setCurrentIndex(int newIndex)
        {
            currentIndex = newIndex;
            // Plays an interface clip from the sound manager each time a share is selected.
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 9, false);
        }


        /// <summary>
        /// Redraws the current pages. With elementsInOneScreen 4 and page 2, slot 0 shows sprite
        /// and name 8 and the number 9. The page managers are then reset for the current
        /// upgradesCount and all values refreshed, so every page move ends in a full update.
        /// </summary>
        protected void SetImages()
        {
            for (int i = 0; i < inputImages.Count; i++)
            {
                inputImages[i].sprite = inputSprites[i + inPageManager.actualPage * elementsInOneScreen];
            }
            for (int i = 0; i < outputImages.Count; i++)
            {
                outputImages[i].sprite = outputSprites[i + outPageManager.actualPage * elementsInOneScreen];
            }
            for (int i = 0; i < inNumber.Count; i++)
            {
                inNumber[i].text = (i + 1 + inPageManager.actualPage * elementsInOneScreen).ToString();
            }
            for (int i = 0; i < outNumber.Count; i++)
            {
                outNumber[i].text = (i + 1 + outPageManager.actualPage * elementsInOneScreen).ToString();
            }

            for (int i = 0; i < inDeviceTMP.Count; i++)
            {
                setInDeviceTMP(inDeviceNames[i + inPageManager.actualPage * elementsInOneScreen], i);
            }

            if (setIndexByPage)
            {
                inPageManager.setPageManagerByScreens(elecSubsSwitch.upgradesCount);
                outPageManager.setPageManagerByScreens(elecSubsSwitch.upgradesCount);
            }
            else
            {
                inPageManager.setPageManager(elecSubsSwitch.upgradesCount);
                outPageManager.setPageManager(elecSubsSwitch.upgradesCount);
            }

            updateAllPanel();
        }
    }
}
