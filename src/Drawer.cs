/*
 * Lets the local player open and close a drawer, shows an Open or Close prompt on the crosshair,
 * and passes the drawer state to other clients through a synchronizer. An interaction starts
 * C_DoAnimation. It flips m_Open at once, plays the player's door animation, sends the new state,
 * then eases every model transform toward the open or closed local position. Remote clients
 * receive that state in ReceiveUpdatedValue and run C_DoAnimationFromSync, which only moves the
 * models. Initialize must supply the synchronizer and component id before any state can be sent;
 * until then sends are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.MarsCoop.Synchronization;

/// <summary>
/// Drawer
/// A simple drawer system that you can use as a reference for your puzzle systems
/// </summary>
public class Drawer : InteractableObject, ISynchronizedComponent
{
    // Private
    [SerializeField] private Transform[] m_Model;
    /// <summary>
    /// Scales Time.deltaTime in the Lerp, so each frame moves the models by that fraction of the
    /// remaining distance; at 1 and 60 fps that is about 1/60 of what remains per frame.
    /// </summary>
    [Range(0.1f, 30f)] [SerializeField] private float m_AnimationSpeed = 1f;
    [SerializeField] private Collider m_Collider;
    /// <summary>
    /// Minimum seconds between accepted interactions; OnInteract ignores presses until Time.time
    /// passes m_NextTimeCanInteract.
    /// </summary>
    [Range(0.3f, 3f)] [SerializeField] private float m_InteractionThreeshold = 1f;

    /// <summary>
    /// Local positions the models ease toward; every transform in m_Model is moved to the same
    /// value.
    /// </summary>
    [Header("Functionality")] 
    [SerializeField] private Vector3 m_ClosedPosition;
    [SerializeField] private Vector3 m_OpenPosition;

    [Header("Audio")] 
    [SerializeField] private SoundPlayer m_DrawerOpen;
    [SerializeField] private SoundPlayer m_DrawerClose;

    /// <summary>
    /// Logical state, which changes as soon as an animation coroutine starts, before the models
    /// have moved.
    /// </summary>
    [SerializeField] private bool m_Open;
    public bool Open { get { return m_Open; } }
    private float m_NextTimeCanInteract;

    /// <summary>
    /// Crossair
    /// </summary>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction) 
    { 
        // While the player drags an object the drawer shows no highlight or prompt; otherwise
        // interaction is passed on as allowed.
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        base.OnRaycastStart(player, true); 
    }
    public override void OnRaycastEnd(PlayerEventHandler player)   
    {
        base.OnRaycastEnd(player);

        // Slot 0 is the message OnRaycastUpdate fills, so it is hidden and emptied when the ray
        // leaves the drawer.
        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction) 
    { 
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

        // The prompt offers the opposite of the current state.
        if (!Open)
        {
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Open));
        }
        else
        {
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Close));
        }
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        // Presses inside the cooldown are dropped: with the default 1 s threshold, a second press
        // 0.5 s after the first does nothing.
        if (Time.time > m_NextTimeCanInteract)
        {
            // Cancels any running animation, including a sync-driven one, so a new press does not
            // leave two coroutines moving the models.
            StopAllCoroutines();
            StartCoroutine(C_DoAnimation(!m_Open));

            m_NextTimeCanInteract = Time.time + m_InteractionThreeshold;

            // StartCoroutine runs C_DoAnimation up to its first yield straight away, so m_Open
            // already holds the new state here and the opening sounds play when the drawer opens.
            if (m_Open)
            {
                SoundManager.Instance.PlayOneShoot(SoundManager.Instance.envSounds, SoundManager.Instance.buildingClips, 29);
                m_DrawerOpen.PlayAtPosition(ItemSelectionMethod.RandomlyButExcludeLast, transform.position, 1f);
            }
            else
            {
                SoundManager.Instance.PlayOneShoot(SoundManager.Instance.envSounds, SoundManager.Instance.buildingClips, 30);
                m_DrawerClose.PlayAtPosition(ItemSelectionMethod.RandomlyButExcludeLast, transform.position, 1f);
            }
        }
    }

    private IEnumerator C_DoAnimation(bool open)
    {
        m_Open = open;
        
        // Handle animation and VFX/SFX first
        if (GameController.LocalPlayer.Crouch.Active)
        {
            // A crouching player is stood up and input is reset, then the sequence waits 2 s
            // before the door animation starts.
            GameController.LocalPlayer.Crouch.ForceStop();
            GameControllerSecond.RewiredInput.setDefaultInput();
            
            yield return new WaitForSeconds(2f);
        }

        PlayerAnimatorController.Instance.TriggerDoorAnimation(m_Open);
        
        // Holds the movement back 0.433 s when opening and 1.18 s when closing, after the player
        // animation is triggered.
        yield return new WaitForSeconds(m_Open ? 0.433f : 1.18f);

        PlayerAnimatorController.Instance.SetLHandTransformWithDelay(null);
        
        // Send one-time sync request to remote clients
        SendSynchronizeDrawerStateRequest();

        // Move door step by step
        Vector3 targetPosition = open ? m_OpenPosition : m_ClosedPosition;

        // Only the first model is tested, and the loop ends once it is within 0.001 of the target.
        // Because Lerp moves a fraction of what remains, the gap shrinks geometrically rather than
        // by equal steps.
        while (Vector3.Distance(m_Model[0].transform.localPosition, targetPosition) > 0.001f)
        {
            foreach (var model in m_Model)
            {
                model.transform.localPosition =
                    Vector3.Lerp(model.transform.localPosition, targetPosition, Time.deltaTime * m_AnimationSpeed);
            }

            yield return null;
        }
    }

    #region MarsCoop
    /// <summary>
    /// Set by Initialize; SendSynchronizeDrawerStateRequest does nothing while it is null or not
    /// yet initialized.
    /// </summary>
    public ISynchronizer Synchronizer { get; set; }
    public int ComponentId { get; set; }

    public List<DeclaredParameter> GetDeclaredParameters()
    {
        // Declares doorState, the only parameter that SendSynchronizeDrawerStateRequest and
        // ReceiveUpdatedValue use.
        var declaredParams = new List<DeclaredParameter>();
        
        // The sole parameter of this component
        declaredParams.Add(new DeclaredParameter("doorState", 1));

        return declaredParams;
    }

    public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
    {
        Synchronizer = synchronizer;
        ComponentId = componentId;
    }
    
    /// <summary>
    /// Send one-time updating sync request (updates all clients)
    /// </summary>
    private void SendSynchronizeDrawerStateRequest()
    {
        if (Synchronizer == null || Synchronizer.Initialized == false)
            return;

        // Sends m_Open as value index 0 of doorState.
        Synchronizer.SendValueSynchronizeRequest(ComponentId, new NetworkValue(m_Open), "doorState", 0);
    }

    /// <summary>
    /// Implemented interface function (called on client when sync value arrives)
    /// </summary>
    public void ReceiveUpdatedValue(NetworkValue value, string parameterName, int valueIndex)
    {
        // Any other parameter name is ignored.
        if (parameterName == "doorState")
        {
            bool doorState = value.BoolVal.Value;
            
            // A state equal to the local one is ignored, so a matching update does not restart the
            // movement.
            if (doorState != m_Open)
            {
                // syncOpenCoroutine holds the last sync animation, so a newer state cancels it
                // before the next one starts.
                if (syncOpenCoroutine != null)
                    StopCoroutine(syncOpenCoroutine);
                
                syncOpenCoroutine = C_DoAnimationFromSync(doorState);           // Only animation, no handling VFX/SFX here
                StartCoroutine(syncOpenCoroutine);
            }
        }
    }

    private IEnumerator syncOpenCoroutine;
    
    /// <summary>
    /// Uses the same easing as C_DoAnimation but has no crouch handling, player animation, sound or
    /// send, so receiving a state never sends one back.
    /// </summary>
    private IEnumerator C_DoAnimationFromSync(bool open)
    {
        m_Open = open;
        
        // Move door step by step
        Vector3 targetPosition = open ? m_OpenPosition : m_ClosedPosition;

        while (Vector3.Distance(m_Model[0].transform.localPosition, targetPosition) > 0.001f)
        {
            foreach (var model in m_Model)
            {
                model.transform.localPosition =
                    Vector3.Lerp(model.transform.localPosition, targetPosition, Time.deltaTime * m_AnimationSpeed);
            }

            yield return null;
        }
    }
    #endregion
}
