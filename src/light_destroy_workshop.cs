/*
 * Starts the inherited flicker coroutine each frame unless one is already flickering.
 */
using Assets;
using UnityEngine;

public class light_destroy_workshop : BaseLightFlickering
{
    void Update()
    {
        if (!isFlickring)
        {
            StartCoroutine(FlikeringLight());
        }
    }
}
