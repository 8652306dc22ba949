/*
 * Stocks the big shredder's printer input with raw materials. It finds the standalone piece whose
 * name contains "BigShedder" and takes the printer panel from that piece's BigShredder component.
 * It then adds a fixed 50 units each of Iron, Aluminium, Calcium and Silicon to that panel's
 * printer container. Each material is looked up by name in the inventory database, and a material
 * the database does not find is skipped while the others are still added.
 */
using System;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class CrusherResources : MonoBehaviour
{
    public void AddResourcesToCrusher()
    {

        ShredderPrinterPanel localShredderPrinterPanel;

        // The match is a substring test, so a name with extra text around "BigShedder" still
        // qualifies, and only the first match in list order is used.
        int indexOfBigShreder = GameControllerSecond.Instance.allStandalonePieceVitals.FindIndex(s => s.name.Contains("BigShedder"));
        localShredderPrinterPanel = GameControllerSecond.Instance.allStandalonePieceVitals[indexOfBigShreder].GetComponent<BigShredder>().shredderPrinterPanel;


        ItemData itemData;

        ItemDatabase database = InventoryController.Instance.Database;
        int iron_count = 50;
        int silicon_count = 50;
        int aluminium_count = 50;
        int calcium_count = 50;

        //Iron
        if (database && database.FindItemByName("Iron", out itemData))
        {
            localShredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(itemData, iron_count);
        }
        //Aluminium
        if (database && database.FindItemByName("Aluminium", out itemData))
        {
            localShredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(itemData, aluminium_count);
        }
        //Calcium
        if (database && database.FindItemByName("Calcium", out itemData))
        {
            localShredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(itemData, calcium_count);
        }
        //Silicon
        if (database && database.FindItemByName("Silicon", out itemData))
        {
            localShredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(itemData, silicon_count);
        }
    }
}
