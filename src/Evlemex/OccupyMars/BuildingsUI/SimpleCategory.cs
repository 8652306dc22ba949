/*
 * Builds one collapsible category of building buttons and wires keyboard or gamepad navigation
 * through it. BuildUI copies a Category's name, translation key, image and building names, clones
 * a template button for each name, and links this category's header button under the previous
 * category's header. Buttons are laid out in rows of five: CountRows and InitRowDictionary map
 * each button index to a row, and the vertical and horizontal refresh methods set Selectable
 * navigation from those rows. Navigation also depends on the open state, each button's
 * availability and the section's show-all flag. Start hides every button and subscribes
 * manageButtons to research and recipe-removal events, which recolor the buttons and refresh the
 * section.
 */
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Extensions = UltimateSurvival.Extensions;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class SimpleCategory: MonoBehaviour
    {
        /// <summary>
        /// Header button of the category; neighbouring headers and the buttons in the first and
        /// last rows navigate to it.
        /// </summary>
        [SerializeField] private Button categoryButton;
        
        /// <summary>
        /// Template that PrepareButtons clones once per building name and then destroys.
        /// </summary>
        [SerializeField] private BuildingButton exampleButton;
        
        [SerializeField] private Image imageCategory;
        
        [SerializeField] private TextMeshProUGUI translationText;
        
        [SerializeField] private Translate translateComponent;

        /// <summary>
        /// Owning section; its IsVisibleAll flag decides whether unavailable buttons count as
        /// navigation targets, and RefreshVisibility is called after toggling or recoloring.
        /// </summary>
        [SerializeField] public BuildingsSection buildingSection;

        /// <summary>
        /// Resolves building names to the data each cloned button is built from.
        /// </summary>
        [SerializeField][HideInInspector] private BuildingsSectionData data;

        [SerializeField] private List<BuildingButton> buildings = new List<BuildingButton>();

        /// <summary>
        /// Building names copied from the category; their order sets the initial button order.
        /// </summary>
        [SerializeField] private List<string> piecesNames = new List<string>();

        /// <summary>
        /// Maps a button's index in buildings to its zero-based row, filled by InitRowDictionary.
        /// </summary>
        [SerializeField] public Dictionary<int, int> rowBuildingsDictionary = new Dictionary<int, int>();

        /// <summary>
        /// Set by the following category's BuildUI; stays null for the last category, which ends
        /// the header chain.
        /// </summary>
        [SerializeField] private SimpleCategory nextCategory;

        [SerializeField] private Image dropDownImage;

        [SerializeField] private Sprite openSprite;

        [SerializeField] private Sprite closedSprite;

        [SerializeField] private bool isOpen = false;

        /// <summary>
        /// Guards OnEnable so manageButtons runs only on the first enable.
        /// </summary>
        bool initialized;
        public List<BuildingButton>Buildings => buildings;

        /// <summary>
        /// Cached by CountRows and read by RefreshVerticalNavigation, so rows must be recounted
        /// before vertical navigation is rebuilt.
        /// </summary>
        [SerializeField] private int rowAmount;

        public bool IsOpen => isOpen;

        /// <summary>
        /// Order matters: piecesNames and data must be set before PrepareButtons reads them. This
        /// category also registers itself as lastCategory's next, so categories must be built top
        /// to bottom.
        /// </summary>
        public void BuildUI(Category category, BuildingsSectionData data, SimpleCategory lastCategory)
        {
            name = category.categoryName;
            translationText.text = category.categoryName;
            translateComponent.translation = category.keyTranslation;
            imageCategory.sprite = category.categoryImage;
            piecesNames.Clear();
            piecesNames.AddRange(category.buildings);
            this.data = data;
            PrepareButtons();
            CreateNavigation(lastCategory);

            if (lastCategory != null)
            {
                lastCategory.nextCategory = this;
            }

        }

        public void SetAsPanelFirstSelected(ChangePanel panel)
        {
            panel.firstSelected = categoryButton.gameObject;
        }
        /// <summary>
        /// Links this header up to the previous header and that one down to this; the first
        /// category, built with null, gets no up link.
        /// </summary>
        public void CreateNavigation(SimpleCategory lastCategory)
        {
            if (lastCategory != null)
            {
                categoryButton.SetNavigationUp(lastCategory.categoryButton);
                lastCategory.categoryButton.SetNavigationDown(categoryButton);
            }
        }

        /// <summary>
        /// Clones are parented to transform.GetChild(1), so the second child must be the button
        /// container. A repeated name yields a second button. The template is destroyed after the
        /// loop so it never appears as a building.
        /// </summary>
        void PrepareButtons()
        {
            for (int i = 0; i < piecesNames.Count; i++)
            {
                BuildingButton but = Instantiate(exampleButton, transform.GetChild(1));
                but.name = piecesNames[i];
                buildings.Add(but);
                but.BuildUI(data.GetBuilding(piecesNames[i]));
            }
            DestroyImmediate(exampleButton.gameObject);
        }

        public void  splitBuildingsToRows()
        {
            InitRowDictionary(CountRows());
        }

        /// <summary>
        /// Ceiling of Count / 5: 12 buttons give 12/5 = 2, plus 1 = 3 rows; 10 give exactly 2; 0
        /// give 0. A null list returns 0 without touching rowAmount.
        /// </summary>
        public int CountRows()
        {
            if (buildings == null)
            {
                return 0;
            }

            rowAmount = 0;

            if (buildings.Count % 5 == 0)
            {
                rowAmount = buildings.Count/5;
            }
            else
            {
                rowAmount = (buildings.Count/5)+1;
            }

            return rowAmount;
        }
        /// <summary>
        /// Rows advance after every fifth button: indices 0–4 map to row 0, 5–9 to row 1, and 10 to
        /// row 2.
        /// </summary>
        public void InitRowDictionary(int rowsCount)
        {
            rowBuildingsDictionary.Clear();
            int row = 0;

            for (int buildingIndex = 0; buildingIndex < buildings.Count ; buildingIndex++)
            {
                rowBuildingsDictionary.Add(buildingIndex, row);
                if ((buildingIndex + 1) % 5 == 0)
                {
                    row++;
                }
            }
        }

        /// <summary>
        /// Flips the open state, swaps the drop-down sprite and has the section refresh visibility.
        /// </summary>
        public void SelectionClick()
        {
            isOpen =! isOpen;
            if (isOpen)
            {
                dropDownImage.sprite = closedSprite;
            }
            else
            {
                dropDownImage.sprite = openSprite;
            }
            buildingSection.RefreshVisibility();
        }

        /// <summary>
        /// While open, the header's down link and the next header's up link are routed into this
        /// category's buttons. These are the first button and either the last button or the last
        /// available one, depending on IsVisibleAll. Buttons are indexed from 0, so the list must
        /// not be empty. If RefreshButtonsNavigationNew has sorted available buttons first, an
        /// unavailable buildings[0] means none is available, and the headers then link to each
        /// other directly. While closed, the headers simply link to each other.
        /// </summary>
        public void RefreshCategoriesNavigation()
        {
            if (isOpen)
            {
                if (nextCategory) // if have next category
                {
                    int lastAvibleBuildingIndex = 0;
                    if (buildingSection.IsVisibleAll) // if show all
                    {
                        nextCategory.categoryButton.SetNavigationUp(buildings[buildings.Count-1].GetComponent<Button>());
                        categoryButton.SetNavigationDown(buildings[0].GetComponent<Button>());
                    }
                    else if (!buildingSection.IsVisibleAll) // if hide locked
                    {
                        if (!buildings[0].GetIsAvailable()) // first but is Unavalilable
                        {
                            categoryButton.SetNavigationDown(nextCategory.categoryButton.GetComponent<Button>());
                            nextCategory.categoryButton.SetNavigationUp(categoryButton.GetComponent<Button>());
                        }
                        else
                        {
                            nextCategory.categoryButton.SetNavigationUp(categoryButton.GetComponent<Button>());
                            categoryButton.SetNavigationDown(buildings[0].GetComponent<Button>());
                        }

                        if (!buildings[0].GetIsAvailable()) // first but is Unavalilable
                        {
                            nextCategory.categoryButton.SetNavigationUp(categoryButton.GetComponent<Button>());
                        }
                        else
                        {
                            // Scans from the end for the last available button, e.g. availability
                            // [true, true, false] stops at i = 1. That index is remembered for the
                            // check on the next category below.
                            for (int i = buildings.Count-1; i >= 0; i--)
                            {
                                if (buildings[i].GetIsAvailable())
                                {
                                    nextCategory.categoryButton.SetNavigationUp(buildings[i].GetComponent<Button>());
                                    lastAvibleBuildingIndex = i;
                                    break;
                                } 
                            }
                        }

                        // When the next category's first button is unavailable, its header's up
                        // link is set again. It goes to this header if this category has nothing
                        // available, otherwise to the last available button found above.
                        if (!nextCategory.buildings[0].GetIsAvailable()) // if next category first building is Unavalilable
                        {   
                            if (!buildings[0].GetIsAvailable()) // first but is Unavalilable
                            {
                                nextCategory.categoryButton.SetNavigationUp(categoryButton.GetComponent<Button>());
                            }
                            else
                            {
                                nextCategory.categoryButton.SetNavigationUp(buildings[lastAvibleBuildingIndex].GetComponent<Button>());
                            }
                        }
                    }
                }
                // For the last category, the header leads down to the first button only if that
                // button is navigable; otherwise down navigation is cleared.
                if (!nextCategory) // if these is last category
                {
                    if (buildingSection.IsVisibleAll || buildings[0].GetIsAvailable())
                    {
                        categoryButton.SetNavigationDown(buildings[0].GetComponent<Button>());
                    }
                    if (!buildingSection.IsVisibleAll && !buildings[0].GetIsAvailable())
                    {
                        categoryButton.SetNavigationDown(null);
                    }
                }
            }
            else if (!isOpen)
            {
                if (nextCategory)
                {
                    nextCategory.categoryButton.SetNavigationUp(categoryButton);
                    categoryButton.SetNavigationDown(nextCategory.categoryButton);                  
                }
                else
                {
                    categoryButton.SetNavigationDown(null);
                }
            }

        }

        /// <summary>
        /// Every button starts inactive and rows are computed before the event handlers are
        /// attached. OnDestroy removes the same handlers.
        /// </summary>
        void Start()
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].gameObject.SetActive(false);
            }

            splitBuildingsToRows();
            GameEvents ge = MonoSingleton<GameEvents>.Instance;
            ge.OnTechnologyResearched += manageButtons;
            MonoSingleton<InventoryController>.Instance.OnRecipeRemoved += manageButtons;
        }

        void OnDestroy()
        {
            GameEvents ge = MonoSingleton<GameEvents>.Instance;
            ge.OnTechnologyResearched -= manageButtons;
            MonoSingleton<InventoryController>.Instance.OnRecipeRemoved -= manageButtons;
        }

         /// <summary>
         /// techName is not used; every button recolors and the section refreshes visibility.
         /// </summary>
         public void manageButtons(string techName = null)
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].ManageColors();
            }
            buildingSection.RefreshVisibility();
        }

        /// <summary>
        /// OrderByDescending on a bool puts available buttons first and keeps their relative order.
        /// Sibling indices start at 1, leaving index 0 in the container untouched. Rows are
        /// recomputed before both navigation passes because they read rowAmount and
        /// rowBuildingsDictionary.
        /// </summary>
        public void RefreshButtonsNavigationNew()
        {
            List<BuildingButton> tmpList = buildings.OrderByDescending(s => s.GetIsAvailable()).ToList();

            for (int i = 0; i < tmpList.Count; i++)
            {
                tmpList[i].transform.SetSiblingIndex(i + 1);
            }
            buildings = tmpList;
            splitBuildingsToRows();
            RefreshVerticalNavigation();
            RefreshHorizontalNavigation();
        }

        /// <summary>
        /// Up and down move by five indices, one row. With a single row, every button goes up to
        /// the header and down to the next header or nowhere. Row 0 goes up to the header; other
        /// rows go up to i - 5. Down goes to i + 5 when it exists and is navigable, otherwise to
        /// the next header. Example: with 12 buttons, i = 7 has no i + 5 below 12, so it leads to
        /// the next header.
        /// </summary>
        [ContextMenu("TestVertical")]
        public void RefreshVerticalNavigation()
        {
            int row = 0;
            for (int i = 0; i < buildings.Count	; i++)
            {
                rowBuildingsDictionary.TryGetValue(i, out row);
                if (rowAmount == 1)
                {
                    buildings[i].GetComponent<Button>().SetNavigationUp(categoryButton);
                    if (nextCategory != null)
                    {
                        buildings[i].GetComponent<Button>().SetNavigationDown(nextCategory.categoryButton);
                    }
                    else
                    {
                         buildings[i].GetComponent<Button>().SetNavigationDown(null);
                    }
                }
                else if(row == 0) //if first row
                {
                    buildings[i].GetComponent<Button>().SetNavigationUp(categoryButton);
                    if(i+5 < buildings.Count)
                    {
                        if (buildings[i+5].GetIsAvailable() || buildingSection.IsVisibleAll)
                        {
                            buildings[i].GetComponent<Button>().SetNavigationDown(buildings[i+5].GetComponent<Button>());
                        }
                        else
                        {
                            if (nextCategory != null)
                            {
                                buildings[i].GetComponent<Button>().SetNavigationDown(nextCategory.categoryButton);
                            }
                            else
                            {
                                buildings[i].GetComponent<Button>().SetNavigationDown(null);
                            }
                        }
                    }
                    else
                    {
                        if (nextCategory != null)
                        {
                            buildings[i].GetComponent<Button>().SetNavigationDown(nextCategory.categoryButton);
                        }
                        else
                        {
                            buildings[i].GetComponent<Button>().SetNavigationDown(null);
                        }
                    }
                }
                else
                {
                    buildings[i].GetComponent<Button>().SetNavigationUp(buildings[i-5].GetComponent<Button>());
                    if (row == rowAmount-1)
                    {
                        if (nextCategory != null)
                        {
                            buildings[i].GetComponent<Button>().SetNavigationDown(nextCategory.categoryButton);
                        }
                        else
                        {
                            buildings[i].GetComponent<Button>().SetNavigationDown(null);
                        }
                    }
                    else
                    {                       
                        if (i+5 < buildings.Count)
                        {
                            if (buildings[i+5].GetIsAvailable() || buildingSection.IsVisibleAll)
                            {
                                buildings[i].GetComponent<Button>().SetNavigationDown(buildings[i+5].GetComponent<Button>());
                                
                            }
                            else 
                            {
                                if (nextCategory != null)
                                {
                                    buildings[i].GetComponent<Button>().SetNavigationDown(nextCategory.categoryButton);
                                }
                                else
                                {
                                    buildings[i].GetComponent<Button>().SetNavigationDown(null);
                                }
                                
                            }

                        }
                        else 
                        {
                            if (nextCategory != null)
                            {
                                buildings[i].GetComponent<Button>().SetNavigationDown(nextCategory.categoryButton);
                            }
                            else
                            {
                                buildings[i].GetComponent<Button>().SetNavigationDown(null);
                            }
                        }

                    }
                }
            }
        }
        
        /// <summary>
        /// A row starts at each multiple of five: no left link, and a right link to i + 1 only if
        /// it is navigable. Row ends (i % 5 == 4, or the last button) link left only. Middle
        /// buttons link both ways without checking availability. For example, i = 5 starts a row
        /// and i = 9 ends it.
        /// </summary>
        [ContextMenu("TestNAv")]
        public void RefreshHorizontalNavigation()
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                if (buildings.Count == 1)
                {
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationLeft(null);
                }
                else  if (i == 0 || i % 5 == 0)
                {
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationLeft(null);

                    if (i != buildings.Count - 1)
                    {
                        if (buildings[i + 1].GetIsAvailable() || buildingSection.IsVisibleAll)
                        {
                            buildings[i].gameObject.GetComponent<Button>().SetNavigationRight(buildings[i + 1].GetComponent<Button>());
                        }
                        else
                        {
                            buildings[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                        }
                    }
                } 
                else if (i == buildings.Count - 1 || (i + 1) % 5 == 0)
                {
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationLeft(buildings[i - 1].GetComponent<Button>());
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                }
                else
                {
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationLeft(buildings[i - 1].GetComponent<Button>());
                    buildings[i].gameObject.GetComponent<Button>().SetNavigationRight(buildings[i + 1].GetComponent<Button>());
                }
            }
        }

        /// <summary>
        /// Recolors the buttons once, on the first enable after creation.
        /// </summary>
        void OnEnable()
        {
            if(!initialized)
            {
                initialized=true;
                manageButtons(null);
            }
        }
        /// <summary>
        /// Clears IsForceHidden on each button; it does not refresh visibility itself.
        /// </summary>
        public void UnlockForceHiddenButtons()
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].IsForceHidden = false;
            }
        }
    }
}
