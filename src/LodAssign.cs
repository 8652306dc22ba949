/*
 * Editor command that fills LOD level i of this object's LODGroup with all MeshRenderers under
 * child i, keeping each level's transition height. There must be no more children than LOD levels.
 */
using UnityEngine;

public class LodAssign : MonoBehaviour
{
    [ContextMenu("AssignLod")]
    public void AssignLod()
    {
        LODGroup group = GetComponent<LODGroup>();

        LOD[] newLods = group.GetLODs();
        for (int i = 0; i < transform.childCount; i++)
        {
            MeshRenderer[] rendererToAssign = transform.GetChild(i).GetComponentsInChildren<MeshRenderer>();
            if (rendererToAssign == null || rendererToAssign.Length <= 0)
            {
                print("No rendererFinded");
            }

            newLods[i] = new LOD(newLods[i].screenRelativeTransitionHeight, rendererToAssign);
        }

        group.SetLODs(newLods);
        group.RecalculateBounds();

    }
}
