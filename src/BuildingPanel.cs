/*
 * Handles a panel mounted on a building piece. Removing it deletes its saved data and detaches it
 * from its host's PieceParameters, and it can optionally spawn a loose physics copy that is pushed
 * away and destroyed. It also merges its renderers into the host's LODGroup. fallDown removes the
 * panel and then drops a copy, while getGrinderHit only removes it, guarded by isDestroyed.
 * setLods extends each LOD level of the host with this panel's renderers.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;

public class BuildingPanel : MonoBehaviour
{
    public float radiationParam;
    [SerializeField]
    private BuildingPiece buildingPiece;
    public BuildingPiece BuildingPiece { get { return buildingPiece; } set { buildingPiece = value; } }
    [HideInInspector]
    public LODGroup mLOD;
    public GameObject[] otherLODParent;
    public TubeLight[] tubeLight;
    public MeshRenderer[] emissonMesh;
    public Transform pointToForce;
    public List<Renderer> panelRenderers;
    public List<GameObject> lightsNoTubeLight = new List<GameObject>();
    [HideInInspector]
    public bool isDestroyed;
    public float needPowerValue;
    public GameObject ultraLight;
    public GameObject lowLight;
    [SerializeField]
    private bool preDefinedPanel;
    [SerializeField]
    private BuildingPiece preDefinedPanelObject;
    public GameObject fallDown()
    {
        removePanel(buildingPiece);
        // The preDefinedPanel flag decides which prefab is dropped; removal still uses the actual
        // piece.
        if (preDefinedPanel) return dropPanel(preDefinedPanelObject);
        return dropPanel(buildingPiece);
    }
    [ContextMenu("drop")]
    public void dropTest()
    {
        getGrinderHit();
    }

    [ContextMenu("forcetest")]
    public void addforcetest()
    {
        var BP = this.GetComponent<BuildingPiece>();
        GameObject spawnedObject = GameObject.Instantiate(BP.prefabToSwapBuild, BP.transform.position, BP.transform.rotation);
        ItemPickup itemPickup = spawnedObject.GetComponentInChildren<ItemPickup>();
        Rigidbody rbToSpawn = spawnedObject.GetComponent<Rigidbody>();
        itemPickup.DoAfterDrop.Invoke();
        // Same spawn as dropPanel, but at the exact position, with 15 times the push and no timed
        // destroy.
        rbToSpawn.AddForce((transform.position - pointToForce.position) * 150, ForceMode.Impulse);

    }
    public void getGrinderHit()
    {
        // isDestroyed is set by removePanel, so repeated grinder hits remove the panel only once.
        if (isDestroyed) return;
        removePanel(buildingPiece);

    }
    public void removePanel(BuildingPiece BP)
    {
        isDestroyed = true;
        // Saved data is removed while BP.AttachedOn is still reachable; then the host forgets this
        // panel.
        BuildingData.DeleteDataInside(BP.ID, transform, BP.AttachedOn.gameObject);

        PieceParameters PP = BP.AttachedOn.GetComponent<PieceParameters>();
        PP.removeBuildingPanel(this);

        // Destroy takes effect at the end of the frame, so the host's radiation is recalculated
        // after the frame, once the panel is gone.
        Destroy(this.gameObject);

        PP.calculateRadiationAfterFrame();

    }
    public GameObject dropPanel(BuildingPiece BP)
    {
        // An offset of 0.02 on x and 0.025 on z places the copy slightly away from the original
        // position.
        GameObject spawnedObject = GameObject.Instantiate(BP.prefabToSwapBuild, BP.transform.position + new Vector3(0.02f, 0f, 0.025f),
            BP.transform.rotation);
        ItemPickup itemPickup = spawnedObject.GetComponentInChildren<ItemPickup>();
        Rigidbody rbToSpawn = spawnedObject.GetComponent<Rigidbody>();
        itemPickup.DoAfterDrop.Invoke();
        // The push runs from pointToForce toward this panel; for example, a point 0.1 units away
        // gives an impulse of magnitude 1.
        rbToSpawn.AddForce((transform.position - pointToForce.position) * 10, ForceMode.Impulse);
        // The dropped copy exists for only half a second.
        Destroy(spawnedObject, 0.5f);
        return spawnedObject;
    }

    public bool tryAddToInv(BuildingPiece BP)
    {
        int left = 0;
        // Tries to put one of the piece's first required item back into the main inventory.
        MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(BP.RequiredItems[0].Name, 1, out left);
        // Returns true only when TryAddItem reports a nonzero amount left over.
        if (left == 0)
        {

            return false;
        }
        return true;
    }
    /// <summary>
    /// Adds one renderer per otherLODParent, or else one from this panel's own children, to every
    /// level of the piece's LODGroup. Child i feeds LOD level i. When a child has no Renderer, or
    /// there are more levels than children, the last usable child before it is reused; with none
    /// before it the level's added slot stays empty. Example: with 3 children and 4 levels, level
    /// 3 reuses child 2.
    /// </summary>
    public void setLods(BuildingPiece BP)
    {
        BuildStepByStep BSBS = BP.GetComponent<BuildStepByStep>();
        // A BuildStepByStep's own LODGroup reference takes priority over the one on the piece.
        if(BSBS != null)
        {
            if (BSBS.mLOD != null) mLOD = BSBS.mLOD;
            else mLOD = BP.GetComponent<LODGroup>();
        }
        else
        {
            mLOD = BP.GetComponent<LODGroup>();
        }
        
        if (mLOD == null)
        {        
            // Without a LODGroup nothing is changed.
            return;
        }
        LOD[] lods = mLOD.GetLODs();

        if (otherLODParent.Length > 0)
        {
            // Per-source count of usable children; it is lowered when a child without a Renderer
            // is found, so later levels reuse the child before it.
            int[] childrenBase = new int[otherLODParent.Length];
            for(int it = 0;it < otherLODParent.Length;it++)
            {
                childrenBase[it] = otherLODParent[it].transform.childCount;
            }
            for (int i = 0; i < mLOD.lodCount; i++)  
            {
                // Counts down from the number of sources, so Length - childrenCopy is the current
                // source's index and renderers.Length - childrenCopy is its slot. For example,
                // with 2 sources the first fills the second-to-last slot and the second fills the
                // last.
                int childrenCopy = otherLODParent.Length;
                Renderer[] renderers = new Renderer[lods[i].renderers.Length + otherLODParent.Length];
                // The existing renderers are copied first, leaving the extra slots at the end.
                for (int k = 0; k < renderers.Length - otherLODParent.Length; k++)
                {
                    renderers[k] = lods[i].renderers[k];
                }
               
                foreach(GameObject children in otherLODParent)
                {
                    if (i < childrenBase[otherLODParent.Length-childrenCopy])
                    {
                        Renderer childrenLOD = children.transform.GetChild(i).GetComponent<Renderer>();
                        if (childrenLOD)
                        {
                            renderers[renderers.Length - childrenCopy] = childrenLOD;
                        }
                        else
                        {
                            childrenBase[otherLODParent.Length - childrenCopy] = i;
                            childrenLOD = children.transform.GetChild(childrenBase[otherLODParent.Length - childrenCopy]-1).GetComponent<Renderer>();
                            renderers[renderers.Length - childrenCopy] = childrenLOD;
                        }
                       
                    }
                    else
                    {
                       
                        // Past the usable children, the last usable one is reused for this level.
                        Renderer childrenLOD = children.transform.GetChild(childrenBase[otherLODParent.Length - childrenCopy]-1).GetComponent<Renderer>();                       
                        renderers[renderers.Length - childrenCopy] = childrenLOD;
                    }
                    childrenCopy--;              
                }

                // LOD is a struct, so the level is rebuilt from the old transition height and the
                // new array.
                lods[i] = new LOD(lods[i].screenRelativeTransitionHeight, renderers);
            }
        }
        else
        {
            int childrenCount = transform.childCount;
            for (int i = 0; i < mLOD.lodCount; i++)
            {
                Renderer[] renderers = new Renderer[lods[i].renderers.Length + 1];
                for (int k = 0; k < renderers.Length - 1; k++)
                {
                    renderers[k] = lods[i].renderers[k];
                }

                if (i < childrenCount)
                {
                   
                    Renderer q = transform.GetChild(i).GetComponent<Renderer>();
                    if (q)
                    {
                        renderers[renderers.Length - 1] = q;
                    }
                    else
                    {
                        // Shrinks the usable child count to i, so every later level reuses child i
                        // - 1.
                        childrenCount = i;
                        if (childrenCount > 0)
                        {
                            q = transform.GetChild(childrenCount - 1).GetComponent<Renderer>();
                            renderers[renderers.Length - 1] = q;
                        }
                    }
                   
                }
                else if (childrenCount > 0)
                {
                    Renderer q = transform.GetChild(childrenCount - 1).GetComponent<Renderer>();
                    renderers[renderers.Length - 1] = q;
                }

                lods[i] = new LOD(lods[i].screenRelativeTransitionHeight, renderers);
            }
        }

        // Changes reach the LODGroup only through this SetLODs call.
        mLOD.SetLODs(lods);
    }

}
