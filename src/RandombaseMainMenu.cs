/*
 * Main-menu decoration: turns itself to a random heading and, if the list isn't empty, spawns one
 * random outpost as its child, flagged for the main menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandombaseMainMenu : MonoBehaviour
{
    public List<GameObject> Outposts;
    void Start()
    {
        transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
        if (Outposts.Count != 0) {
         GameObject outpost = Instantiate( Outposts[Random.Range(0,Outposts.Count)],transform);
            outpost.GetComponent<MapMagicOutpost>().isMainmenu = true;
        }
    }

   
}
