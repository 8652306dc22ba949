/*
 * Moves the local player to the serialized after-climb point after reinitialising and resetting
 * the camera blend, then tells the destroyed-base quest getter singleton the ladder was climbed.
 */
using System;
using UltimateSurvival;
using UnityEngine;

public class Ladder : MonoBehaviour
{
    [SerializeField] private Transform positionAfterClimb;
    
    public event Action OnClimbAction;

    public void UseLadderDestroyedBase()
    {
        CameraBlend.instance.Init(false, null);
        CameraBlend.instance.ResetBlend();
        GameController.LocalPlayer.transform.position = positionAfterClimb.position;
        MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.LadderClimbed();
    }
}
