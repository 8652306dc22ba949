/*
 * Builds and navigates the item grid of a vehicle's storage panel. OpenVehicleStorage toggles the
 * info panel. When the panel opens, the vehicle button's type-specific method gathers container
 * data, and the public Get...StorageData methods copy the containers' item holders into
 * itemsInVehicleContainer. ChangeItemListToGrid then clones one slot button per holder.
 * SetVehicleStorageItemsNavigation splits the slots into rows and links them to each other and to
 * the vehicle buttons around the open one. Navigation reads the button list, rowAmount,
 * amountInRow and the row dictionary, so it must run after the grid is built.
 */
using System.Collections.Generic;
using Rewired.UI.ControlMapper;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI
{
    /// <summary>
    /// Script responsible for storage items in vehicles Inventory. 
    /// Holding methods for getting items from vehicles containers and adding them to UI in the format of buttons to give interactivity.
    /// </summary>
    public class VehiclesStorageManager:MonoBehaviour
    {
        /// <summary>
        /// Replaced, never appended to, each time storage data is loaded.
        /// </summary>
        [SerializeField] private List<ContainerData> containerDatas;
        public  List<ContainerData> ContainerDatas
        {
            get => containerDatas;
            set => containerDatas = value;
        }
        /// <summary>
        /// Per-container flags set by GetQuadStorageData and matched by index with containerDatas;
        /// null means only the first container's Items are read.
        /// </summary>
        private List<bool?> UICrates;
        [SerializeField] private GameObject itemSlotPrefab;
        [SerializeField] private InfoPanelAttacher infoPanelAttacher;
        [SerializeField] private List<Button> itemsInVehicleContainerButtons;
        public List<Button> ItemsInVehicleContainerButtons => itemsInVehicleContainerButtons;
        /// <summary>
        /// Number of grid rows, set by CountRows and read by RefreshVerticalNavigation.
        /// </summary>
        private int rowAmount;
        /// <summary>
        /// Slots per row, taken from the grid layout's constraint count.
        /// </summary>
        private int amountInRow;
        [SerializeField] private Transform VehiclesButtonsParent;
        public List<ItemHolder> itemsInVehicleContainer = new List<ItemHolder>();
        /// <summary>
        /// Maps each slot index to its row index, rebuilt by InitRowDictionary.
        /// </summary>
        [SerializeField] public Dictionary<int, int > rowItemsVehiclesContainerButtonsDictionary = new Dictionary<int, int>();
        public InfoPanelAttacher InfoPanelAttacher => infoPanelAttacher;

        [SerializeField] private ChangePanel.VehiclesPanel vehiclesPanel;
        public int ThisVehicleButtonStorageOpenIndex => thisVehicleButtonStorageOpenIndex;
        /// <summary>
        /// Sibling index of the vehicle button whose storage is open, used as an index into
        /// vehiclesPanel.VehiclesButtons, so both must keep the same order.
        /// </summary>
        private  int thisVehicleButtonStorageOpenIndex;


        /// <summary>
        /// prepare container data for get
        /// </summary>
        public void  GetSingleContainerStorageData(ContainerData containerData)
        {
            // Clearing first leaves exactly one container, which GetItemsFromSingleContainer reads
            // at index 0.
            this.containerDatas.Clear();
            this.containerDatas.TrimExcess();
            this.containerDatas.Add(containerData);
            GetItemsFromSingleContainer();
        }
        /// <summary>
        /// prepare containers data for get
        /// </summary>
        public void GetQuadStorageData(List<ContainerData> containerDatas, List<bool?> UICrates )
        {
            this.containerDatas.Clear();
            this.containerDatas.TrimExcess();
            this.containerDatas.AddRange(containerDatas);
            // Stored for GetItemsFromContainers, which reads the flags by index, so the flag list
            // must not be longer than containerDatas.
            this.UICrates = UICrates;
            GetItemsFromContainers();
        }
        /// <summary>
        ///getting items from containers
        /// </summary>
        private void GetItemsFromContainers()
        {
            if (itemsInVehicleContainer != null)
            {
                itemsInVehicleContainer.Clear();
                itemsInVehicleContainer.TrimExcess();
            }
            if (UICrates ==null)
            {
                var storageData = ContainerDatas[0].Items;
                if (storageData!= null)
                {
                   itemsInVehicleContainer.AddRange(storageData);
                }
            }
            else
            {
                for (int i = 0; i < UICrates.Count; i++)
                {
                    // A nullable flag equals true only when set to true, so both false and null
                    // skip the container.
                    if (UICrates[i]==true)
                    {
                        var storageData = ContainerDatas[i].Items;
                        if (storageData != null)
                        {
                            itemsInVehicleContainer.AddRange(storageData);
                        }
                        else if (ContainerDatas[i]._cointainer.ItemHolders != null)
                        {
                            storageData = ContainerDatas[i]._cointainer.ItemHolders;
                            itemsInVehicleContainer.AddRange(storageData);
                        }

                    }
                }
            }
        }
        private void GetItemsFromSingleContainer()
        {
            if (itemsInVehicleContainer != null)
            {
                itemsInVehicleContainer.Clear();
                itemsInVehicleContainer.TrimExcess();
            }
            List<ItemHolder> storageData = null;
            // Unlike the multi-container path, this reads the container's ItemHolders directly
            // rather than Items.
            if (containerDatas[0]._cointainer.ItemHolders != null)
            {
                storageData = ContainerDatas[0]._cointainer.ItemHolders;
                itemsInVehicleContainer.AddRange(storageData);
            }
        }
        /// <summary>
        ///add items holders from inventory cointainer to UI as grid 
        /// </summary>
        public void ChangeItemListToGrid()
        {
            // The button list is rebuilt from scratch; existing slot objects are removed only by
            // DestroyStorageGrid.
            itemsInVehicleContainerButtons.Clear();
            itemsInVehicleContainerButtons.TrimExcess();
            // The template is active while cloning so each clone starts active, then deactivated
            // again so the template itself stays hidden.
            itemSlotPrefab.SetActive(true);
            foreach (var itemHolder in itemsInVehicleContainer)
            {  
                // One slot per holder, empty ones included, so slot index equals holder index; the
                // slot's name carries its display text, such as "name x count".
                var itemSlot = Instantiate(itemSlotPrefab, infoPanelAttacher.ItemSlotsParent);
                if (itemHolder.HasItem)
                {
                    itemSlot.GetComponent<Image>().enabled = true;
                    itemSlot.GetComponent<Image>().sprite = itemHolder.CurrentItem.ItemData.Icon;
                    itemSlot.name = Language.Get(itemHolder.CurrentItem.ItemData.TranslationName) + " x " + itemHolder.CurrentItem.CurrentInStack;
                }
                else
                {
                    itemSlot.GetComponent<Image>().enabled = false;
                    itemSlot.name = Language.Get(KeyTranslation.EmptyKey);
                }
                itemsInVehicleContainerButtons.Add(itemSlot.GetComponent<Button>());
            }
                itemSlotPrefab.SetActive(false);
        }
        /// <summary>
        /// destroy all items in grid holder
        /// </summary>
        public void DestroyStorageGrid()
        {
            itemsInVehicleContainer.Clear();
            itemsInVehicleContainer.TrimExcess();
            foreach (var item in infoPanelAttacher.ItemSlotsParent)
            {
                // Destroy takes effect after the current frame, so the children stay in place
                // while the loop enumerates them.
                Destroy(((Transform)item).gameObject);
            }
            itemsInVehicleContainerButtons.Clear();
        }
        public  void OpenVehicleStorage(VehiclesInfoButton button)
        {
            // Toggled first; IsOpen afterwards decides whether the grid is filled or only the
            // vehicle buttons' navigation is refreshed.
            infoPanelAttacher.ToggleOpenInfoPanel(button.GetComponent<Button>());
            if (infoPanelAttacher.IsOpen)
            {
                // Only the quad, rover and truck keys fetch new data; for any other key the grid
                // is built from whatever itemsInVehicleContainer already holds.
                if (button.VehicleTypeKeyTranslation == KeyTranslation.Quad)
                {
                    button.GetCointainerDataQuad();
                }
                else if (button.VehicleTypeKeyTranslation == KeyTranslation.Rover)
                {
                    button.GetCointainerDataRover();
                }
                else if (button.VehicleTypeKeyTranslation == KeyTranslation.MarsTruck)
                {
                    button.GetCointainerDataTruck();
                }
               
                // The grid must exist before navigation, which reads the button list this call
                // fills.
                ChangeItemListToGrid();
                SetVehicleStorageItemsNavigation(button);
                vehiclesPanel.UpdateVehiclesInfoButtonsNavigation();
                // The first slot is selected only when the grid has at least one slot.
                if (itemsInVehicleContainerButtons.Count > 0)
                    vehiclesPanel.ChangePanel.setSelected(itemsInVehicleContainerButtons[0].gameObject);
            }
            else
            {
                vehiclesPanel.UpdateVehiclesInfoButtonsNavigation();
            }
        }
        #region Navigation
        /// <summary>
        /// adding  buttons navigations to vehicle UI buttons.
        /// </summary>
        public void SetVehicleStorageItemsNavigation(VehiclesInfoButton button )
        {
            // Row count and row dictionary are computed before vertical navigation, which depends
            // on both.
            thisVehicleButtonStorageOpenIndex = button.transform.GetSiblingIndex();
            amountInRow =this.InfoPanelAttacher.GridLayoutGroup.constraintCount;
            splitBuildingsToRows();
            RefreshVerticalNavigation(thisVehicleButtonStorageOpenIndex);
            RefreshHorizontalNavigation();
        }
        public void splitBuildingsToRows()
        {
            var rowsCount = CountRows();
            InitRowDictionary(rowsCount);
        }

        /// <summary>
        /// Ceiling division of slots by slots per row; 7 slots with 3 per row gives 7 / 3 = 2 plus
        /// a remainder, so 3 rows. An empty grid returns 0.
        /// </summary>
        public  int CountRows()
        {
            if (itemsInVehicleContainerButtons.Count ==0)
            {
                return 0;
            }
            rowAmount = 0;
            if (itemsInVehicleContainerButtons.Count % amountInRow == 0)
            {
                rowAmount = itemsInVehicleContainerButtons.Count / amountInRow;
            }
            else
            {
                rowAmount = itemsInVehicleContainerButtons.Count / amountInRow + 1;
            }
            return rowAmount;
        }
        /// <summary>
        /// With 3 per row, slots 0 to 2 go to row 0, 3 to 5 to row 1 and slot 6 to row 2.
        /// </summary>
        public  void InitRowDictionary(int rowsCount)
        {
            rowItemsVehiclesContainerButtonsDictionary.Clear();
            rowItemsVehiclesContainerButtonsDictionary.TrimExcess();
            int rowOrder = 0;
            for (int i = 0; i < itemsInVehicleContainerButtons.Count; i++)
            {
                rowItemsVehiclesContainerButtonsDictionary.Add(i, rowOrder);
                if ((i + 1) % amountInRow == 0)
                    rowOrder++;
               
            }
        }
        
        [ContextMenu("TestVertical")]
        public void RefreshVerticalNavigation(int thisVehicleButtonStorageOpenIndex)
        {
            int processNumber;
            for (int i = 0; i < itemsInVehicleContainerButtons.Count; i++)
            {
                rowItemsVehiclesContainerButtonsDictionary.TryGetValue(i, out processNumber);
                // In a single row, up goes to the open vehicle button and down to the next vehicle
                // button, except when the index equals the parent's child count minus 2, which
                // gets no down link.
                if (rowAmount == 1)
                {
                    itemsInVehicleContainerButtons[i].SetNavigationUp(vehiclesPanel.VehiclesButtons[thisVehicleButtonStorageOpenIndex].GetComponent<Button>());
                    if (thisVehicleButtonStorageOpenIndex != VehiclesButtonsParent.childCount -2)
                    {
                    itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(vehiclesPanel.VehiclesButtons[thisVehicleButtonStorageOpenIndex +1].GetComponent<Button>());
                    }
                    else
                    {
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(null);
                    }
                }
                else if (processNumber == 0) //1 row
                {
                    // The first row of a taller grid points up to the open vehicle button and down
                    // to the slot directly below, or to the next vehicle button, or to nothing.
                    itemsInVehicleContainerButtons[i].SetNavigationUp(vehiclesPanel.VehiclesButtons[thisVehicleButtonStorageOpenIndex].GetComponent<Button>());
                    if (i +amountInRow<  itemsInVehicleContainerButtons.Count)
                    {
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(
                            itemsInVehicleContainerButtons[i+amountInRow].GetComponent<Button>());
                    }
                    else if (thisVehicleButtonStorageOpenIndex +1< vehiclesPanel.VehiclesButtons.Count)
                    {
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(vehiclesPanel.VehiclesButtons[thisVehicleButtonStorageOpenIndex +1].GetComponent<Button>());
                    }
                    else
                    {
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(null);
                    }
                }
                else
                {
                    // Rows after the first always have a slot one row above, so i - amountInRow is
                    // in range.
                    itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationUp(itemsInVehicleContainerButtons[i - amountInRow].GetComponent<Button>());

                    // The last row points down to the next vehicle button when one exists,
                    // otherwise to nothing.
                    if (processNumber == rowAmount - 1)
                    {
                        if (thisVehicleButtonStorageOpenIndex + 1 < vehiclesPanel.VehiclesButtons.Count)
                            itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(
                                vehiclesPanel.VehiclesButtons[thisVehicleButtonStorageOpenIndex + 1].GetComponent<Button>());
                        else
                        {
                            itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(null);
                        }
                    }
                    else
                    if (i + amountInRow < itemsInVehicleContainerButtons.Count)
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(
                            itemsInVehicleContainerButtons[i + amountInRow].GetComponent<Button>());
                    else if (thisVehicleButtonStorageOpenIndex + 2 < vehiclesPanel.VehiclesButtons.Count)
                    {
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(
                            vehiclesPanel.VehiclesButtons[thisVehicleButtonStorageOpenIndex +1].GetComponent<Button>());
                    }
                    else
                    {
                        itemsInVehicleContainerButtons[i].GetComponent<Button>().SetNavigationDown(null);
                    }
                }
            }
        }

        [ContextMenu("TestNAv")]
        public void RefreshHorizontalNavigation()
        {
            for (int i = 0; i < itemsInVehicleContainerButtons.Count; i++)
            {
                // A lone slot has no horizontal neighbours.
                if (itemsInVehicleContainerButtons.Count == 1)
                {
                    itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                    itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationLeft(null);
                }
                else if (i == 0 || i % amountInRow == 0)
                {
                    
                        // A row start has no left link; it points right to the next slot unless it
                        // is the last slot.
                        itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationLeft(null);
                    if (i != itemsInVehicleContainerButtons.Count -1)

                    itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationRight(itemsInVehicleContainerButtons[i + 1].GetComponent<Button>());
                    else
                    {
                        itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationRight(null);

                    }
                }
                else if (i == itemsInVehicleContainerButtons.Count - 1 || (i + 1) % amountInRow == 0)
                {
                    // A row end or the last slot points left to the previous slot and has no right
                    // link.
                    itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationLeft(itemsInVehicleContainerButtons[i - 1].GetComponent<Button>());
                        itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationRight(null);
                }
                else
                {
                    // A slot inside a row links to both neighbours.
                    itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationLeft(itemsInVehicleContainerButtons[i - 1].GetComponent<Button>());
                        itemsInVehicleContainerButtons[i].gameObject.GetComponent<Button>().SetNavigationRight(itemsInVehicleContainerButtons[i + 1].GetComponent<Button>());
                }
            }
        }
        #endregion

    }
}
