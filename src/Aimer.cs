/*
 * Unity component attached to a GameObject, with Start and Update callbacks.
 */
using UnityEngine;

public class Aimer : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
