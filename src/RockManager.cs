/*
 * Stores rocks with Easy Save 2 as tagged entries of the RocksData file, one per rock. Add writes
 * a rock under a tag built from its name and instance ID, and Remove deletes the tag kept on the
 * rock. The Load coroutine rebuilds every saved rock: it spawns the prefab through RockHolder,
 * restores its transform, and adds a RockDestroyer3 with the saved values and a MineableObject
 * with the rebuilt loot. It yields one frame per rock.
 */
using Pyramid.States;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class RockManager : MonoBehaviour
{   
    public static void Add(RockDestroyer3 rock)
    {
        // The tag is name + instance ID + "ROCK", kept in rock.id, where Remove finds the entry.
        rock.id = rock.gameObject.name + rock.gameObject.GetInstanceID().ToString() + "ROCK";
        ES2.Save<RockES2>(new RockES2(rock, rock.transform), "RocksData?tag=" + rock.id);
        
    }
    
    /// <summary>
    /// Deletes the entry under rock.id, the tag the rock was last saved or loaded under; a rock with none has no entry.
    /// </summary>
    public static void Remove(RockDestroyer3 rock)
    {
        string filename = "RocksData?tag=" + rock.id;

        if (rock.id != null && ES2.Exists(filename))
        {
            ES2.Delete(filename);
        }
    }

    public static IEnumerator Load()
    {
        if (ES2.Exists("RocksData"))
        {
            ES2Data data = ES2.LoadAll("RocksData");
            string[] tagsBD = data.GetTags();

            for (int i = 0; i < tagsBD.Length; i++) 
            {
                RockES2 loader = ES2.Load<RockES2>("RocksData?tag=" + tagsBD[i]);

                // Rocks saved with no health left are not respawned, though their entries stay in
                // the file.
                if (loader.HP <= 0)
                {
                    continue;
                }


                GameObject rock = SpawnRock(loader._name, loader.rockname);
                

                rock.transform.position = StandardCords.GetRelativePosition(loader.position);
                rock.transform.rotation = loader.rotation;

                RockDestroyer3 script = rock.AddComponent<RockDestroyer3>();

                script.maxHP = loader.maxHP;
                script.firstLevel = loader.firstlevel;
                script.HP = loader.HP;
                script.rockName = loader.rockname;
                script.resources = (RockResources)loader.resources;
                script.rockspawnID = loader._name;
                script.id = tagsBD[i];


                // The three resource lists are read in parallel by index, so resourcesmax and
                // resourcesmin must be at least as long as resourcesname. Every rebuilt entry gets
                // a spawn chance of 1.
                LootItem[] loot = new LootItem[loader.resourcesname.Count];

                for (int j = 0; j < loader.resourcesname.Count; j++)
                {
                    loot[j] = new LootItem();
                    loot[j].ItemName = loader.resourcesname[j];
                    loot[j].m_MaxAmount = loader.resourcesmax[j];
                    loot[j].m_MinAmount = loader.resourcesmin[j];
                    loot[j].SpawnChance = 1;
                }

                script.m_Loot = loot;
                rock.AddComponent<MineableObject>().init(UltimateSurvival.FPTool.ToolPurpose.BreakRocks, script.m_Loot);

                // Yielding after each rock spreads the spawning across frames instead of creating
                // every rock in one frame.
                yield return null;
            }
        }
    }

    static GameObject SpawnRock(string name, string parentname)
    {
        Debug.Log(name + " " + parentname);
        return Instantiate(RockHolder.instance.GetRockElement(parentname, name));
    }

  
}
