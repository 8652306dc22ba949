/*
 * Replaces each RockDestroyerFinal under this object with a RockDestroyerBigRock on the same
 * GameObject, copying maxHP, HP, controller, rockStats and neighbor links, then removes the old
 * components.
 */
using System.Collections.Generic;
using UnityEngine;

public class RockSwitcher : MonoBehaviour
{
    public List<GameObject> RocksToSpawn = null;
    
    private List<RockDestroyerBigRock> BigRock = new List<RockDestroyerBigRock>();
    private List<RockDestroyerFinal> RockFinal = new List<RockDestroyerFinal>();

    private void GenerateRocks()
    {
        BigRock.Clear();
        RockFinal.Clear();

        foreach (RockDestroyerFinal rockDestroyerFinal in transform.GetComponentsInChildren<RockDestroyerFinal>())
        {
            RockFinal.Add(rockDestroyerFinal);
        }

        foreach (RockDestroyerFinal final in RockFinal)
        {
            BigRock.Add(final.gameObject.AddComponent<RockDestroyerBigRock>());
        }

        // Links are mapped only after all new components exist, because each neighbor is found
        // with GetComponent on its GameObject. BigRock[i] pairs with RockFinal[i] by index.
        for (int i = 0; i < RockFinal.Count; i++)
        {
            BigRock[i].maxHP = RockFinal[i].maxHP;
            BigRock[i].HP = RockFinal[i].HP;
            BigRock[i].controller = RockFinal[i].controller;
            BigRock[i].rockStats = RockFinal[i].rockStats;

            foreach (RockDestroyerFinal rockNeigbor in RockFinal[i].neighbors)
            {
                BigRock[i].neighbors.Add(rockNeigbor.GetComponent<RockDestroyerBigRock>());
            }
        }

        // The old components are destroyed last because the loop above still reads their
        // neighbors.
        for (int i = 0; i < RockFinal.Count; i++)
        {
            DestroyImmediate(RockFinal[i]);
        }

        Debug.Log("Done");
    }
}
