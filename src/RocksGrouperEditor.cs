using UnityEngine;

public class RocksGrouperEditor : MonoBehaviour
{
    public Transform targetObject;
    public int LODCount=4;
    private GameObject childobject;
    private int childcount;
    private Transform temp;
    private string name;

    private void GroupPrefab()
    {
        // if there is no targetObject create a group at the same level.
        if (targetObject == null)
        {
            targetObject = new GameObject(gameObject.name).transform;
        }

        childcount = gameObject.transform.childCount;
        int LOD = 0;
        // Children must come in runs of LODCount, full-detail model first; with LODCount 4,
        // children 0 to 3 form one rock.
        for (int i = 0; i < childcount; i++)
        {
            if (LOD == 0)
            {
                name = transform.GetChild(i).name;
                // Drops the text after the last underscore: "Rock_LOD0" gives "Rock". A name with
                // no underscore makes Remove throw.
                name = name.Remove(name.LastIndexOf("_"));    // remove unneeded text.
                childobject = new GameObject(name);
                childobject.transform.SetParent(targetObject);
                childobject.transform.position = transform.GetChild(i).transform.position;
            }
            
            temp = Instantiate(transform.GetChild(i), childobject.transform);
            temp.gameObject.name.Remove(temp.gameObject.name.LastIndexOf("("));   // remove unneeded (clone)
            // Cuts the seven characters of the "(Clone)" suffix Instantiate adds.
            temp.name = temp.name.Substring(0, temp.name.Length - 7);

            if (LOD == 0)
            {   // Add a mesh collider only for full LOD
                temp.gameObject.AddComponent<MeshCollider>();
                temp.GetComponent<MeshCollider>().sharedMesh = temp.GetComponent<MeshFilter>().sharedMesh;
            }
            LOD++;
            if (LOD == LODCount) {
                // Add the lod group witch is enoght for all the others than group it.
                childobject.AddComponent<LODGroup>();
                LOD = 0;
            }
           
        }
    }
}
