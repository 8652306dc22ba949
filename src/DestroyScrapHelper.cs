/*
 * Moves the listed scrap objects 10 units below their placed positions at Start; ShowObjects then
 * eases them back up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyScrapHelper : MonoBehaviour
{
    public List<GameObject> scrapToDestroyList = new List<GameObject>();
    List<Vector3> endPos = new List<Vector3>();

    private void Start()
    {
        foreach (var scrap in scrapToDestroyList)
        {
            // endPos keeps the same order as scrapToDestroyList, and ShowObjects pairs the two
            // lists by index.
            endPos.Add(scrap.transform.position);
            scrap.transform.position -= new Vector3(0, 10, 0);
        }
    }

    public IEnumerator ShowObjects()
    {
        // Only the first object's arrival ends the loop. Unity's Vector3 comparison is
        // approximate, so the easing does end. Each frame, Lerp by deltaTime*2 closes that
        // fraction of the gap: at 60 fps the first step of a 10-unit gap is about 0.33 units.
        while (scrapToDestroyList[0].transform.position != endPos[0])
        {
            yield return null;

            for (int i = 0; i < scrapToDestroyList.Count; i++)
            {
                if (scrapToDestroyList[i] != null)
                {
                    scrapToDestroyList[i].transform.position = Vector3.Lerp(scrapToDestroyList[i].transform.position, endPos[i], Time.deltaTime * 2f);
                }
                else
                {
                    // One destroyed entry ends the whole coroutine and leaves the remaining
                    // objects where they are.
                    yield break;
                }
            }
        }

        yield break;
    }
}
