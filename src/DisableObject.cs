/*
 * Destroys its whole GameObject disableTime seconds after Start, one second by default.
 */
using UnityEngine;

public class DisableObject : MonoBehaviour
{
    public float disableTime = 1f;
    void Start()
    {
        Invoke(nameof(Disable), disableTime);
    }

    void Disable()
    {
        Destroy(gameObject);
    }
}
