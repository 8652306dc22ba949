/*
 * Drives a panel of per-device power distribution values that are shown fourteen at a time on
 * pages, plus the page indicator and gamepad navigation between pages. onLoad copies saved
 * fractions into the switch and shows them as whole percentages. goUp and goDown hide the rows of
 * the current page, show the rows of the next one, and then rewire the Up links of the selectables
 * below the page so they point back into the rows now visible. The panel redraws on the power
 * manager's update event while subscribed.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerSwitchPanel : ElecSubsPanel<SinglePowerDevice, SingleSectionManager, PowerDragCable, PowerHubManager, PowerContainer>
    {
        /// <summary>
        /// Copies each saved fraction into elecSubsSwitch.valueDistribution and shows it as a
        /// truncated percentage, so 0.457 becomes "45". If any step throws, the copy stops at that
        /// index and the exception is discarded.
        /// </summary>
        public override void onLoad(PowerSwitchES2 fromES2)
        {
            try
            {
                for (int i = 0; i < fromES2.powerDistribution.Length; i++)
                {
                    elecSubsSwitch.valueDistribution[i] = fromES2.powerDistribution[i];
                    //it could happen that the array is bigger
                    if (i < distributionTMP.Count)
                    {
                        distributionTMP[i].text = ((int)(elecSubsSwitch.valueDistribution[i] * 100)).ToString();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Holds the page number and the indicator row. Indicator child 0 stands for page 0 and
        /// child k stands for page k.
        /// </summary>
        [System.Serializable]
        public class PageManager
        {
            public int actualPage;
            public TextMeshProUGUI indexOfSetTMP;
            public Transform indicatorsParent;
            public Color indicatorNormalColor;
            public Color indicatorSelectedColor;
            /// <summary>
            /// Indicator children 1 to upgradesCount*2 are shown and any later ones are hidden. For
            /// example, with upgradesCount 2 and actualPage 3, children 1 to 4 are visible and
            /// child 3 is coloured as selected. Nothing is updated when indexOfSetTMP is
            /// unassigned, and the label reads the translated Set text followed by actualPage+1.
            /// </summary>
            public void setPageManager(int upgradesCount)
            {
                if (indexOfSetTMP)
                {
                    indexOfSetTMP.text = Language.Get(KeyTranslation.Set) + " " + (actualPage + 1).ToString();
                    if (actualPage == 0)
                    {
                        indicatorsParent.GetChild(0).GetChild(0).GetComponent<Image>().color = indicatorSelectedColor;
                    }
                    else
                    {
                        indicatorsParent.GetChild(0).GetChild(0).GetComponent<Image>().color = indicatorNormalColor;
                    }
                    int i = 0;
                    for (; i < upgradesCount * 2; i++)
                    {
                        if (actualPage == i + 1)
                        {
                            indicatorsParent.GetChild(i + 1).GetChild(0).GetComponent<Image>().color = indicatorSelectedColor;

                        }
                        else
                        {
                            indicatorsParent.GetChild(i + 1).GetChild(0).GetComponent<Image>().color = indicatorNormalColor;
                        }
                        indicatorsParent.GetChild(i + 1).gameObject.SetActive(true);
                    }
                    for (; i < indicatorsParent.childCount - 1; i++)
                    {
                        indicatorsParent.GetChild(i + 1).gameObject.SetActive(false);
                    }
                }
            }
            /// <summary>
            /// Works the same as setPageManager, except that newScreens is the number of extra
            /// indicators to show after child 0.
            /// </summary>
            public void setPageManagerByScreens(int newScreens)
            {

                if (indexOfSetTMP)
                {
                    indexOfSetTMP.text = Language.Get(KeyTranslation.Set) + " " + (actualPage + 1).ToString();
                    if (actualPage == 0)
                    {
                        indicatorsParent.GetChild(0).GetChild(0).GetComponent<Image>().color = indicatorSelectedColor;
                    }
                    else
                    {
                        indicatorsParent.GetChild(0).GetChild(0).GetComponent<Image>().color = indicatorNormalColor;
                    }
                    int i = 0;
                    for (; i < newScreens; i++)
                    {
                        if (actualPage == i + 1)
                        {
                            indicatorsParent.GetChild(i + 1).GetChild(0).GetComponent<Image>().color = indicatorSelectedColor;

                        }
                        else
                        {

                            indicatorsParent.GetChild(i + 1).GetChild(0).GetComponent<Image>().color = indicatorNormalColor;
                        }
                        indicatorsParent.GetChild(i + 1).gameObject.SetActive(true);
                    }
                    for (; i < indicatorsParent.childCount - 1; i++)
                    {
                        indicatorsParent.GetChild(i + 1).gameObject.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// Pages are fourteen rows long, and a row is the parent of its text field. On page 0 this
        /// returns without changing anything. The first loop checks Count because the page being
        /// left may be the last, partly filled page.
        /// </summary>
        public void goUp()
        {
            if (actualPage != 0)
            {
                for (int i = actualPage * 14; i < (actualPage + 1) * 14 && i < distributionTMP.Count; i++)
                {
                    distributionTMP[i].transform.parent.gameObject.SetActive(false);
                }
                actualPage--;
                for (int i = actualPage * 14; i < (actualPage + 1) * 14; i++)
                {
                    //actual index
                    distributionTMP[i].transform.parent.gameObject.SetActive(true);
                }
            }
            else
            {
                return;
            }
            // Rows 6 and 13 of the page close its two columns of seven, and their child "1"
            // buttons are the ones the selectables below the page should reach when moving Up.
            Button one = distributionTMP[actualPage * 14 + 6].transform.parent.Find("1").GetComponent<Button>();
            Button two = distributionTMP[actualPage * 14 + 13].transform.parent.Find("1").GetComponent<Button>();
            // Navigation is a struct returned by value, so it has to be copied, changed and
            // assigned back for the change to take effect.
            Navigation onDownOne = one.navigation.selectOnDown.navigation;
            Navigation onDownTwo = two.navigation.selectOnDown.navigation;
            onDownOne.selectOnUp = one;
            onDownTwo.selectOnUp = two;
            one.navigation.selectOnDown.navigation = onDownOne;
            two.navigation.selectOnDown.navigation = onDownTwo;
        }

        /// <summary>
        /// (Count-1)/14 is the index of the last page. With 30 rows the last page is 2, so moving
        /// from page 1 to 2 is allowed, but on page 2 the method returns.
        /// </summary>
        public void goDown()
        {
            if ((distributionTMP.Count - 1) / 14 > actualPage)
            {
                for (int i = actualPage * 14; i < (actualPage + 1) * 14; i++)
                {
                    //actual index
                    distributionTMP[i].transform.parent.gameObject.SetActive(false);
                }
                actualPage++;
                for (int i = actualPage * 14; i < (actualPage + 1) * 14 && i < distributionTMP.Count; i++)
                {
                    distributionTMP[i].transform.parent.gameObject.SetActive(true);
                }
            }
            else
            {
                return;
            }

            // A full page was reached that is not the last one, so both column ends exist at
            // offsets 6 and 13.
            if ((distributionTMP.Count - 1) / 14 > actualPage)
            {
                Button one = distributionTMP[actualPage * 14 + 6].transform.parent.Find("1").GetComponent<Button>();
                Button two = distributionTMP[actualPage * 14 + 13].transform.parent.Find("1").GetComponent<Button>();
                Navigation onDownOne = one.navigation.selectOnDown.navigation;
                Navigation onDownTwo = two.navigation.selectOnDown.navigation;
                onDownOne.selectOnUp = one;
                onDownTwo.selectOnUp = two;
                one.navigation.selectOnDown.navigation = onDownOne;
                two.navigation.selectOnDown.navigation = onDownTwo;
                return;
            }

            // The last page can be partly filled. With 27 rows (27 % 14 = 13), Up leads to row 20
            // and row 26. With 24 rows (10), both links use row 23. With 30 rows (2) or 28 rows
            // (0), only row 29 or row 27 is linked.
            Button thisIsTheOne;
            Button thisIsTheOneToo = null;
            if ((distributionTMP.Count % 14) > 6)
            {
                thisIsTheOne = distributionTMP[actualPage * 14 + 6].transform.parent.Find("1").GetComponent<Button>(); 
                if (distributionTMP.Count % 14 == 13)
                {
                    thisIsTheOneToo = distributionTMP[distributionTMP.Count - 1].transform.parent.Find("1").GetComponent<Button>(); 
                }
                else
                {
                    thisIsTheOne = distributionTMP[distributionTMP.Count - 1].transform.parent.Find("1").GetComponent<Button>();
                    thisIsTheOneToo = distributionTMP[distributionTMP.Count - 1].transform.parent.Find("1").GetComponent<Button>();
                }
            }
            else
            {
                thisIsTheOne = distributionTMP[distributionTMP.Count - 1].transform.parent.Find("1").GetComponent<Button>();
                thisIsTheOneToo = null;
            }
            Selectable currentStorageDown = thisIsTheOne.navigation.selectOnDown;
            Navigation onDownCurrentStorageDown = currentStorageDown.navigation;
            onDownCurrentStorageDown.selectOnUp = thisIsTheOne;
            thisIsTheOne.navigation.selectOnDown.navigation = onDownCurrentStorageDown;
            if (thisIsTheOneToo)
            {
                currentStorageDown = thisIsTheOneToo.navigation.selectOnDown;
                onDownCurrentStorageDown = currentStorageDown.navigation;
                onDownCurrentStorageDown.selectOnUp = thisIsTheOneToo;
                thisIsTheOneToo.navigation.selectOnDown.navigation = onDownCurrentStorageDown;
            }
            else
            {
                // When only one column end exists, the selectable to the right of its Down target
                // has its Up link cleared, so it no longer points at a row that is hidden.
                currentStorageDown = thisIsTheOne.navigation.selectOnDown.navigation.selectOnRight;
                Navigation onRightCurrentStorageDown = currentStorageDown.navigation;
                onRightCurrentStorageDown.selectOnUp = null;
                currentStorageDown.navigation = onRightCurrentStorageDown;
            }

        }

        /// <summary>
        /// ContextMenu lets this redraw be run by hand from the component's menu in the Unity
        /// editor.
        /// </summary>
        [ContextMenu("update")]
        public override void updateAllPanel()
        {
            base.updateAllPanel();
        }

        /// <summary>
        /// The flag keeps updateAllPanel from being added twice, and SetImages runs only on the
        /// first subscription.
        /// </summary>
        public override void subscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                SetImages();
                updateEventSubscribed = true;
                MainTimeControler.powerManager.updateEvent +=
                    updateAllPanel;
            }
        }

        /// <summary>
        /// Runs without checking the flag, because removing a handler that was never added changes
        /// nothing.
        /// </summary>
        public override void unSubscribeEvent()
        {
            MainTimeControler.powerManager.updateEvent -=
                updateAllPanel;
            updateEventSubscribed = false;
        }

        /// <summary>
        /// Unsubscribing on destroy keeps the power manager from calling updateAllPanel on a
        /// destroyed panel.
        /// </summary>
        protected override void OnDestroy()
        {
            unSubscribeEvent();

        }
    }
}
