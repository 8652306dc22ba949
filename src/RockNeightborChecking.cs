/*
 * Editor helper for wiring up neighbour lists among sibling rocks under one parent. StartChecking
 * highlights this rock with swapMat, shows only the siblings in its neighbour list, stops checking
 * on the others, and starts a loop. Whenever this rock's neighbour count changes, the loop appends
 * this rock to the newest neighbour's list so the link goes both ways. StopChecking restores the
 * material and halts the loop on every sibling.
 */
using UnityEngine;
using System.Collections;

public class RockNeightborChecking : MonoBehaviour
{
    public Material swapMat;
    Material mainMat;
    RockDestroyerFinal rockFinal;

    public int neightborCountOld;
    public int neightborCountNew;

    public LayerMask layer;
    public bool addLayer = false;

    [ContextMenu("StartChecking")]
    public void StartChecking() 
    {

        if (addLayer)
        {
            gameObject.layer = layer;
        }
        

        rockFinal = GetComponent<RockDestroyerBigRock>();

        // rockFinal must be set before this call. The sibling stop must also come before the new
        // coroutine starts, because StopChecking on any sibling stops coroutines on every child of
        // the parent, this one included.
        ActivateAllNeightbors();
        StopAllCoruInObjects();

        StartCoroutine(Checking());

        mainMat = transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
        transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = swapMat;

    }

    void StopAllCoruInObjects()
    {
        GameObject parent = transform.parent.gameObject;

        for (int i = 0; i < parent.transform.childCount; i++)
        {

            if (parent.transform.GetChild(i).name != name)
            {
                Debug.Log(parent.transform.GetChild(i).name + "   " + name);
                if (parent.transform.GetChild(i).transform.GetComponent<RockNeightborChecking>() != null)
                {
                    parent.transform.GetChild(i).transform.GetComponent<RockNeightborChecking>().StopChecking();
                }
            }
           

        }
    }

    [ContextMenu("StopChecking")]
    public void StopChecking()
    {

        if (mainMat != null) {
            transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = mainMat;
            mainMat = null;
        }

        GameObject parent = transform.parent.gameObject;

        for (int i = 0; i < parent.transform.childCount; i++)
        {

            if (parent.transform.GetChild(i).transform.GetComponent<RockNeightborChecking>() != null)
            {
                  parent.transform.GetChild(i).GetComponent<RockNeightborChecking>().StopAllCoroutines();
            }

        }
    }


    void ActivateAllNeightbors()
    {
        GameObject parent = transform.parent.gameObject;

        for (int i = 0; i < parent.transform.childCount; i++)
        {

            // Siblings are told apart by name, so a sibling sharing this rock's name is neither
            // hidden here nor stopped in StopAllCoruInObjects.
            if (parent.transform.GetChild(i).name != name)
            {
                parent.transform.GetChild(i).gameObject.SetActive(false);
            }
            
        }

        for (int i = 0; i < parent.transform.childCount; i++)
        {

            // With an empty neighbour list nothing is shown again, leaving only this rock and
            // same-named siblings active.
            if (rockFinal.neighbors.Count != 0)
            {
                if (rockFinal.neighbors.Contains(parent.transform.GetChild(i).GetComponent<RockDestroyerBigRock>()))
                {
                    parent.transform.GetChild(i).gameObject.SetActive(true);
                }
            }
           

        }
    }

    [ContextMenu("RemoveDoublesInAll")]
    public void RemoveDoubles()
    {
        GameObject parent = transform.parent.gameObject;

        for (int i = 0; i < parent.transform.childCount; i++)
        {

           
            // Every child of the parent needs a RockDestroyerBigRock component, since each one's
            // neighbour list is scanned for repeated entries.
            for (int j = 0; j < parent.transform.GetChild(i).transform.GetComponent<RockDestroyerBigRock>().neighbors.Count; j++)
            {
                RockDestroyerFinal eli = parent.transform.GetChild(i).transform.GetComponent<RockDestroyerBigRock>().neighbors[j];

                for (int k = 0; k < parent.transform.GetChild(i).transform.GetComponent<RockDestroyerBigRock>().neighbors.Count; k++)
                {
                    RockDestroyerFinal eli2 = parent.transform.GetChild(i).transform.GetComponent<RockDestroyerBigRock>().neighbors[k];

                    if (j != k && eli == eli2)
                    {
                        Debug.Log("remove at: " + parent.transform.GetChild(i) + " " + k);
                        parent.transform.GetChild(i).transform.GetComponent<RockDestroyerBigRock>().neighbors.RemoveAt(k);
                    }


                }

                
            }
        }
    }


    IEnumerator Checking()
    {

        neightborCountOld = rockFinal.neighbors.Count;

        // neightborCountNew starts at 0, so on the first pass a rock that already has neighbours
        // pushes itself to its last neighbour. After that, going from 3 to 4 neighbours adds this
        // rock to the fourth one's list.
        if (neightborCountOld != neightborCountNew)
        {
            rockFinal.neighbors[rockFinal.neighbors.Count - 1].GetComponent<RockDestroyerBigRock>().neighbors.Add(rockFinal);
            neightborCountNew = neightborCountOld;
        }

        Debug.Log("checking: " + name);

        
            yield return new WaitForSeconds(0.25f);
            // Each pass starts a fresh copy of this coroutine, so checking repeats every quarter
            // second until StopAllCoroutines is called on this object.
            StartCoroutine(Checking());
        
    
    }




}
