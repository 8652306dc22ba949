/*
 * Fills gaps between linked big rocks under this object with extra rock pieces. GenerateRocks
 * gathers every RockDestroyerBigRock child. For each pair of neighbours not yet checked, it
 * spawns, with even odds, a random prefab from RocksToSpawn midway between them. The new piece
 * gets RockStats and a special RockDestroyerBigRock linked to both rocks and to this object's
 * controller.
 */
using System.Collections.Generic;
using UnityEngine;

internal class BigRockHelper : MonoBehaviour
{
    public List<GameObject> RocksToSpawn;

    List<RockDestroyerBigRock> RocksToCheck = new List<RockDestroyerBigRock>();
    List<RockDestroyerFinal> CheckedRocks = new List<RockDestroyerFinal>();

    void GenerateRocks()
    {
        RocksToCheck.Clear();
        CheckedRocks.Clear();
        foreach(var rock in transform.GetComponentsInChildren<RockDestroyerBigRock>())
        {
            RocksToCheck.Add(rock);
        }

        // The list is filled before this loop, so pieces spawned here are never visited as rocks
        // themselves.
        foreach (var rock in RocksToCheck)
        {
            if (!CheckedRocks.Contains(rock))
            {
                foreach (var neighbour in rock.neighbors)
                {
                    if (!CheckedRocks.Contains(neighbour))
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            var spawnID = Random.Range(0, RocksToSpawn.Count);
                            // Midpoint: p − (p − q)/2 = (p + q)/2; rocks at (0,0,0) and (4,0,2)
                            // give (2,0,1).
                            var neighbourPos = (rock.transform.position - (rock.transform.position - neighbour.transform.position)/2);
                            var spawn = Instantiate(RocksToSpawn[spawnID], neighbourPos, Quaternion.identity, transform);
                            var spawnScript = spawn.AddComponent<RockDestroyerBigRock>();
                            var rockStats = spawn.AddComponent<RockStats>();
                            spawnScript.special = true;
                            spawnScript.controller = GetComponent<RockDestroyerController>();
                            spawnScript.neighbors.Add(rock);
                            spawnScript.neighbors.Add(neighbour);
                        }

                    }
                    // Both rocks are marked after each pair, so a marked neighbour is later
                    // skipped as the outer rock too, and each link is tried at most once.
                    CheckedRocks.Add(rock);
                    CheckedRocks.Add(neighbour);
                }
            }
        }
    }

}
