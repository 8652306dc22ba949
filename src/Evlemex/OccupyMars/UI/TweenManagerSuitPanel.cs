/*
 * Runs endless DOTween animations on the suit panel: each configured ring spins about its Z axis,
 * and the heart-rate image slides along local X and jumps back. Tweens start in OnEnable and are
 * killed in OnDisable. SetUpdate(true) runs them on unscaled time, so they keep moving when
 * Time.timeScale is 0.
 */
using System.Collections.Generic;
using DG.Tweening;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.UI
{
/// <summary>
/// Per-ring settings; Speed is passed as the tween duration of one full turn in seconds, so a
/// larger value spins the ring more slowly.
/// </summary>
[System.Serializable]
public struct RadiationRingsRotationParameters
{
    [SerializeField] Transform ringGameObject;
    [SerializeField] float speed;
    [SerializeField] bool clockwise;
    public Transform RingGameObject { get => ringGameObject; }
    public float Speed { get => speed; }
    public bool ClockWise { get => clockwise; }
}
public class TweenManagerSuitPanel : MonoBehaviour
{
    [SerializeField] private List<RadiationRingsRotationParameters> ringsToRotate;
    [Header("Heart Rate Tween references")]
    [SerializeField]private GameObject heartRateImage;
    [SerializeField] private float duration;
    [SerializeField] private float distance;
    [Space]
    [SerializeField]private Ease easeType;
     void OnEnable()
     {
       RadiationRingsRotating();
       TweenHeartRate();
     }
     void OnDisable()
     {
         foreach (RadiationRingsRotationParameters item in ringsToRotate)
         {
             // Killing the tweens here stops the endless loops, so re-enabling the panel does not
             // stack new loops on old ones.
             item.RingGameObject.DOKill();
         }
         heartRateImage.transform.DOKill();
     }
     [ContextMenu("TEST")]
    public void RadiationRingsRotating()
    {
        foreach (RadiationRingsRotationParameters item in ringsToRotate)
        {
            // Clockwise rings get -360 on Z and the others +360, which gives one full turn per
            // loop.
            Vector3 vecToUse = new Vector3(0, 0, 360);
            if (!item.ClockWise)
            {
                vecToUse = new Vector3(0, 0, 360);
            }
            else
            {
                vecToUse = new Vector3(0, 0, -360);
            }
             // LocalAxisAdd adds 360 degrees per lap, and with Restart the lap repeats forever.
             // easeType applies to each lap, so a non-linear ease changes speed within every turn.
             item.RingGameObject.DOBlendableLocalRotateBy(vecToUse,item.Speed,RotateMode.LocalAxisAdd).SetUpdate(true).SetLoops(-1, LoopType.Restart).SetEase(easeType);
        }

     }
    [ContextMenu("TEst Heart rate")]
    public void TweenHeartRate()
    {
        // The image is sent back to x 0 and its running tweens are killed, then it is set to 0
        // again on unscaled time. The loop then starts from there. Example: distance 100 and
        // duration 2 slide it from 0 to 100 over 2 seconds, then it restarts at 0.
        heartRateImage.transform.DOLocalMoveX(0, 0, false);
        heartRateImage.transform.DOKill();
        heartRateImage.transform.DOLocalMoveX(0, 0, false).SetUpdate(true);
        heartRateImage.transform.DOLocalMoveX(distance, duration, false).SetUpdate(true).SetLoops(-1, LoopType.Restart).SetEase(easeType);
    }
}
}
