/*
 * Spins a configurable set of rings forever with DOTween while the component is enabled, and stops
 * them when it is disabled. Each ring's transform, turn duration and direction come from one
 * serialized RingsRotationParameters entry.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the inspector-set values for one ring; its fields are private and exposed only through
/// read-only properties.
/// </summary>
[System.Serializable]
public struct RingsRotationParameters
{
    [SerializeField]
    private Transform ringGameObject;
    [SerializeField]
    private float speed;
    [SerializeField]
    private bool clockwise;
    public Transform RingGameObject
    {
        get
        {
            return ringGameObject;
        }
    }
    public float Speed
    {
        get
        {
            return speed;
        }
    }
    public bool ClockWise
    {
        get
        {
            return clockwise;
        }
    }
}
public class TweenManagerTimerPanel : MonoBehaviour
{
    [SerializeField]
    protected List<RingsRotationParameters> ringsToRotate;
    [SerializeField]
    protected Ease easeType;
    /// <summary>
    /// Enabling the object starts the rotation, and disabling it stops the rotation, so toggling
    /// the GameObject is enough to control the rings.
    /// </summary>
    private void OnEnable()
    {
        RingsRotationTweening();
    }
    private void OnDisable()
    {
        RingsRotationEnd();
    }
    public virtual void RingsRotationTweening()
    {
        foreach (var ringToRotate in ringsToRotate)
        {
            // Removing the ring's existing tweens first keeps a second enable from stacking
            // another endless rotation on the same transform.
            ringToRotate.RingGameObject.transform.DOKill();
            var rotation = new Vector3(0, 0, 360);
            // ClockWise true maps to -360 degrees on Z and false to +360; the starting value is
            // always replaced by one of the two branches.
            if(!ringToRotate.ClockWise)
            {
                rotation = new Vector3(0, 0, 360);
            }
            else
            {
                rotation = new Vector3(0, 0, -360);
            }

            // LocalAxisAdd adds the angle to the current rotation. SetUpdate(true) ignores
            // Time.timeScale, so the rings keep turning while it is 0. A loop count of -1 repeats
            // forever, and a non-linear easeType changes the speed within each turn.
            ringToRotate.RingGameObject.DOBlendableLocalRotateBy(rotation, ringToRotate.Speed, RotateMode.LocalAxisAdd).SetUpdate(true).SetLoops(-1, LoopType.Restart).SetEase(easeType);
        }
    }
    public virtual void RingsRotationEnd()
    {
        foreach (var ringToRotate in ringsToRotate)
        {
            // DOKill stops every tween on each ring's transform, including any started elsewhere,
            // and leaves the ring at whatever angle it had reached.
            ringToRotate.RingGameObject.transform.DOKill();
        }
    }
}
