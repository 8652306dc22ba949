/*
 * Holds a list of GameObjects for other components or the inspector to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleGoList : MonoBehaviour
{
    public List<GameObject> obj = new List<GameObject>();
}
