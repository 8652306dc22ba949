/*
 * Copies posToFollow's world position onto this transform every frame.
 */
using UnityEngine;
using DG.Tweening;

public class SuspensionFollower : MonoBehaviour
{
    [SerializeField] Transform posToFollow = default;

    void Update()
    {
        transform.position = posToFollow.position;
    }
}
