using System.Collections;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.QuestSystem;

/// <summary>
/// Rover airlock door that adds decompression effects, quest hooks and input map handling to the
/// base door.
/// </summary>
public class RoverDoor : UltimateSurvival.Building.Door
{
    [SerializeField]
    private ParticleSystem decompressionParticles;
    [SerializeField]
    private float timeToDecompress = 1f;
    private PlayerEventHandler player;
    [SerializeField]
    private AudioSource audioDecompress;
    private bool firstUse;

    private void Awake()
    {
        // After a load, the connected door is turned to match this door's saved open state.
        DataManager.OnLoadFinish += CheckConnectedDoorState;
    }

    private void OnDestroy()
    {
        DataManager.OnLoadFinish -= CheckConnectedDoorState;
    }

    private void CheckConnectedDoorState()
    {
        if (connectedInteractableObj == null)
        {
            return;
        }

        connectedInteractableObj.GetComponent<UltimateSurvival.Building.Door>().SetRotationAfterLoad(m_Open);
    }

    protected override void onInteractBase(PlayerEventHandler player, bool useAnimation)
    {
        // Campaign quest progress
        if (isPrepareForCampaigne && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("2 OpenRoverDoor"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("2 OpenRoverDoor");
        }
        
        if (MonoSingleton<QuestController>.Instance)
        {
            MonoSingleton<QuestController>.Instance.TryCompleteMission("OpenRoverDoor");
        }

        // Interactions inside m_InteractionThreeshold seconds of the last one are ignored.
        if (Time.time > m_NextTimeCanInteract)
        {
            FPManager.Instance.BlockedByRoverDoor = true;
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
            this.player = player;
            // Cancels any animation that is still running, so a new toggle replaces it.
            StopAllCoroutines();

            if (!IsPlayerInRadius(player) & useAnimation)
            {
                // When the player is out of range and animation is wanted, the player is moved to
                // the door first and the animation starts on arrival.
                GameController.PlayerForceMover.ForceMoveTo(transform.position, delegate
                {
                    StartCoroutine(C_DoAnimation(!m_Open, useAnimation));
                }, 3f);
            }
            else
            {
                StartCoroutine(C_DoAnimation(!m_Open, useAnimation));
            }
            m_NextTimeCanInteract = Time.time + m_InteractionThreeshold;
        }
    }


    // Plays a warning sound when the door closes while the player is inside the rover.
    protected override IEnumerator C_DoAnimation(bool open, bool useAnimation)
    {
        // Saves the active input map so it can be restored after the door finishes.
        RewiredInputManager.InputMap preWaitInputMap =
            UltimateSurvivalMod.GameControllerSecond.RewiredInput.LastInputMap;
        bool thisSetDefaultInput = false;
        
        // Switches to the default map only on foot and only from a map other than Default, Rover
        // or RoverCrain. The flag makes sure only this call restores it.
        if (UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 !=
            UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle
            && UltimateSurvivalMod.GameControllerSecond.RewiredInput.LastInputMap !=
            RewiredInputManager.InputMap.Default
            && UltimateSurvivalMod.GameControllerSecond.RewiredInput.LastInputMap !=
            RewiredInputManager.InputMap.RoverCrain
            && UltimateSurvivalMod.GameControllerSecond.RewiredInput.LastInputMap !=
            RewiredInputManager.InputMap.Rover)
        {
            UltimateSurvivalMod.GameControllerSecond.RewiredInput.setDefaultInput();
            thisSetDefaultInput = true;
        }

        if (openDelay > 0f && !useAnimation && UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 !=
            UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
        {
            yield return new WaitForSeconds(openDelay);
        }

        inAnimation = true;

        // The state flips before any waiting, so m_Open already shows the target state for the
        // rest of the coroutine.
        m_Open = open;
        if (m_Open)
        {
            // Opening plays the sound, waits timeToDecompress seconds, then starts the particles.
            // Closing skips all of this.
            audioDecompress.Play();
            yield return new WaitForSeconds(timeToDecompress);
            decompressionParticles.Play();
        }

        if (useAnimation)
        {
            if (type == DoorType.ShelfDoor || type == DoorType.Door)
            {
                PlayerAnimatorController.Instance.TriggerDoorAnimation(m_Open);
                yield return new WaitForSeconds(m_Open ? .866f : 1.5f);
            }

            PlayerAnimatorController.Instance.SetLHandTransformWithDelay();
        }

        if (connectedInteractableObj)
        {
            Door connectedDoor = connectedInteractableObj.GetComponent<Door>();
            if (connectedDoor)
            {
                if (connectedDoor.IsOpen != m_Open)
                {
                    // canUse is forced true for this one call so the connected door follows even
                    // when it is disabled, then it is restored.
                    bool prevCanUse = connectedDoor.canUse;
                    connectedDoor.canUse = true;
                    connectedDoor.OnInteractWrap(player, temporaryOpener, useAnimation);
                    // temporaryOpener is used only for one linked interaction.
                    temporaryOpener = null;
                    connectedDoor.canUse = prevCanUse;
                }
            }
            else
            {
                connectedInteractableObj.OnInteract(player);
            }
        }

        if (UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 !=
            UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle
            && thisSetDefaultInput
            && UltimateSurvivalMod.GameControllerSecond.RewiredInput.LastInputMap !=
            RewiredInputManager.InputMap.RoverCrain
            && UltimateSurvivalMod.GameControllerSecond.RewiredInput.LastInputMap !=
            RewiredInputManager.InputMap.Rover)
        {
            UltimateSurvivalMod.GameControllerSecond.RewiredInput.setLastInputMap(preWaitInputMap);
        }

        // Player blocking ends before the rotation starts, not when it finishes.
        FPManager.Instance.BlockedByRoverDoor = false;

        if (DoOnOpenClose != null)
        {
            if (MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() && !m_Open)
            {
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance
                    .alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[13]);
            }
            DoOnOpenClose.Invoke(this);
        }

        Quaternion targetRotation = Quaternion.Euler(open ? m_OpenRotation : m_ClosedRotation);

        if (m_Open)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, m_DoorOpen);
        }
        else
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, m_DoorClose);
        }

        // Lerp with a deltaTime factor only approaches the target, so the loop stops within 0.5
        // degrees. Only the first model is checked.
        while (Quaternion.Angle(targetRotation, m_Model[0].transform.localRotation) > 0.5f)
        {
            foreach (Transform t in m_Model)
            {
                t.localRotation =
                    Quaternion.Lerp(t.transform.localRotation, targetRotation, Time.deltaTime * m_AnimationSpeed);
            }
            yield return null;
        }

        inAnimation = false;
    }
    
}
