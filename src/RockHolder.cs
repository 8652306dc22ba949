/*
 * Keeps, per rock name, the template pieces whose children are a rock's fragments, and serves them
 * through a static instance set in Start.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RockToSpown
{
    public string RockName;
    public GameObject MainRock;
    public List<Transform> spawnElement;
}

public class RockHolder : MonoBehaviour
{
    /// <summary>
    /// Null until Start has run on the holder.
    /// </summary>
    public static RockHolder instance;
    public List<RockToSpown> rockToSpown = new List<RockToSpown>();

    public GameObject rockDestroyedParticle;

    void Start()
    {
        instance = this;
    }

    private List<Transform> tmpHolder = new List<Transform>();

    /// <summary>
    /// Finds the first entry named mainRockName, then the first of its elements named rockElement.
    /// Returns null with a logged error when that list is empty, and null when no element matches.
    /// </summary>
    public GameObject GetRockElement(string mainRockName, string rockElement)
    {
        for (int i = 0; i < rockToSpown.Count; i++)
        {
            if (rockToSpown[i].RockName == mainRockName)
            {
                tmpHolder = rockToSpown[i].spawnElement;
                break;
            }
        }
        if (tmpHolder.Count == 0)
        {
            Debug.LogError("tmp holder is empty!");
            return null;
        }
        for (int i = 0; i < tmpHolder.Count; i++)
        {

            if (tmpHolder[i].name == rockElement)
            {
                return tmpHolder[i].gameObject;
            }

        }
        return null;
    }

    /// <summary>
    /// Editor command that rebuilds every entry's spawnElement from the direct children of its
    /// MainRock.
    /// </summary>
    [ContextMenu("Get child for main rock")]
    void GetRockElements()
    {
        for (int i = 0; i < rockToSpown.Count; i++)
        {
            rockToSpown[i].spawnElement.Clear();

            for (int j = 0; j < rockToSpown[i].MainRock.transform.childCount; j++)
            {
                rockToSpown[i].spawnElement.Add(rockToSpown[i].MainRock.transform.GetChild(j));
            }
        }
    }

    /// <summary>
    /// Mass of the first element's rigidbody in the first matching entry; 0 with a logged error
    /// when no name matches.
    /// </summary>
    public float GetMass(string rockName)
    {
        for (int i = 0; i < rockToSpown.Count; i++)
        {
            if (rockToSpown[i].RockName == rockName)
            {
                return rockToSpown[i].spawnElement[0].GetComponent<Rigidbody>().mass;
            }
        }
        Debug.LogError("Masa 0");
        return 0;
    }
}
