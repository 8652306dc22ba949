/*
 * Holds the workbench inventory screen's item name label and its upgrade, repair, take and
 * assembly buttons, with one method per button to make it clickable or not. Only the name label
 * and the repair and upgrade buttons are exposed as properties; take and assembly are reachable
 * only through these methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class InventoryView : MonoBehaviour
    {
        public TextMeshProUGUI ItemName => itemName;

        public Button RepairButton => repairButton;

        public Button UpgradeButton => upgradeButton;

        [SerializeField] private TextMeshProUGUI itemName;
        [SerializeField] private Button repairButton; 
        [SerializeField] private Button upgradeButton;
        [SerializeField] private Button takeButton;
        [SerializeField] private Button assemblyButton;

        public void SetItemName(string itemName)
        {
            this.itemName.text = itemName;
        }

        /// <summary>
        /// Disables all four buttons at once, including take and assembly, which have no property
        /// of their own.
        /// </summary>
        public void DeactivateButtons()
        {
            upgradeButton.interactable = false;
            takeButton.interactable = false;
            repairButton.interactable = false;
            assemblyButton.interactable = false;
        }
        public void ActivateUpgradeButton()
        {
            upgradeButton.interactable = true;
        }
        public void ActivateRepairButton()
        {
            repairButton.interactable = true;
        }
        public void ActivateTakeButton()
        {
            takeButton.interactable = true;
        }
        public void DeactivateTakeButton()
        {
            takeButton.interactable = false;
        }
        public void ActivateAssemblyButton()
        {
            assemblyButton.interactable = true;
        }
        public void DeactivateAssemblyButton()
        {
            assemblyButton.interactable = false;
        }
        public void DeactivateRepairButton()
        {
            repairButton.interactable = false;
        }
    }
}
