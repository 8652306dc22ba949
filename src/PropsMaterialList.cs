/*
 * Editor tools, run from the context menu, that look up a material by name in a list and remove
 * same-named duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropsMaterialList : MonoBehaviour
{
    public Material checkedMaterial;
    public bool isOnList;
    public List<Material> propsMaterialsList;

    [ContextMenu("CheckIfIsOnList")]
    public void CheckIfIsOnListProps()
    {
        // Matches by name only; every match sets isOnList and is logged with its index.
        isOnList = false;
        string selectedName = checkedMaterial.name;
        Debug.Log("prefabName: " + selectedName);
        for (int i = 0; i < propsMaterialsList.Count; i++)
        {
            string tempName = propsMaterialsList[i].name;
            if (selectedName == tempName)
            {
                isOnList = true;
                Debug.LogError("index: " + i + "| PrefabName: " + tempName);
            }
        }
    }

    [ContextMenu("CheckIfIsOnList+sics")]
    public void CheckIfIsOnListPropsSics()
    {
        isOnList = false;
        // Looks for the checked material's name with the _sics suffix appended.
        string selectedName = checkedMaterial.name + "_sics";
        for (int i = 0; i < propsMaterialsList.Count; i++)
        {
            string tempName = propsMaterialsList[i].name;
            if (selectedName == tempName)
            {
                isOnList = true;
                Debug.LogError("index: " + i + "| PrefabName: " + tempName);
            }
        }
    }

    [ContextMenu("RemoveDuplicate")]
    public void RemoveDuplicate()
    {
        for (int i = 0; i < propsMaterialsList.Count; i++)
        {
            string selectedName = propsMaterialsList[i].name;
            // Find returns the first same-named entry. If that entry is earlier than i, it is
            // removed and i is stepped back, so the later copy survives. For example, [A, B, A]
            // ends as [B, A].
            Material mat = propsMaterialsList.Find((Material x) => { return x.name == selectedName; });
            if (mat != null)
            {
                int index = propsMaterialsList.IndexOf(mat);
                if (index != i)
                {
                    propsMaterialsList.RemoveAt(index);
                    i--;
                }
            }
        }
    }
}
