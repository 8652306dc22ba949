/*
 * Blocks the capsule opener while this object is active and allows it again once this object is
 * disabled.
 */
using UnityEngine;

public class CapsuleLockEnd : MonoBehaviour
{
    [SerializeField] CapsuleOpener opener;

    private void OnEnable()
    {
        opener.SetUsage(false);
    }
    private void OnDisable()
    {
        opener.SetUsage(true);
    }
}
