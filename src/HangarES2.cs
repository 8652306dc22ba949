using UnityEngine;
using UltimateSurvival;
using DG.Tweening.Core.Easing;


/// <summary>
/// Saved gate state for one Hangar.
/// </summary>
public class HangarES2
{
    public Quaternion doorsRotation;
    /// <summary>
    /// Decides whether Load reopens through OnDoorOpened or only marks the gate closed.
    /// </summary>
    public bool isOpen;

    public HangarES2() { }

    public HangarES2(Quaternion doorsRot, bool isOpen)
    {
        this.doorsRotation = doorsRot;
        this.isOpen = isOpen;
    }
}
