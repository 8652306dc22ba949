/*
 * Builds a ruined outpost at runtime by copying a template tree of marker objects (up to three
 * levels under spawnPos) into real prefab instances under spawnedBaseRoot, applying float material
 * overrides to their renderers as each one appears. Spots whose names mark them as loot points are
 * collected for random items, item boxes or the specific-loot spawner. Instantiation is spread
 * across frames by a stopwatch budget, except while save data is loading, when it runs in one go.
 * Once built, it hands item spots to an ItemParentSaver, starts specific loot, notifies the coop
 * outpost manager and destroys the template. The first player to enter the trigger afterwards
 * rolls the random items once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mirror;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.SaveSystem;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class MapMagicOutpost : MonoBehaviour
{
  [Serializable]
  public class PropsElement
  {
    public int indexRoot;
    public List<Transform> propsTransform = new List<Transform>();
    public List<GameObject> propsGameObject = new List<GameObject>();
  }
  
  public List<MeshRenderer> propsDirtMeshRenderers = new List<MeshRenderer>();
  public List<Material> sharedMaterials = new List<Material>();
  public GameObject spawnPos;
  public bool isMainmenu;
  public Transform spawnedBaseRoot;
  public List<MMOutpostItemSpot> ItemDropSpots;
  
  private MaterialInstancer instancer;
  /// <summary>
  /// Milliseconds StartInit may run before yielding to the next frame; with 4, a slice that has
  /// used 5 ms yields at the next check.
  /// </summary>
  private int maxTimePerFrame = 4;
  
  /// <summary>
  /// Restarted when StartInit begins and after every yield, so it measures only the current frame's
  /// slice.
  /// </summary>
  private Stopwatch timer = new Stopwatch();
  public bool cleanData;
  public bool justInstancer;
  /// <summary>
  /// Set by DestroySelf at the end of either Start path.
  /// </summary>
  public bool finished;
  
  /// <summary>
  /// Makes item rolling in OnTriggerEnter one-shot; it is set even when the coop manager refuses
  /// the roll.
  /// </summary>
  private bool ItemSpawned;
  /// <summary>
  /// Gates OnTriggerEnter until StartInit has finished spawning and assigned itemSaver, which the
  /// trigger then uses.
  /// </summary>
  private bool finishedInit;
  private int finishedMaterialChange;
  
  /// <summary>
  /// Static, so it is shared by every outpost; this class only ever clears it, in DestroySelf and
  /// OnDisable.
  /// </summary>
  public static bool IsGenerating;
  
  [Serializable]
  public class PropertyBoxParameters
  {
    public string parameterName;
    public float parameterValue;
  }
  
  /// <summary>
  /// Name/value pairs that ChangeMaterial writes as floats into each affected renderer's property
  /// block.
  /// </summary>
  public List<PropertyBoxParameters> propertyBoxParameters = new List<PropertyBoxParameters>();
  
  [HideInInspector] public OutpostIconChecker outpostIcon;
  private ItemParentSaver itemSaver;
  
  private SpecyficLootSpawner specyficLootSpawner;
  private GameObject child;
  private GameObject child1;
  private GameObject child2;
  private OutpostElement toSpawn;
  private OutpostElement toSpawn1;
  private OutpostElement toSpawn2;
  private GameObject spawned;
  private GameObject spawned1;
  private GameObject spawned2;

  /// <summary>
  /// With justInstancer set, nothing is spawned: only this object's own renderers get the overrides
  /// before cleanup; otherwise the spawn coroutine runs.
  /// </summary>
  private void Start()
  {
    outpostIcon = GetComponent<OutpostIconChecker>();
    if (!justInstancer)
    {
      specyficLootSpawner = transform.GetComponent<SpecyficLootSpawner>();
      StartCoroutine(StartInit());
    }
    else
    {
      GetRenderersInChildren(gameObject);
      ChangeMaterial();
      DestroySelf();
    }
  }

  private System.Collections.IEnumerator StartInit()
  {
    timer.Restart();
    //LOOP 0 lvl
    for (int i = 0; i < transform.GetChild(0).childCount; i++)
    {
      // Top-level markers are the children of spawnPos; each carries an OutpostElement naming the
      // prefab to instantiate in its place.
      child = spawnPos.transform.GetChild(i).gameObject;
      toSpawn = child.GetComponent<OutpostElement>();
      
      spawned = Instantiate(toSpawn.element, child.transform.position, child.transform.rotation,
        spawnedBaseRoot.transform);
      
      // The marker's local scale is copied onto the instance, which is parented under
      // spawnedBaseRoot rather than under the marker.
      spawned.transform.localScale = child.transform.localScale;

      if (outpostIcon != null)
      {
        if (spawned.GetComponent<OutpostDestroyedObject>() != null)
        {
          outpostIcon.AddToBuildingList(spawned);
          spawned.GetComponent<OutpostDestroyedObject>().mmo = this;
        }
      }
      ChangeMaterials(spawned, toSpawn.HaveCleanParts);

      // In the main menu only top-level pieces are built; nested props and item spots are skipped.
      if (!isMainmenu)
      {
        if (child.transform.childCount != 0)
        {
          //LOOP 1 lvl
          for (int i1 = 0; i1 < child.transform.childCount; i1++)
          {
            child1 = child.transform.GetChild(i1).gameObject;
            toSpawn1 = child1.GetComponent<OutpostElement>();
            
            // Level-one instances are parented to their level-zero instance, and level-two ones to
            // their level-one instance, so the copy mirrors the template's nesting.
            spawned1 = Instantiate(toSpawn1.element, child1.transform.position, child1.transform.rotation, spawned.transform);
            spawned1.transform.localScale = child1.transform.localScale;
            ChangeMaterials(spawned1, toSpawn1.HaveCleanParts);
            
            if (spawned1 != null)
            {
              if (spawned1.GetComponent<MMOutpostItemSpot>() != null)
              {
                // The name decides the spot's role: "Random" spots are only listed, "BoxLoot"
                // spots are listed and flagged as item boxes.
                if (spawned1.name.Contains("Random"))
                {
                  ItemDropSpots.Add(spawned1.GetComponent<MMOutpostItemSpot>());
                }
                else if (spawned1.name.Contains("BoxLoot"))
                {
                  ItemDropSpots.Add(spawned1.GetComponent<MMOutpostItemSpot>());
                  spawned1.transform.GetComponent<MMOutpostItemSpot>().itemBox = true;
                }
              }
              // Spots for specific loot are kept apart from the random list and later filled by
              // specyficLootSpawner.StartSpawningItems.
              if (spawned1.name.Contains("SpecificItemSpawnSpot"))
              {
                specyficLootSpawner.SpotsToSpawn.Add(spawned1);
              }
            }

            if (child1.transform.childCount != 0)
            {
              //LOOP 2 lvl
              for (int i2 = 0; i2 < child1.transform.childCount; i2++)
              {
                // Stops the level-two loop if the level-one parent no longer exists, since its
                // children would have nothing to attach to.
                if (!spawned1)
                {
                  break;
                }

                child2 = child1.transform.GetChild(i2).gameObject;
                toSpawn2 = child2.GetComponent<OutpostElement>();
                
                spawned2 = Instantiate(toSpawn2.element, child2.transform.position, child2.transform.rotation, spawned1.transform);
                spawned2.transform.localScale = child2.transform.localScale;
                ChangeMaterials(spawned2, toSpawn2.HaveCleanParts);
                if (spawned2 != null)
                {
                  if (spawned2.GetComponent<MMOutpostItemSpot>() != null)
                  {
                    if (spawned2.name.Contains("Random"))
                    {
                      ItemDropSpots.Add(spawned2.GetComponent<MMOutpostItemSpot>());
                    }
                    else if (spawned2.name.Contains("BoxLoot"))
                    {
                      ItemDropSpots.Add(spawned2.GetComponent<MMOutpostItemSpot>());
                      spawned2.transform.GetComponent<MMOutpostItemSpot>().itemBox = true;
                    }
                  }
                  if (spawned2.name.Contains("SpecificItemSpawnSpot"))
                  {
                    specyficLootSpawner.SpotsToSpawn.Add(spawned2);
                  }
                }
                
                // While save data is loading the budget check is skipped, so the whole outpost is
                // built in a single frame.
                if (!DataManager.isLoadData)
                {
                  if (timer.ElapsedMilliseconds > maxTimePerFrame)
                  {
                    yield return null;
                    timer.Restart();
                    // Objects can be destroyed while the coroutine waits a frame, so each parent
                    // is rechecked after resuming before more children are attached to it.
                    if (spawned1 == null)
                    {
                      break;
                    }
                  }
                }
              }
            }
            
            if (!DataManager.isLoadData)
            {
              if (timer.ElapsedMilliseconds > maxTimePerFrame)
              {
                yield return null;
                timer.Restart();
                if (spawned == null)
                {
                  break;
                }
              }
            }
          }
        }
        
      }
      
      // One more budget check per top-level element covers elements with no nested markers.
      if (!DataManager.isLoadData)
      {
        if (timer.ElapsedMilliseconds > maxTimePerFrame)
        {
          yield return null;
          timer.Restart();
        }
      }
    }

    // A saver already present among the spawned children is reused; otherwise one is added to the
    // spawned root, so itemSaver is never null past this point.
    itemSaver = GetComponentInChildren<ItemParentSaver>();
    if (!itemSaver)
    {
      itemSaver = spawnedBaseRoot.gameObject.AddComponent<ItemParentSaver>();
    }
    itemSaver.SetItemParentSaverInItemSpots();

    // From here the player trigger may roll items.
    finishedInit = true;
    if (specyficLootSpawner != null)
    {
      MarsCoopOutpostManager.OnOutpostStartedSpawningSpecificLootStatic(StandardCords.GetAbsolutePosition(transform.position));
      specyficLootSpawner.StartSpawningItems();
    }
    // With a coop outpost manager the instance method is told that specific loot has spawned;
    // without one the static variant is called instead.
    if (MarsCoopManager.Instance.OutpostManager != null)
    {
      MarsCoopManager.Instance.OutpostManager.OnOutpostSpawnedSpecificLoot(StandardCords.GetAbsolutePosition(transform.position));
    }
    else
    {
      MarsCoopOutpostManager.OnOutpostSpawnedSpecificLootStatic(StandardCords.GetAbsolutePosition(transform.position));
    }

    // Removes the template and marks the outpost finished once all notifications are sent.
    DestroySelf();
  }

  public void GetRenderersInChildren(GameObject obj)
  {
    renderers =  obj.GetComponentsInChildren<Renderer>().ToList();
  }
  public List<Renderer> renderers;
  
  private OutpostDirtMap tempMap;

  /// <summary>
  /// Runs over whatever is currently in renderers; for each it reads the existing property block,
  /// overwrites every configured float and writes it back, so other block values stay untouched.
  /// </summary>
  public void ChangeMaterial()
  {
    foreach (Renderer rend in renderers)
    {
      try
      {
        propertyBlock = new MaterialPropertyBlock();
        rend.GetPropertyBlock(propertyBlock);
        
        foreach (var p in propertyBoxParameters)
        {
          propertyBlock.SetFloat(p.parameterName, p.parameterValue);
        }
        
        rend.SetPropertyBlock(propertyBlock);
      }
      catch
      {
        continue;
      }
    }
  }

  private MaterialPropertyBlock propertyBlock;

  /// <summary>
  /// Replaces the shared renderers list for each object. With an OutpostDirtMap, clean-part objects
  /// affect only the renderers the map returns and the others affect all child renderers; without
  /// one, only objects lacking clean parts are changed.
  /// </summary>
  private void ChangeMaterials(GameObject obj, bool haveCleanParts = false)
  {
    renderers.Clear();
    // Assignment inside the condition stores the component in tempMap and tests it in one step.
    if (tempMap = obj.GetComponent<OutpostDirtMap>())
    {
      if (haveCleanParts)
      {
        renderers = tempMap.GetRenderers();
        ChangeMaterial();
      }
      else
      {
        GetRenderersInChildren(obj);
        ChangeMaterial();
      }
      return;
    }
    if (!haveCleanParts)
    {
      GetRenderersInChildren(obj);
      ChangeMaterial();
    }
  }

  private void OnDisable()
  {
    IsGenerating = false;
  }
  
  private void CheckIsCanInstanceMaterials()
  {
    if (TryGetComponent(out instancer))
    {
      instancer.metoda();
      instancer.enabled = true;
    }
  }

  /// <summary>
  /// Fires only for colliders on "PlayerLayer".
  /// </summary>
  private void OnTriggerEnter(Collider other)
  {
    if (other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
    {
      if (!ItemSpawned && finishedInit)
      {
        // Without a coop outpost manager items are always rolled; with one, the manager decides
        // for this outpost's absolute position.
        if (MarsCoopManager.Instance.OutpostManager == null || (MarsCoopManager.Instance.OutpostManager != null && MarsCoopManager.Instance.OutpostManager.CanOutpostSpawnItems(StandardCords.GetAbsolutePosition(this.transform.position))))
        {
          foreach (var r in ItemDropSpots)
          {
            r.RandItem();
          }
        }
        ItemSpawned = true;
        if (MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager != null)
          MarsCoopManager.Instance.OutpostManager.OnOutpostSpawnedItems(StandardCords.GetAbsolutePosition(this.transform.position));

        // Runs after the roll so saved item state is applied on top of the freshly rolled spots.
        itemSaver.LoadElements();
      }
    }
  }
  
  /// <summary>
  /// Reached from both Start paths; destroys the spawnPos template because everything is already
  /// instantiated from it.
  /// </summary>
  private void DestroySelf()
  {
    IsGenerating = false;
    if (spawnPos != null)
    {
      Destroy(spawnPos);
    }
    // cleanData empties the serialized lists and the renderer list once building is done.
    if (cleanData)
    {
      propsDirtMeshRenderers.Clear();
      sharedMaterials.Clear();
      renderers.Clear();
    }
    finished = true;
  }

  private bool anyError;
  /// <summary>
  /// Editor context-menu check walking the same three template levels as StartInit, logging each
  /// marker whose OutpostElement has no prefab, or a single line when none is missing.
  /// </summary>
  [ContextMenu("NullCheck")]
  public void NullCheck()
  {
    anyError = false;
    for (int i = 0; i < spawnPos.transform.childCount; i++)
    {
      if (spawnPos.transform.GetChild(i).GetComponent<OutpostElement>().element == null)
      {
        Debug.LogError("NULL: " + spawnPos.transform.GetChild(i).name);
        anyError = true;
      }

      if (spawnPos.transform.GetChild(i).transform.childCount != 0)
      {
        for (int i1 = 0; i1 < spawnPos.transform.GetChild(i).transform.childCount; i1++)
        {
          if (spawnPos.transform.GetChild(i).transform.GetChild(i1).GetComponent<OutpostElement>().element == null)
          {
            Debug.LogError("NULLchild: " + spawnPos.transform.GetChild(i).transform.GetChild(i1).name);
            anyError = true;
          }

          if (spawnPos.transform.GetChild(i).transform.GetChild(i1).childCount != 0)
          {
            for (int i2 = 0; i2 < spawnPos.transform.GetChild(i).transform.GetChild(i1).childCount; i2++)
            {
              if (spawnPos.transform.GetChild(i).transform.GetChild(i1).transform.GetChild(i2).GetComponent<OutpostElement>().element == null)
              {
                Debug.LogError("NULLchild2: " + spawnPos.transform.GetChild(i).transform.GetChild(i1).transform.GetChild(i2).name);
                anyError = true;
              }
            }
          }
        }
      }
    }

    if (!anyError)
    {
      Debug.Log("No Null: ");
    }
  }
}
