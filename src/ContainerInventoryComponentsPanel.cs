/*
 * A UI panel lists the build-material items in a container, one row per distinct ItemData, each
 * with its icon, translated name and summed count. SetInfo totals the stacks, resizes the panel to
 * fit, fills the rows and hides the leftover ones. It also shows an empty marker when there are no
 * materials. Rows are created from a template only when the existing children run out, and the
 * rows list is assumed to line up index for index with the children of parentPlace.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingsUI;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

public class ContainerInventoryComponentsPanel : MonoBehaviour
{
    [SerializeField] private List<BuildingRequiredPanelRow> rows = new List<BuildingRequiredPanelRow>();
    [SerializeField] private Transform parentPlace;
    [SerializeField] private GameObject panelUI;
    [SerializeField] private GameObject templateRow;
    [SerializeField] private GameObject containerEmptyGameobject;

    public void SetInfo(ItemContainer container)
    {
        var materialItems = CreateDictonary(container);
        // Each material adds 108 to the height on top of a base of 30. For 3 materials: 3*100 +
        // 3*8 + 30 = 354.
        panelUI.GetComponent<RectTransform>().sizeDelta = new Vector2(
            panelUI.GetComponent<RectTransform>().sizeDelta.x, materialItems.Count * 100 + materialItems.Count * 8 + 30);
        SetRowsInfo(materialItems);
        DisableRows(materialItems);
        ToggleContainerEmptyGameobject(materialItems);
    }

    private Dictionary<ItemData, int> CreateDictonary(ItemContainer container)
    {
        var dict = new Dictionary<ItemData, int>();
        foreach (var element in container.DragElements)
        {
            if(element.HasItem && element.CurrentItem.HasProperty("BuildMaterial"))
            {
                // Stacks with the same ItemData are summed, so stacks of 5 and 7 give one entry of
                // 12. Items without the BuildMaterial property are skipped.
                if (dict.TryGetValue(element.CurrentItem.ItemData, out var currentAmount))
                    dict[element.CurrentItem.ItemData] = currentAmount + element.CurrentItem.CurrentInStack;
                else
                    dict.Add(element.CurrentItem.ItemData, element.CurrentItem.CurrentInStack);
            }
        }

        return dict;
    }
    private void CreateRow()
    {
        GameObject currentRow = Instantiate(templateRow);
        currentRow.transform.SetParent(parentPlace);
        currentRow.transform.localScale = Vector3.one;
        currentRow.transform.localRotation = templateRow.transform.localRotation;
        currentRow.transform.localPosition = templateRow.transform.localPosition;
        // The new row is appended, so rows[i] stays matched to the i-th child.
        rows.Add(currentRow.GetComponent<BuildingRequiredPanelRow>());
    }
    private void DisableRows(Dictionary<ItemData, int>materialItems)
    {
        if (materialItems.Count < parentPlace.transform.childCount)
        {
            // Rows from materialItems.Count up to the child count are hidden rather than
            // destroyed, so the next SetInfo can reuse them.
            for (int i = materialItems.Count; i < parentPlace.transform.childCount; i++)
            {
                rows[i].gameObject.SetActive(false);
            }
        }
    }

    private void ToggleContainerEmptyGameobject(Dictionary<ItemData, int> materialItems)
    {
        if (materialItems.Count == 0)
        {
            containerEmptyGameobject.SetActive(true);
            return;
        }
        containerEmptyGameobject.SetActive(false);
    }
    private void SetRowsInfo(Dictionary<ItemData, int> materialItems)
    {
        int i = 0;
        foreach (var material in materialItems)
        {
            // A row is created only when there are no more children than i, so existing rows are
            // reused first.
            if (parentPlace.transform.childCount <= i)
                { CreateRow(); }
            rows[i].gameObject.SetActive(true);
            rows[i].SetInfoRoverWelder(material.Key.Icon, Language.Get(material.Key.TranslationName), material.Value.ToString());
            i++;
        }
    }
}
