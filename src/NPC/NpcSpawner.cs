/*
 * Static helpers that create npcNumber copies of randomly chosen prefabs at randomly chosen
 * positions with identity rotation. The first two overloads take positions from objects found by
 * tag and differ only in the prefab collection type. The third takes explicit targets and parents
 * each instance. All three log and return when no position exists, while the prefab collection
 * must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NPC
{
    public class NpcSpawner
    {
        public static void Spawn(GameObject[] gameObjectToSpawn, int npcNumber, string whereToSpawn)
        {
            GameObject[] positionGo = GameObject.FindGameObjectsWithTag(whereToSpawn);
            if (positionGo.Length == 0)
            {
                MonoBehaviour.print("Requierments not met");
                return;
            }

            for (int i = 0; i < npcNumber; i++)
            {
                Object.Instantiate(gameObjectToSpawn[Random.Range(0, gameObjectToSpawn.Length)], positionGo[Random.Range(0, positionGo.Length)].transform.position, Quaternion.identity);
            }
        }
        public static void Spawn(List<GameObject> gameObjectToSpawn, int npcNumber, string whereToSpawn)
        {
            GameObject[] positionGo = GameObject.FindGameObjectsWithTag(whereToSpawn);
            if (positionGo.Length == 0)
            {
                MonoBehaviour.print("Requierments not met");
                return;
            }

            for (int i = 0; i < npcNumber; i++)
            {
                Object.Instantiate(gameObjectToSpawn[Random.Range(0, gameObjectToSpawn.Count)], positionGo[Random.Range(0, positionGo.Length)].transform.position, Quaternion.identity);
            }
        }

        public static void Spawn(List<GameObject> gameObjectToSpawn, List<GameObject> targets, int npcNumber, Transform parent)
        {
            if (targets.Count == 0)
            {
                MonoBehaviour.print("Requierments not met");
                return;
            }

            for (int i = 0; i < npcNumber; i++)
            {
                // Prefab and target are drawn independently for each NPC, so several NPCs can
                // share one target position.
                Object.Instantiate(gameObjectToSpawn[Random.Range(0, gameObjectToSpawn.Count)], targets[Random.Range(0, targets.Count)].transform.position, Quaternion.identity, parent);
            }
        }
    }
}
