/*
 * Editor helper, run from the context menu, that sorts the MeshRenderers under this object into
 * LOD levels by name. Search compares each renderer's name, ignoring case, with every SearchOption
 * name and every disablingNames entry. It fills one result list per option and one list of
 * renderers to disable. SearchAndAdd runs Search, then writes each option's renderers into its LOD
 * level on this object's LODGroup, replacing or merging with the existing renderers. It then
 * deactivates the renderers matched for disabling.
 */
using System.Collections.Generic;
using UnityEngine;

public class LODGroupMeshSearcher : MonoBehaviour
{

    [System.Serializable]
    public class SearchOption
    {
        public int levelOfLOD;
        public string name;
    }

    [System.Serializable]
    public class SearchOptionResult
    {
        public List<MeshRenderer> renderers = new List<MeshRenderer>();
    }

    [Header("options")]
    public List<SearchOption> searchOption = new List<SearchOption>();
    public List<string> disablingNames = new List<string>();


    LODGroup group;

    [Header("Result")]
    public List<SearchOptionResult> searchOptionResult = new List<SearchOptionResult>();
    public List<MeshRenderer> disablingMeshRenderers = new List<MeshRenderer>();
    public List<LODGroup> lodGroups = new List<LODGroup>();
    public List<GameObject> lodGroupGOl = new List<GameObject>();

    public bool deleteOldValues;



    [ContextMenu("Search")]
    public void Search()
    {
        group = GetComponent<LODGroup>();
        // Rebuilt with one entry per option, so searchOptionResult[i] lines up with
        // searchOption[i].
        searchOptionResult = new List<SearchOptionResult>();
        for (int i = 0; i < searchOption.Count; i++)
        {
            searchOptionResult.Add(new SearchOptionResult());
        }
        disablingMeshRenderers = new List<MeshRenderer>();
        // Passing true includes inactive children, so renderers deactivated by an earlier
        // SearchAndAdd are found again.
        MeshRenderer[] rendererInObject = GetComponentsInChildren<MeshRenderer>(true);
        foreach (var item in rendererInObject)
        {
            for (int i = 0; i < searchOption.Count; i++)
            {
                // A renderer can match several options and so land in several LOD levels.
                if (item.name.ToUpper().Contains(searchOption[i].name.ToUpper()))
                {
                    searchOptionResult[i].renderers.Add(item);
                }
            }

            for (int i = 0; i < disablingNames.Count; i++)
            {
                if (item.name.ToUpper().Contains(disablingNames[i].ToUpper()))
                {
                    disablingMeshRenderers.Add(item);
                }
            }
        }

    }

    [ContextMenu("SearchAndAdd")]
    public void SearchAndAdd()
    {
        Search();
        LOD[] lodGroups = group.GetLODs();
        for (int i = 0; i < searchOption.Count; i++)
        {
            // Options naming a LOD level the group does not have are skipped without notice.
            if (searchOption[i].levelOfLOD < lodGroups.Length)
            {
                if (deleteOldValues)
                    lodGroups[searchOption[i].levelOfLOD] = new LOD(lodGroups[searchOption[i].levelOfLOD].screenRelativeTransitionHeight,
                                   searchOptionResult[i].renderers.ToArray());
                else
                {
                    // Merge mode keeps the level's current renderers and appends only new ones, so
                    // repeated runs add no duplicates.
                    List<Renderer> oldRenderers = new List<Renderer>();
                    oldRenderers.AddRange(lodGroups[searchOption[i].levelOfLOD].renderers);
                    foreach (var item in searchOptionResult[i].renderers)
                    {
                        if (!oldRenderers.Contains(item))
                        {
                            oldRenderers.Add(item);
                        }
                    }
                    // The existing transition height is reused, so only the level's renderer list
                    // changes.
                    lodGroups[searchOption[i].levelOfLOD] = new LOD(lodGroups[searchOption[i].levelOfLOD].screenRelativeTransitionHeight,
                                   oldRenderers.ToArray());
                }
            }
        }

        // The edits to the array take effect on the group only here.
        group.SetLODs(lodGroups);
        foreach (var item in disablingMeshRenderers)
        {
            item.gameObject.SetActive(false);
        }
    }

    [ContextMenu("GetAllLodGroups")]
    public void AllLodGroups()
    {
        lodGroups.Clear();
        LODGroup[] foundLods = GetComponentsInChildren<LODGroup>();
        lodGroups.AddRange(foundLods);
    }

    [ContextMenu("LodGroupToGO")]
    public void LodGroupGO()
    {
        lodGroupGOl.Clear();
        for (int i = 0; i < lodGroups.Count; i++)
        {
            lodGroupGOl.Add(lodGroups[i].gameObject);
        }
    }
}
