/*
 * Builds a knowledge-base browser from the first KnowlageSetting in availableSettings. For each
 * category it clones a category button with section buttons under it, and it fills a pool of page
 * objects sized to the longest section. Clicking a category toggles it open or closed, and
 * clicking a section shows that section's pages. Both clicks rebuild explicit up/down navigation
 * between category and section buttons. Section selection reads currentCategoryIndex, so a
 * category must be selected before its sections. Cancelling returns to the "TechTree" or "Idle"
 * panel group, depending on how the browser was opened.
 */
namespace KnowlageBase
{
    using System.Collections.Generic;
    using System.ComponentModel.Design.Serialization;
    using Evlemex.OccupyMars.UI.ChangePanel;
    using TMPro;
    using UltimateSurvival;
    using UltimateSurvivalMod;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class KnowledgeController : MonoBehaviour
    {
        /// <summary>
        /// Overwritten by Init with availableSettings[0]; every build step and page lookup reads
        /// categories and sections from it.
        /// </summary>
        [SerializeField] private KnowlageSetting currentSetting = default;
        [SerializeField] private List<KnowlageSetting> availableSettings = default;

        [SerializeField] private Translate categoryTitle = default;
        /// <summary>
        /// Filled in the same order as currentSetting.categories, so a category's index in the
        /// setting is also its index here.
        /// </summary>
        public List <KnowledgeCategoryButton> categoryButtons = new List<KnowledgeCategoryButton>();
        /// <summary>
        /// One flat list of every section button across all categories, in build order, so
        /// OpenSectionFromTooltip(int) takes a global index rather than an index within one
        /// category.
        /// </summary>
        public List <KnowledgeSectionButton> sectionButtons = new List<KnowledgeSectionButton>();
        /// <summary>
        /// Pool of page objects whose length is the largest page count of any section in the
        /// current setting.
        /// </summary>
        public List <KnowledgePage> pagesObjects = new List<KnowledgePage>();

        [SerializeField] private KnowledgePageWindow knowledgePageWindow = new KnowledgePageWindow();

        /// <summary>
        /// The category, section and page templates are cloned under their own template's parent,
        /// and only the clones go into the lists.
        /// </summary>
        public KnowledgeCategoryButton categoryTemplate = default;

        public KnowledgeSectionButton sectionTemplate = default;

        public KnowledgePage pageTemplate = default;

        /// <summary>
        /// Set by OnCategorySelect; read by OpenCategory, OnSectionSelect, ActivatePage and
        /// RefreshButtonsNavigation.
        /// </summary>
        private int              currentCategoryIndex = 0;
        
        /// <summary>
        /// Index within the current category's sections, not within the flat sectionButtons list.
        /// </summary>
        private int              currentSectionIndex = 0;

        [SerializeField] private ChangePanel               changePanel = default;
        [SerializeField] private ChangePanelGroup          changePanelGroup = default;
        /// <summary>
        /// Set when a section is opened from the tech tree and cleared on cancel; it decides which
        /// panel group cancel re-enables.
        /// </summary>
        [SerializeField] private bool isFromTechTree = default;
        
        public KnowlageSetting CurrentSetting => currentSetting;

        public List<KnowlageSetting> AvailableSettings => availableSettings;

        public Translate CategoryTitle => categoryTitle;

        public bool IsFromTechTree { get => isFromTechTree; set => isFromTechTree = value; }


        /// <summary>
        /// Throws if availableSettings is empty. Categories and sections must exist before
        /// navigation is refreshed, because both refresh methods index categoryButtons.
        /// </summary>
        [ContextMenu("Init")]
        public void Init()
        {
            currentSetting = availableSettings[0];
            knowledgePageWindow.KnowledgeController = this;
            DetermineCategories();
            DeterminePages();
            RefreshCategoryButtonsNavigation();
            RefreshButtonsNavigation();
        }

        /// <summary>
        /// Opens a section by simulating clicks. If the owning category button, found two parents
        /// above the section button, is closed, its click is invoked first so the section is
        /// visible. The section's own click then runs OnSectionSelect through the listener added in
        /// DetermineSections.
        /// </summary>
        public void OpenSectionFromTooltip(int index)
        {
            if (!sectionButtons[index].transform.parent.parent.GetComponent<KnowledgeCategoryButton>().IsCategoryButtonOpen)
            {
                sectionButtons[index].transform.parent.parent.GetComponent<KnowledgeCategoryButton>().button.onClick.Invoke();
            }
            sectionButtons[index].GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Looks up the section button whose GameObject name equals the asset's name, which
        /// DetermineSections copies onto each button, and takes the first match. With no match,
        /// only isFromTechTree changes. With a match, the change panel also remembers and selects
        /// that button, so controller focus lands on it.
        /// </summary>
        [ContextMenu("ActivateSection")]
        public void OpenSectionFromTooltip(KnowledgeSection sectionToFind)
        {
            isFromTechTree = true;
            
            string sectionName = sectionToFind.name;
            
            KnowledgeSectionButton sectionButton = sectionButtons.Find(c => c.name.Equals(sectionName));

            if (sectionButton != null)
            {
                if (!sectionButton.transform.parent.parent.GetComponent<KnowledgeCategoryButton>()
                        .IsCategoryButtonOpen)
                {
                    sectionButton.transform.parent.parent.GetComponent<KnowledgeCategoryButton>().button.onClick.Invoke();
                }
                
                sectionButton.GetComponent<Button>().onClick.Invoke();
                changePanel.SetLastSelected(sectionButton.gameObject);
                changePanel.SelectLastSelected();
            }
        }

        /// <summary>
        /// Re-enables "TechTree" when the browser was opened from the tech tree, otherwise "Idle",
        /// and then resets the flag so the next plain opening returns to "Idle".
        /// </summary>
        public void OnCancelKnowlageBase()
        {
            if (isFromTechTree)
            {
                changePanelGroup.EnableGroup("TechTree");
            }
            else
            {
                changePanelGroup.EnableGroup("Idle");
            }
            
            isFromTechTree = false;
        }

        /// <summary>
        /// Toggles the category. Clicking a closed category opens it and closes the others, and
        /// clicking an open one closes it. currentCategoryIndex changes in both cases, and the
        /// navigation is rebuilt afterwards because which buttons are visible has changed.
        /// </summary>
        public void OnCategorySelect(int category)
        {
            currentCategoryIndex = category;

            if (!categoryButtons[currentCategoryIndex].IsCategoryButtonOpen)
            {
                OpenCategory(currentCategoryIndex);
            }
            else
            {
                categoryButtons[currentCategoryIndex].CloseCategory();
            }
            
            
            RefreshCategoryButtonsNavigation();
            RefreshButtonsNavigation();
        }

        /// <summary>
        /// Compares each button's position with currentCategoryIndex, so at most one category stays
        /// open, and that index must be set before the call.
        /// </summary>
        public void OpenCategory(int categoryIndex)
        {
            foreach (KnowledgeCategoryButton categoryButton in categoryButtons)
            {
                if (categoryButtons.IndexOf(categoryButton) != currentCategoryIndex)
                {
                    categoryButton.CloseCategory();
                }
                else
                {
                    categoryButton.OpenCategory();
                }
            }
        }

        /// <summary>
        /// The section index is resolved within the current category. The title takes that section
        /// button's translation, then the pages are shown, and then the page window is queued with
        /// the master change panel so cancel and scroll input reach it.
        /// </summary>
        public void OnSectionSelect(int section)
        {
            currentSectionIndex = section;
            
            // SectionButtons stores Button components, so the KnowledgeSectionButton is fetched
            // from the same GameObject to read its name translation.
            categoryTitle.translation = categoryButtons[currentCategoryIndex]
                .SectionButtons[currentSectionIndex].GetComponent<KnowledgeSectionButton>().nameTranslation.translation;
           
            categoryTitle.Refresh();

            ActivatePage();
            
            knowledgePageWindow.OnSelectInfoPage();
        }

        [ContextMenu("DetermineCategories")]
        public void DetermineCategories()
        {
            RemoveCategories(categoryButtons);
            RemoveButtons(sectionButtons);
            
            categoryButtons.Clear();
            sectionButtons.Clear();
            for (int a = 0; a < currentSetting.categories.Count; a++)
            {
                // A copy per iteration, so each listener keeps its own index. Capturing a itself
                // would give every listener the final loop value, for example 3 with three
                // categories.
                var tempi = a;
                KnowledgeCategoryButton temporary = Instantiate(categoryTemplate, categoryTemplate.transform.parent);
                temporary.gameObject.SetActive(true);
                temporary.button.onClick.AddListener(() =>
                {
                    OnCategorySelect(tempi);
                });
                
                temporary.SetButtonText(currentSetting.categories[a].categoryNameKey); 
                temporary.name = currentSetting.categories[a].categoryName;
                categoryButtons.Add(temporary);
                
                // Runs right after the button is added, because DetermineSections reads
                // categoryButtons[categoryIndex].
                DetermineSections(a);
                
            }
            
            // Throws when the setting has no categories, since it reads categoryButtons[0].
            SetSelectedFirstCategory();
            
        }
        [ContextMenu("DetermineSections")]
        public void DetermineSections(int categoryIndex)
        {
            for (int a = 0; a < currentSetting.categories[categoryIndex].sections.Count; a++)
            {
                // Copied for the same reason as in DetermineCategories. Here it is the index
                // within this category, which is what OnSectionSelect expects.
                var        tempi       = a;

                // Placed under the category's sectionButtonsParent. OpenSectionFromTooltip later
                // climbs two parents from here to find the category button.
                KnowledgeSectionButton temporary = Instantiate(sectionTemplate, categoryButtons[categoryIndex].sectionButtonsParent);
                temporary.SetButtonText(currentSetting.categories[categoryIndex].sections[a].sectionNameKey);
                temporary.name = currentSetting.categories[categoryIndex].sections[a].name;
                temporary.button.onClick.AddListener(() =>
                {
                    OnSectionSelect(tempi);
                });
                
                temporary.gameObject.SetActive(true);
                sectionButtons.Add(temporary);
                
                categoryButtons[categoryIndex].SectionButtons.Add(temporary.GetComponent<Button>());

            }
        }
        
        [ContextMenu("DeterminePages")]
        public void DeterminePages()
        {
            RemovePages(pagesObjects);

            int MaxAmountOfPages = 0;

            pagesObjects.Clear();
            
            foreach (var category in currentSetting.categories)
            {
                foreach (var sec in category.sections)
                {
                    MaxAmountOfPages = sec.pages.Count > MaxAmountOfPages ? sec.pages.Count : MaxAmountOfPages;
                }
            }

            for (int a = 0; a < MaxAmountOfPages; a++)
            {
                KnowledgePage temp = Instantiate(pageTemplate, pageTemplate.transform.parent);
                // Pages stay hidden until ActivatePage turns on the ones the selected section
                // uses.
                temp.gameObject.SetActive(false);
                pagesObjects.Add(temp);
            }
            
        }
        
        public void SetSelectedFirstCategory()
        {
            changePanel.firstSelected = categoryButtons[0].button.gameObject;
        }
        
        /// <summary>
        /// RemoveButtons, RemoveCategories and RemovePages only destroy the GameObjects. The caller
        /// clears the list afterwards so that no destroyed entries remain.
        /// </summary>
        public void RemoveButtons(List<KnowledgeSectionButton> buttons)
        {
            for (int a = 0; a < buttons.Count; a++)
            {
                Destroy(buttons[a].gameObject);
            }
        }
        
        public void RemoveCategories(List<KnowledgeCategoryButton> buttons)
        {
            for (int a = 0; a < buttons.Count; a++)
            {
                Destroy(buttons[a].gameObject);
            }
        }
        
        public void RemovePages(List<KnowledgePage> pages)
        {
            for (int a = 0; a < pages.Count; a++)
            {
                Destroy(pages[a].gameObject);
            }
        }

        public void DeactivatePages()
        {
            foreach (KnowledgePage page in pagesObjects)
            {
                page.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Hides the whole pool, then shows and fills the first n objects, where n is the selected
        /// section's page count. DeterminePages sized the pool to the largest section, so indexing
        /// pagesObjects[a] stays in range for the current setting.
        /// </summary>
        public void ActivatePage()
        {
            DeactivatePages();
            
            List<Page> activePages = currentSetting.categories[currentCategoryIndex].sections[currentSectionIndex].pages;

            for (int a = 0; a < activePages.Count; a++)
            {
                pagesObjects[a].gameObject.SetActive(true);
                
                // A non-empty tempText takes precedence over the translated text for
                // pageContentKey.
                string pageText = string.IsNullOrEmpty(activePages[a].tempText) ? Language.Get(activePages[a].pageContentKey) : activePages[a].tempText;
                
                //Workaround for entries that have no translation.
                if (pageText == "No translation found")
                {
                    pageText = "";
                }
                
                pagesObjects[a].InitializePage(pageText, activePages[a].pageImage);
            }
        }

        [ContextMenu("ActivateSection")]
        public void ActivateGivenSection(string id)
        {
            string[] splitedId = id.Split('_');
            Debug.Log(splitedId[0]);
            
            Category category = currentSetting.categories.Find(c => c.categoryId.Equals(splitedId[0]));
            Debug.Log(category);

            if (category == null) return;
            
            KnowledgeSection section = category.sections.Find(c => c.sectionId.Equals(id));
            
            Debug.Log(section);
            
            if (section != null)
            {
                // The category must be selected first, because OnSectionSelect reads
                // currentCategoryIndex. OnCategorySelect toggles, so it is called only when the
                // category is closed; an open one is already the current category.
                if (!categoryButtons[currentSetting.categories.IndexOf(category)].IsCategoryButtonOpen)
                {
                    OnCategorySelect(currentSetting.categories.IndexOf(category));
                }
                OnSectionSelect(category.sections.IndexOf(section));
          
                
                
            }

        }

        /// <summary>
        /// Sets explicit up/down targets on every category button. An open category with sections
        /// points down to its first section and up to the previous category button, or to nothing
        /// if it is first. A closed or empty category points up to the previous category's last
        /// section when that category is open with sections, otherwise to the previous category
        /// button, and down to the next category button or nothing.
        /// </summary>
        public void RefreshCategoryButtonsNavigation()
        {
            for (int a = 0; a < categoryButtons.Count; a++)
            {
                //Category is open and has buttons
                if (categoryButtons[a].IsCategoryButtonOpen && categoryButtons[a].SectionButtons.Count != 0)
                {
                    if (a == 0)
                    {
                        categoryButtons[a].button.SetNavigationUp(null);
                        categoryButtons[a].button.SetNavigationDown(categoryButtons[a].SectionButtons[0]);
                    }
                    else if (a == categoryButtons.Count-1)
                    {
                        categoryButtons[a].button.SetNavigationDown(categoryButtons[a].SectionButtons[0]);
                        categoryButtons[a].button.SetNavigationUp(categoryButtons[a - 1].button);
                    }
                    else
                    {
                        categoryButtons[a].button.SetNavigationUp(categoryButtons[a-1].button);
                        categoryButtons[a].button.SetNavigationDown(categoryButtons[a].SectionButtons[0]);
                    }
                }
                else if(!categoryButtons[a].IsCategoryButtonOpen || categoryButtons[a].SectionButtons.Count == 0)
                {
                    if (a == 0)
                    {
                        // With a single category there is no next button, so down becomes null.
                        categoryButtons[a].button.SetNavigationDown(a + 1 < categoryButtons.Count ? categoryButtons[a + 1].button : null);
                        categoryButtons[a].button.SetNavigationUp(null);
                    }
                    else if (categoryButtons[a - 1].IsCategoryButtonOpen && categoryButtons[a - 1].SectionButtons.Count != 0)
                    {
                        // For example, if the previous category is open with four sections, up
                        // goes to its SectionButtons[3].
                        categoryButtons[a].button.SetNavigationUp(categoryButtons[a - 1].SectionButtons[categoryButtons[a - 1].SectionButtons.Count - 1]);
                        if (a == categoryButtons.Count - 1)
                        {
                            categoryButtons[a].button.SetNavigationDown(null);
                        }
                        else
                        {
                            categoryButtons[a].button.SetNavigationDown(categoryButtons[a + 1].button);
                        }
                    }
                    else if (!categoryButtons[a - 1].IsCategoryButtonOpen ||
                             categoryButtons[a - 1].SectionButtons.Count == 0)
                    {
                        if (a == categoryButtons.Count - 1)
                        {
                            categoryButtons[a].button.SetNavigationUp(categoryButtons[a - 1].button);
                            categoryButtons[a].button.SetNavigationDown(null);
                        }
                        else
                        {
                            categoryButtons[a].button.SetNavigationUp(categoryButtons[a - 1].button);
                            categoryButtons[a].button.SetNavigationDown(categoryButtons[a + 1].button);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Links only the current category's section buttons into a vertical chain. The first goes
        /// up to the category button, the last goes down to the next category button or nothing,
        /// and the middle ones point to their neighbours. Sections of other categories keep their
        /// earlier links. The last-index branch is tested first, so a single section gets up to the
        /// category button and down to the next category. With three sections: 0 is up category and
        /// down 1; 1 is up 0 and down 2; 2 is up 1 and down the next category.
        /// </summary>
        public void RefreshButtonsNavigation()
        {
            int currentCategory = currentCategoryIndex;
            
            KnowledgeCategoryButton knowlageCategoryButton = categoryButtons[currentCategory];

            if (categoryButtons[currentCategoryIndex].SectionButtons.Count != 0)
            {
                for (int i = 0; i < categoryButtons[currentCategoryIndex].SectionButtons.Count; i++)
                {
                    {
                        if (i == knowlageCategoryButton.SectionButtons.Count - 1)
                        {
                            if (currentCategory == categoryButtons.Count - 1)
                            {
                                knowlageCategoryButton.SectionButtons[i].SetNavigationDown(null);
                            }
                            else
                            {
                                knowlageCategoryButton.SectionButtons[i]
                                    .SetNavigationDown(categoryButtons[currentCategory + 1].button);
                            }
                            
                            if (knowlageCategoryButton.SectionButtons.Count == 1)
                            {
                                knowlageCategoryButton.SectionButtons[i].SetNavigationUp(knowlageCategoryButton.button);
                            }
                            else
                            {
                                knowlageCategoryButton.SectionButtons[i]
                                    .SetNavigationUp(knowlageCategoryButton.SectionButtons[i - 1]);
                            }
                        }
                        else if (i == 0)
                        {
                            knowlageCategoryButton.SectionButtons[i].SetNavigationUp(knowlageCategoryButton.button);

                            knowlageCategoryButton.SectionButtons[i]
                                .SetNavigationDown(knowlageCategoryButton.SectionButtons[i + 1]);
                        }
                        else
                        {
                            knowlageCategoryButton.SectionButtons[i]
                                .SetNavigationDown(knowlageCategoryButton.SectionButtons[i + 1]);
                            knowlageCategoryButton.SectionButtons[i]
                                .SetNavigationUp(knowlageCategoryButton.SectionButtons[i - 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancel and scroll handler for the page area, registered through OnSelectInfoPage. Cancel
        /// asks the master change panel for an instant cancel, reports the element as kept, and
        /// returns true.
        /// </summary>
        [System.Serializable]
        public class KnowledgePageWindow : IUICancelElement
        {
            [SerializeField] private Selectable  firstSelected = default;

            [SerializeField] private Scrollbar scrollVertical = default;

            private KnowledgeController knowledgeController;

            public KnowledgeController KnowledgeController { get => knowledgeController; set => knowledgeController = value; }
            
            public GameObject GetFirstSelected()
            {
                return firstSelected.gameObject;
            }

            public bool OnCancel(out bool removeElement)
            {
                removeElement = false;
                
                GameControllerSecond.MasterChangePanel.InstantCancel();
                
                return true;
            }

            public void OnCancelForce()
            {
            
            }

            public bool OnScrollHorizontal(float value)
            {

                return false;
            }

            public bool OnScrollVertical(float value)
            {
                // Each unit of input moves the scrollbar by half its handle size. With size 0.2
                // and input 1, the value rises by 0.1, and Unity's Scrollbar keeps it within 0..1.
                scrollVertical.value += value * (scrollVertical.size/2f);
                
                return true;
            }

            public void OnSelectInfoPage()
            {
                GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this);
            }
        }
    }
}
