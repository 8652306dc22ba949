/*
 * Stops this object's particle system, then destroys the object three seconds later.
 */
using UnityEngine;

public class WelderTrail : MonoBehaviour
{
    public void Clean()
    {
        GetComponent<ParticleSystem>().Stop();
        Invoke("Destroy", 3);
    }

    void Destroy()
    {
        DestroyImmediate(gameObject);
    }
}
