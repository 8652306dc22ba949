/*
 * Switches between the workbench monitor's screens. TurnMonitorOn shows the splash, whose end
 * leads to the inventory view, while ShowRepairView and ShowInventoryView swap the repair and
 * inventory views for the WorkbenchTable's current variant. The upgrade, tool repair, tool
 * assembly and tip views are shown and hidden on their own. It also fills the broken-part list
 * from the current variant and looks up translated tool names.
 */
using static Evlemex.OccupyMars.Utils.Keys.Values;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class WorkbenchUIController : MonoBehaviour
    {

        public SplashView splashView;
        public InventoryView inventoryView;
        public RepairView repairView;
        public ToolUpgradeView upgradeView;
        public GameObject tipView;
        public GameObject BadComponentsListObject;
        public ToolRepairView toolRepairView;
        public ToolAssemblyView toolAssemblyView;
        [SerializeField] private CircuitBoardsContainerPanel circuitPanel;
        public CircuitBoardsContainerPanel CircuitPanel { get => circuitPanel; }

        public WorkbenchTable controller;
        /// <summary>
        /// Stores the table whose current variant and slot controller the other methods read.
        /// </summary>
        public void Init(WorkbenchTable controller)
        {
            this.controller = controller;
        }
        public void TurnMonitorOn()
        {
            splashView.gameObject.SetActive(true);
            // Init runs right after activation, before the splash's first Update, so the splash
            // has its controller when it counts down.
            splashView.Init(this);
        }
        public void OnSplashFinished()
        {
            splashView.gameObject.SetActive(false);
            ShowInventoryView();
        }
        public void ShowInventoryView()
        {
            inventoryView.gameObject.SetActive(true);
            repairView.gameObject.SetActive(false);
        }
        public void ShowUpgradeView()
        {
            upgradeView.gameObject.SetActive(true);
        }    
        public void HideUpgradeView()
        {
            upgradeView.gameObject.SetActive(false);
        }

        public void ShowToolRepairView()
        {
            toolRepairView.gameObject.SetActive(true);
        }

        public void HideToolRepairView()
        {
            toolRepairView.gameObject.SetActive(false);
        }

        public void ShowToolAssemblyView()
        {
            toolAssemblyView.gameObject.SetActive(true);
        }

        public void HideToolAssemblyView()
        {
            toolAssemblyView.gameObject.SetActive(false);
        }

        public void ShowTip()
        {
            tipView.SetActive(true);
            // Hides the tip after 20 seconds; each call schedules its own hide.
            Invoke(nameof(HideTip), 20f);
        }    
        public void HideTip()
        {
            tipView.SetActive(false);
        }

        public void ShowRepairView()
        {
            // With no table or no board on it there is nothing to repair, so the inventory view
            // stays.
            if (controller == null || controller.currentVariant == null)
            {
                ShowInventoryView();
                return;
            }
            inventoryView.gameObject.SetActive(false);
            repairView.gameObject.SetActive(true);
            
            repairView.InitializeView(controller.currentVariant);
            
            // When the circuit panel is open and a slot with a circuit box is known, one item
            // matching the repair slot's item is taken out of that container, and the container is
            // saved before the panel closes.
            if (circuitPanel.IsOpen && controller.slotController.LastSlotWithCircuitBox != null)
            {
                circuitPanel.LoadItems(controller.slotController.LastSlotWithCircuitBox);
                if(circuitPanel.Container != null) circuitPanel.Container.TryRemoveItemWithSameProperties(controller.slotController.repairSlot.CurrentItem, 1);
                circuitPanel.SaveItems();
            }
            // Closed in every case.
            circuitPanel.Close();
        }

        public void GetBackFromRepairView()
        {
            // Cancelling is left to the table.
            controller.OnBoardRepairCanceled(true);
        }

        /// <summary>
        /// Writes one line per child text: child i shows --- and the translated type of
        /// brokenParts[i], or is blank. With 5 children and 2 broken parts, the first two lines are
        /// filled and three cleared; broken parts beyond the child count are not listed.
        /// </summary>
        public void UpdateBadComponentsList()
        {
            
            for(int i = 0; i < BadComponentsListObject.transform.childCount; i++)
            {
                if (controller.currentVariant.brokenParts.Count > i)
                {
                    BadComponentsListObject.transform.GetChild(i).GetComponent<TextMeshProUGUI>().text ="--- " + Language.Get(controller.currentVariant.brokenParts[i].TypeOfPart.ToString());
                }
                else
                {
                    BadComponentsListObject.transform.GetChild(i).GetComponent<TextMeshProUGUI>().text = "";
                }
                
            }
            
        }

        /// <summary>
        /// Maps the tool to its item name, finds that item in the inventory database and returns
        /// its translated name.
        /// </summary>
        public string GetCurrentToolCorrectName(PlayerTools tool)
        {
            ItemData itemData;
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(ToolsName.ToolsNames[tool], out itemData);

            return Language.Get(itemData.TranslationName);
        }



    }
}
