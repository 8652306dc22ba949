/*
 * Provides editor-only ContextMenu tools for two lists of prefab and prop objects. It can check
 * whether a chosen object's name appears in a list, remove entries that share a name, and report
 * entries that lack a ResourcesSourcue component or its m_ResourceInfo. Every result goes to
 * Debug.LogError so it stands out in the console, and the resource checks add a page number from
 * checkPage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DestroyedBasePrefabHolder : MonoBehaviour
{
    public List<GameObject> PrefabHolder = new List<GameObject>();
    public List<GameObject> PropsHolder = new List<GameObject>();
    public GameObject CheckOnList;
    public bool isOnList = false;

    /// <summary>
    /// Matching is by name only, not by reference. isOnList ends true if any entry matches, and
    /// each matching index is logged. CheckOnList and every list entry must be non-null.
    /// </summary>
    [ContextMenu("CheckIfIsOnListPrefab")]
    public void CheckIfIsOnListPrefab()
    {
        isOnList = false;
        string selectedName = CheckOnList.name;

        for (int i = 0; i < PrefabHolder.Count; i++)
        {
            string currentName = PrefabHolder[i].name;
            if (selectedName == currentName)
            {
                Debug.LogError("index: " + i + "| PrefabName: " + currentName);
                isOnList = true;
            }
        }
    }

    [ContextMenu("CheckIfIsOnListProps")]
    public void CheckIfIsOnListProps()
    {
        isOnList = false;
        string selectedName = CheckOnList.name;

        for (int i = 0; i < PropsHolder.Count; i++)
        {
            string currentName = PropsHolder[i].name;
            if (selectedName == currentName)
            {
                Debug.LogError("index: " + i + "| PrefabName: " + currentName);
                isOnList = true;
            }
        }
    }

    [ContextMenu("RemoveDuplicatePrefabs")]
    public void RemoveDuplicatePrefab()
    {
        for (int i = 0; i < PrefabHolder.Count; i++)
        {
            string selectedName = PrefabHolder[i].name;

            GameObject myGameObject = PrefabHolder.Find(x => x.name == selectedName);
            if (myGameObject != null)
            {
                int index = PrefabHolder.IndexOf(myGameObject);
                if (index != i)
                {
                    Debug.LogError("index: " + index + "| PrefabName: " + PrefabHolder[i].name + " " + i);
                    PrefabHolder.RemoveAt(index);
                    i--;
                }
            }

        }
    }
    
    /// <summary>
    /// Same duplicate removal as RemoveDuplicatePrefab, applied to PropsHolder; the last same-named
    /// entry is kept.
    /// </summary>
    [ContextMenu("RemoveDuplicateProps")]
    public void RemoveDuplicateProps()
    {
        for (int i = 0; i < PropsHolder.Count; i++)
        {
            string selectedName = PropsHolder[i].name;

            GameObject myGameObject = PropsHolder.Find(x => x.name == selectedName);
            if (myGameObject != null)
            {
                int index = PropsHolder.IndexOf(myGameObject);
                if (index != i)
                {
                    Debug.LogError("index: " + index + "| PrefabName: " + PropsHolder[i].name + " " + i);
                    PropsHolder.RemoveAt(index);
                    i--;
                }
            }

        }
    }

    /// <summary>
    /// Reports a missing ResourcesSourcue first. Only if the component exists does it check
    /// m_ResourceInfo, so each entry logs at most one message.
    /// </summary>
    [ContextMenu("Prefab_CheckForResourceSourceMatUse")]
    public void CheckForResourceSourcePrefab()
    {
        for (int i = 0; i < PrefabHolder.Count; i++)
        {
            if (PrefabHolder[i].transform.GetComponent<ResourcesSourcue>() == null)
            {
                int page = checkPage(i);
                Debug.LogError(PrefabHolder[i].name + " ||___No Resource Source___:  page: " + page);
            }
            else if (PrefabHolder[i].transform.GetComponent<ResourcesSourcue>().m_ResourceInfo == null)
            {
                int page = checkPage(i);
                Debug.LogError(PrefabHolder[i].name + " ||___No MatUse___ page: " + page);
            }
        }
    }

    [ContextMenu("Props_CheckForResourceSourceMatUse")]
    public void CheckForResourceSourceProps()
    {
        for (int i = 0; i < PropsHolder.Count; i++)
        {
            if (PropsHolder[i].transform.GetComponent<ResourcesSourcue>() == null)
            {
                // The page comes from the item's index in PropsHolder, using the same checkPage
                // mapping as the prefab list.
                int page = checkPage(i);
                Debug.LogError(PropsHolder[i].name + " ||___No Resource Source___:  page: " + page);
            }
            else if (PropsHolder[i].transform.GetComponent<ResourcesSourcue>().m_ResourceInfo == null)
            {
                int page = checkPage(i);
                Debug.LogError(PropsHolder[i].name + " ||___No MatUse___:  page: " + page);
            }
        }
    }


    /// <summary>
    /// Indices 0 to 15 give page 0. Above that, the result is i / 15 + 1 with integer division, so
    /// 16 gives 2, 29 gives 2 and 30 gives 3.
    /// </summary>
    int checkPage(int i)
    {
        int page;
        if (i <= 15)
        {
            page = 0;
        }
        else
        {
            page = (i / 15) + 1;
        }

        return page;
    }
}
