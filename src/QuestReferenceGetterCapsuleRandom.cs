/*
 * Holds scene references for a capsule quest and moves the player to a stored transform after a
 * conversation, blending the camera around the move. It also exposes an NPC object, an item object
 * and the target list to quest steps.
 */
using Evlemex.OccupyMars.NPC;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Serialization;
using Evlemex.OccupyMars.Utils.Keys;

public class QuestReferenceGetterCapsuleRandom : QuestReferenceGetter, ICameraBlend
{
    public List<Transform> capsuleRandomTriggerAfterConversationWithGarry = new List<Transform>();
    [SerializeField]
    private GameObject antidepresantsDoctorBingoQuestGameObject;
    [SerializeField]
    private GameObject garryNpcGameObject;

    /// <summary>
    /// Empty callback required by ICameraBlend; nothing happens when a blend finishes.
    /// </summary>
    public void OnBlendFinished()
    {
        
    }

    /// <summary>
    /// Starts a blend, resets it and starts the reverse blend, then copies the first list entry's
    /// position and rotation to the player. The list must hold at least one transform.
    /// </summary>
    public void AfterConversationWithGarryMovePlayer()
    {
        CameraBlend.instance.Init(true, this, Values.UtilsValues.CAMERA_BLEND_DURATION);
        CameraBlend.instance.ResetBlend();
        CameraBlend.instance.Init(false, this, Values.UtilsValues.CAMERA_BLEND_DURATION);

        GameController.LocalPlayer.transform.position = capsuleRandomTriggerAfterConversationWithGarry[0].position;
        GameController.LocalPlayer.transform.rotation = capsuleRandomTriggerAfterConversationWithGarry[0].rotation;
    }

    public GameObject GetGarryNpcGameObject()
    {
        return garryNpcGameObject;
    }

    public List<Transform> GetCapsuleRandomTriggerAfterConversationWithGarry()
    {
        return capsuleRandomTriggerAfterConversationWithGarry;
    }

    public GameObject GetGameObjectAntidepresantsDoctorBingo()
    {
        return antidepresantsDoctorBingoQuestGameObject;
    }
}
