/*
 * Editor tool that rebuilds the marker tree MapMagicOutpost walks: it empties
 * placeToSpawnPosPionters, then for every child of each object in EditObjParentsToList creates an
 * empty marker copying that child's transform. Each marker gets an OutpostElement whose prefab is
 * looked up by name in destroyedBasePrefabHolder. Props found in a child's "Props"/"props"
 * container become level-one markers suffixed "_D" (dirty) or "_C" (clean), and their own props
 * become level-two markers suffixed "CC", inheriting the clean flag. The suffixes are stripped
 * again when matching prop names to prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MmOutpostEditorListGenerator : MonoBehaviour
{
    public List<GameObject> EditObjParentsToList;
    public MapMagicOutpost mapMagicOutpost;
    public GameObject placeToSpawnPosPionters;
    public DestroyedBasePrefabHolder destroyedBasePrefabHolder;

    [ContextMenu("GetSetAllObjectsFromParents")]
    public void GetAllObjects()
    {
        // Children are destroyed from the last index down because removing one shifts the indices
        // of those after it; DestroyImmediate is used since this runs from the editor context
        // menu.
        for (int i = placeToSpawnPosPionters.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(placeToSpawnPosPionters.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < EditObjParentsToList.Count; i++)
        {
            for (int i1 = 0; i1 < EditObjParentsToList[i].transform.childCount; i1++)
            {
                GameObject child = EditObjParentsToList[i].transform.GetChild(i1).gameObject;
                GenerateHierarchyObjects(child);
            }
        }
    }

    /// <summary>
    /// Creates one top-level marker; its name must equal a prefab name in PrefabHolder for the
    /// element to be filled.
    /// </summary>
    private void GenerateHierarchyObjects(GameObject go)
    {
        Debug.Log("GenerateHierarchyObjects");
        GameObject basicSpawned = new GameObject();
        basicSpawned.name = go.name;
        basicSpawned.transform.position = go.transform.position;
        basicSpawned.transform.rotation = go.transform.rotation;
        basicSpawned.transform.localScale = go.transform.localScale;
        basicSpawned.transform.SetParent(placeToSpawnPosPionters.transform);

        // A source with an OutpostDirtMap passes its clean-part flag on to the marker; otherwise
        // the flag keeps its default.
        if (go.GetComponent<OutpostDirtMap>())
        {
            OutpostDirtMap test;
            test = go.GetComponent<OutpostDirtMap>();
            OutElementBase(basicSpawned).HaveCleanParts = test.HaveCleanParts;
        }
        else
        {
            OutElementBase(basicSpawned);
        }
        
        checkForChild1(go, basicSpawned);
    }

    private void checkForChild1(GameObject go, GameObject objIsParent)
    {
        Debug.Log("go.transform.childCount: " + go.transform.childCount);
        if (go.transform.childCount != 0)
        {
            // Only the last child counts as the props container, and only when named exactly
            // "Props" or "props".
            if (go.transform.GetChild(go.transform.childCount - 1).name == "Props" || go.transform.GetChild(go.transform.childCount - 1).name == "props")
            {
                // The container must hold at least two groups: the first is read as dirty props,
                // the second as clean props.
                for (int index = 0; index < 2; index++)
                {
                    for (int index1 = 0; index1 < go.transform.GetChild(go.transform.childCount - 1).transform.GetChild(index).childCount; index1++)
                    {
                        if (index == 0)
                        {
                            Debug.Log("Dirty");
                            GameObject child1To = go.transform.GetChild(go.transform.childCount - 1).transform.GetChild(index).GetChild(index1).gameObject;
                        
                            GameObject spawnedChild = new GameObject();
                            spawnedChild.name = child1To.name + "_D";
                            spawnedChild.transform.position = child1To.transform.position;
                            spawnedChild.transform.rotation = child1To.transform.rotation;
                            // The world scale is set as local scale before SetParent, which keeps
                            // world values by default, so the marker ends up with the source's
                            // world scale under its new parent.
                            spawnedChild.transform.localScale = child1To.transform.lossyScale;
                            spawnedChild.transform.SetParent(objIsParent.transform);
                            OutElementProps(spawnedChild).HaveCleanParts = false;
                            checkForChild2(child1To, spawnedChild, false);
                        }
                        else
                        {
                            Debug.Log("Clean");
                            GameObject child1To = go.transform.GetChild(go.transform.childCount - 1).transform.GetChild(index).GetChild(index1).gameObject;
                        
                            GameObject spawnedChild = new GameObject();
                            spawnedChild.name = child1To.name + "_C";
                            spawnedChild.transform.position = child1To.transform.position;
                            spawnedChild.transform.rotation = child1To.transform.rotation;
                            spawnedChild.transform.localScale = child1To.transform.lossyScale;
                            spawnedChild.transform.SetParent(objIsParent.transform);
                            OutElementProps(spawnedChild).HaveCleanParts = true;
                            checkForChild2(child1To, spawnedChild, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Second level: each prop under the item's own "Props"/"props" last child becomes a marker
    /// carrying the clean flag of the group it came from.
    /// </summary>
    private void checkForChild2(GameObject goToCheckChilds, GameObject spawnedItem, bool clean)
    {
        if (goToCheckChilds.transform.childCount != 0)
        {
            if (goToCheckChilds.transform.GetChild(goToCheckChilds.transform.childCount - 1).name == "Props" || goToCheckChilds.transform.GetChild(goToCheckChilds.transform.childCount - 1).name == "props")
            {
                for (int i2 = 0; i2 < goToCheckChilds.transform.GetChild(goToCheckChilds.transform.childCount - 1).transform.childCount; i2++)
                {
                    GameObject props = goToCheckChilds.transform.GetChild(goToCheckChilds.transform.childCount - 1).transform.GetChild(i2).gameObject;
                                    
                    GameObject spawnedChild = new GameObject();
                    spawnedChild.name = props.name + "CC";
                    spawnedChild.transform.position = props.transform.position;
                    spawnedChild.transform.rotation = props.transform.rotation;
                    Debug.Log("propsSpawned: " + spawnedChild.transform.localScale + " propsChecking: " + props.transform.lossyScale);
                    spawnedChild.transform.localScale = props.transform.lossyScale;
                    spawnedChild.transform.SetParent(spawnedItem.transform);
                    OutElementProps(spawnedChild).HaveCleanParts = clean;
                }
            }
        }
    }

    /// <summary>
    /// Scans all of PrefabHolder, so if several prefabs share the name the last one wins; with no
    /// match, element stays null, which NullCheck reports.
    /// </summary>
    private OutpostElement OutElementBase(GameObject element)
    {
        OutpostElement returnValue = element.AddComponent<OutpostElement>();
        for (int i = 0; i < destroyedBasePrefabHolder.PrefabHolder.Count; i++)
        {
            if (destroyedBasePrefabHolder.PrefabHolder[i].name == element.name)
            {
                returnValue.element = destroyedBasePrefabHolder.PrefabHolder[i];
            }
        }
        return returnValue;
    }

    private OutpostElement OutElementProps(GameObject element)
    {
        // Drops the last two characters, removing any of the "_D", "_C" or "CC" suffixes:
        // "Crate_D" becomes "Crate", then matched against PropsHolder.
        string name = element.name.Substring(0, element.name.Length - 2);
        Debug.Log(name);
        OutpostElement returnValue = element.AddComponent<OutpostElement>();
        for (int i = 0; i < destroyedBasePrefabHolder.PropsHolder.Count; i++)
        {
            if (destroyedBasePrefabHolder.PropsHolder[i].name == name)
            {
                returnValue.element = destroyedBasePrefabHolder.PropsHolder[i];
            }
        }
        return returnValue;
    }
}
