/*
 * Moves a dragged object so it follows the local player, and sets the player's hand IK and cable
 * constraints while dragging. setParameters must run first. It stores the reach, the lift heights
 * and the target transform, body and mesh, and it sets isAnimationDrag. While that flag is false,
 * FixedUpdate steers the object's Rigidbody velocity toward a target point if the object uses
 * fixed update, and LateUpdate writes the object's transform position directly if it does not. The
 * target comes from the player's position and facing, or from the camera's aim when the object is
 * fixedY. Start subscribes to vehicle-entry and Pipboy events to cancel the drag, and OnDestroy
 * removes those subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Animations;
using static Evlemex.OccupyMars.Utils.Keys.Keys;

public class DragableObjectController : MonoSingleton<DragableObjectController>
{
    /// <summary>
    /// Set in Start from the local player; setParameters reads its rotation, so Start must run
    /// before the first setParameters call.
    /// </summary>
    protected Transform playerTransform;
    /// <summary>
    /// The parent of the world camera, not the camera itself. The fixedY branches read its
    /// position, forward vector and pitch (eulerAngles.x).
    /// </summary>
    protected Transform cameraTransform;
    /// <summary>
    /// Right-hand IK weight, passed to StartIK together with leftWeight in ShowIK.
    /// </summary>
    [Range(0, 1)]
    public float rightWeight = 0.5f;
    [Range(0, 1)]
    public float leftWeight = 0.5f;
    /// <summary>
    /// Blend factor from the body's current velocity toward the desired velocity in each physics
    /// step. Example: current velocity 0, desired 2 m/s, lerpParam 0.35 gives 0.7 m/s. At 1 the
    /// desired velocity is used outright, and at 0 the velocity is never changed.
    /// </summary>
    public float lerpParam = 0.35f;

    /// <summary>
    /// IK targets and hints, passed to StartIK in the order RH, LH, RHH, LHH.
    /// </summary>
    [Header("IK")]
    public Transform RH;
    public Transform RHH;
    [Space(5)]
    public Transform LH;
    public Transform LHH;
    
    /// <summary>
    /// Source transform for the primary constraint in ConnetcObjectWithHand.
    /// </summary>
    [SerializeField] private Transform rightHend;
    /// <summary>
    /// Source for the second constraint when the object is held in the hand.
    /// </summary>
    [SerializeField] private Transform cablePositionTransform;
    /// <summary>
    /// Source for the primary constraint in ConnectObjectWithBody.
    /// </summary>
    [SerializeField] private Transform cableOnBodyTransform;
    /// <summary>
    /// Source for the second constraint in ConnectObjectWithBody, and for every inner cable node in
    /// ShortenCable.
    /// </summary>
    [SerializeField] private Transform cableOnBodySecondTransform;

    /// <summary>
    /// Forward reach in third-person view; the FPP variants below are used when the camera toggler
    /// reports FPP. All six reach and lift values are written only by setParameters.
    /// </summary>
    [HideInInspector]
    public float dragRange;

    [HideInInspector]
    public float dragRangeOnX;

    [HideInInspector]
    public float dragRangeFPP;

    [HideInInspector]
    public float dragRangeOnXFPP;

    public GameObject elbow;

    /// <summary>
    /// Height above the player's feet that the non-fixedY branches force onto the target's y
    /// coordinate.
    /// </summary>
    [HideInInspector]
    public float liftHeight;

    [HideInInspector]
    public float liftHeightFPP;

    /// <summary>
    /// The dragged object's transform, body and mesh, supplied by setParameters. The fixed-update
    /// path reads movingRigid without a null check, so an object with useFixedUpdate needs a
    /// Rigidbody passed in.
    /// </summary>
    protected Transform movingTransform;
    protected Rigidbody movingRigid;
    protected MeshFilter movingMesh;

    /// <summary>
    /// Starts true, so neither update loop moves anything until setParameters passes false.
    /// </summary>
    private bool isAnimationDrag = true;
    [HideInInspector]
    public CameraTypeToggler camToogler;

    /// <summary>
    /// Rotation input axes, multiplied by ROTATE_SPEED. A value of exactly zero yields no rotation
    /// on that axis.
    /// </summary>
    public float rotateObjectY;
    public float rotateObjectX;

    public DragBuilderPart CurrentDragBuilderPart;
    /// <summary>
    /// Yaw offset kept relative to the player in autoRotate mode. setParameters seeds it and the
    /// fixed-update autoRotate branches add to it each step.
    /// </summary>
    public Vector3 rotationOffset;

    /// <summary>
    /// Caches references and subscribes the handlers that OnDestroy later removes.
    /// </summary>
    void Start()
    {
        playerTransform = GameController.LocalPlayer.GetComponent<Transform>();
        cameraTransform = GameController.WorldCamera.transform.parent;
        camToogler = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler;

        // Any player state change triggers tryStopPlayerState, which ends the drag only for the
        // vehicle state.
        UltimateSurvivalMod.GameControllerSecond.OnPlayerStateChange += tryStopPlayerState;
        UltimateSurvivalMod.GameControllerSecond.PipboyOpen += tryStopDrag;
        
    }

    /// <summary>
    /// Physics path: runs only for objects with useFixedUpdate and moves them by setting velocity,
    /// so collisions still apply. LateUpdate handles the other objects.
    /// </summary>
    private void FixedUpdate()
    {
        if (isAnimationDrag)
        {
            return;
        }

        // No selected object means nothing moves this step.
        DragableObject draggableObject = GameController.LocalPlayer.SelectedDragableObject.Get();
        if (draggableObject != null)
        {
            if (draggableObject.useFixedUpdate)
            {
                // Not fixedY: the target lies in front of the player's body at a fixed height,
                // whatever the camera pitch.
                if (!draggableObject.fixedY)
                {
                    if (camToogler.cameraType == CameraTypeToggler.CameraType.FPP)
                    {
                        Vector3 pos;
                        if (movingMesh)
                        {
                            // Difference between the object's pivot and its mesh bounds centre in
                            // world space. Adding it to the target places the mesh centre, not the
                            // pivot, at the target point. Because y is overwritten afterwards,
                            // only the horizontal part of the offset has any effect here.
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            pos = GameController.LocalPlayer.transform.position + posOffset +
                                GameController.LocalPlayer.transform.forward * dragRangeFPP +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP;
                        }
                        else
                        {
                            pos = GameController.LocalPlayer.transform.position +
                                GameController.LocalPlayer.transform.forward * dragRangeFPP +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP;
                        }

                        // Replaces the vertical coordinate, so the object stays at the player's
                        // height plus liftHeightFPP.
                        pos.y = playerTransform.position.y + liftHeightFPP;
                        Vector3 moveForce = pos - movingTransform.position;
                        // Proportional gain: a 0.2 m gap asks for 2 m/s. lerpParam then smooths
                        // the result against the current velocity.
                        moveForce *= 10f;
                        moveForce = Vector3.Lerp(movingRigid.velocity, moveForce, lerpParam);
                        movingRigid.velocity = moveForce;
                        if (draggableObject.autoRotate)
                        {
                            // Each physics step adds ROTATE_SPEED * rotateObjectY degrees of yaw.
                            // The angular velocity is zeroed and the rotation is set outright to
                            // the player's rotation plus the accumulated offset, so the object
                            // turns with the player.
                            rotationOffset += new Vector3(0, rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY, 0);
                            movingRigid.angularVelocity = Vector3.zero;
                            movingRigid.MoveRotation(
                                Quaternion.Euler(playerTransform.rotation.eulerAngles + rotationOffset));
                        }
                        else
                        {
                            // Y input spins the object about world up. X input spins it about the
                            // negated horizontal right axis of the player: with local yaw θ the
                            // axis is (-cos θ, 0, sin θ). At yaw 0 that is world -X, and at yaw 90
                            // it is world +Z.
                            movingRigid.angularVelocity = new Vector3(
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                -Mathf.Cos(Mathf.Deg2Rad * playerTransform.localEulerAngles.y), 
                                rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY, 
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                Mathf.Sin(Mathf.Deg2Rad * playerTransform.localEulerAngles.y)
                                );
                        }
                    }
                    else
                    {
                        // Third-person counterpart of the branch above, using dragRange,
                        // dragRangeOnX and liftHeight.
                        Vector3 pos;
                        if (movingMesh)
                        {
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            pos = GameController.LocalPlayer.transform.position + posOffset +
                                GameController.LocalPlayer.transform.forward * dragRange +
                                GameController.LocalPlayer.transform.right * dragRangeOnX;
                        }
                        else
                        {
                            pos = GameController.LocalPlayer.transform.position +
                                GameController.LocalPlayer.transform.forward * dragRange +
                                GameController.LocalPlayer.transform.right * dragRangeOnX;
                        }

                        pos.y = playerTransform.position.y + liftHeight;
                        Vector3 moveForce = pos - movingTransform.position;
                        moveForce *= 10f;
                        moveForce = Vector3.Lerp(movingRigid.velocity, moveForce, lerpParam);
                        movingRigid.velocity = moveForce;

                        if (draggableObject.autoRotate)
                        {
                            rotationOffset += new Vector3(0, rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY, 0);
                            movingRigid.angularVelocity = Vector3.zero;
                            movingRigid.MoveRotation(
                                Quaternion.Euler(playerTransform.rotation.eulerAngles + rotationOffset));
                        }
                        else
                        {
                            movingRigid.angularVelocity = new Vector3(
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                -Mathf.Cos(Mathf.Deg2Rad * playerTransform.localEulerAngles.y),
                                rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY,
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                Mathf.Sin(Mathf.Deg2Rad * playerTransform.localEulerAngles.y)
                            );
                        }
                    }
                }
                else
                {
                    // fixedY: the target follows the camera's aim, including its pitch, and no
                    // lift height is forced onto y.
                    if (camToogler.cameraType == CameraTypeToggler.CameraType.FPP)
                    {
                        float lerpFactorPOV;
                        // Unity reports pitch from 0 to 360: below 100 means looking down, and 360
                        // minus the angle gives the upward tilt. Example: 35° down gives 35/70 =
                        // 0.5, and an angle of 330 gives 30/70 ≈ 0.43. The Coserp result, plus 1,
                        // multiplies the forward reach.
                        if (cameraTransform.eulerAngles.x < 100)
                        {
                            lerpFactorPOV = Mathfx.Coserp(0f, 1f, cameraTransform.eulerAngles.x / 70f);
                        }
                        else
                        {
                            lerpFactorPOV = Mathfx.Coserp(0f, 1f, (360f - cameraTransform.eulerAngles.x) / 70f);
                        }

                        Vector3 pos;
                        if (movingMesh)
                        {
                            // Only this branch falls back to a MeshFilter on a child and, if none
                            // is found, uses a zero offset.
                            MeshFilter meshFilter = movingTransform.GetComponent<MeshFilter>();
                            if (meshFilter == null)
                            {
                                meshFilter = movingTransform.GetComponentInChildren<MeshFilter>();
                            }

                            Vector3? meshCenter = meshFilter != null ? meshFilter.mesh.bounds.center : (Vector3?)null;
                            Vector3 posOffset = Vector3.zero;
                            if (meshCenter.HasValue)
                            {
                                posOffset = movingTransform.position -
                                    movingTransform.transform.TransformPoint(meshCenter.Value);
                            }
                            // Target = camera position + offset + camera forward * reach * (1 +
                            // pitch factor) + player right * side offset.
                            pos = cameraTransform.position + posOffset +
                                (cameraTransform.forward * dragRangeFPP * (1f + lerpFactorPOV)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP;
                        }
                        else
                        {
                            pos = cameraTransform.position +
                                (cameraTransform.forward * dragRangeFPP * (1f + lerpFactorPOV)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP;
                        }

                        Vector3 moveForce = pos - movingTransform.position;
                        // Higher gain (13.5) than the fixed-height branches. Here y is not
                        // overridden, so the object also chases the camera's vertical aim.
                        moveForce *= 13.5f;
                        moveForce = Vector3.Lerp(movingRigid.velocity, moveForce, lerpParam);
                        movingRigid.velocity = moveForce;
                        if (draggableObject.autoRotate)
                        {
                            rotationOffset += new Vector3(0, rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY, 0);
                            movingRigid.angularVelocity = Vector3.zero;
                            movingRigid.MoveRotation(
                                Quaternion.Euler(playerTransform.rotation.eulerAngles + rotationOffset));
                        }
                        else
                        {
                            movingRigid.angularVelocity = new Vector3(
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                -Mathf.Cos(Mathf.Deg2Rad * playerTransform.localEulerAngles.y), 
                                rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY, 
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                Mathf.Sin(Mathf.Deg2Rad * playerTransform.localEulerAngles.y)
                                );
                        }
                    }
                    else
                    {
                        float lerpFactorTPP;
                        // Downward pitch is scaled by 90 here, while upward pitch is still scaled
                        // by 70.
                        if (cameraTransform.eulerAngles.x < 100)
                        {
                            lerpFactorTPP = Mathfx.Coserp(0f, 1f, cameraTransform.eulerAngles.x / 90f);
                        }
                        else
                        {
                            lerpFactorTPP = Mathfx.Coserp(0f, 1f, (360f - cameraTransform.eulerAngles.x) / 70f);
                        }

                        Vector3 pos;
                        if (movingMesh)
                        {
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            pos = cameraTransform.position + posOffset +
                                (cameraTransform.forward * dragRange * (1f + lerpFactorTPP)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnX;
                        }
                        else
                        {
                            pos = cameraTransform.position +
                                (cameraTransform.forward * dragRange * (1f + lerpFactorTPP)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnX;
                        }

                        Vector3 moveForce = pos - movingTransform.position;
                        moveForce *= 13.5f;
                        moveForce = Vector3.Lerp(movingRigid.velocity, moveForce, lerpParam);
                        movingRigid.velocity = moveForce;

                        if (draggableObject.autoRotate)
                        {
                            rotationOffset += new Vector3(0, rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY, 0);
                            movingRigid.angularVelocity = Vector3.zero;
                            movingRigid.MoveRotation(
                                Quaternion.Euler(playerTransform.rotation.eulerAngles + rotationOffset));
                        }
                        else
                        {
                            movingRigid.angularVelocity = new Vector3(
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                -Mathf.Cos(Mathf.Deg2Rad * playerTransform.localEulerAngles.y),
                                rotateObjectY == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectY,
                                rotateObjectX == 0 ? 0 : Values.DragableValue.ROTATE_SPEED * rotateObjectX *
                                Mathf.Sin(Mathf.Deg2Rad * playerTransform.localEulerAngles.y)
                            );
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs after the frame's animation and movement. Objects without useFixedUpdate are snapped
    /// straight to the target, bypassing physics.
    /// </summary>
    private void LateUpdate()
    {
        if (isAnimationDrag)
        {
            return;
        }

        DragableObject draggableObject = GameController.LocalPlayer.SelectedDragableObject.Get();
        if (draggableObject != null)
        {
            if (!draggableObject.useFixedUpdate)
            {
                if (!draggableObject.fixedY)
                {
                    // Same targets as the physics path, except that the position is assigned
                    // directly instead of being reached through velocity.
                    if (camToogler.cameraType == CameraTypeToggler.CameraType.FPP)
                    {
                        Vector3 pos;
                        if (movingMesh)
                        {
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            pos = GameController.LocalPlayer.transform.position + posOffset +
                                GameController.LocalPlayer.transform.forward * dragRangeFPP +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP;
                        }
                        else
                        {
                            pos = GameController.LocalPlayer.transform.position +
                                GameController.LocalPlayer.transform.forward * dragRangeFPP +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP;
                        }

                        pos.y = playerTransform.position.y + liftHeightFPP;
                        movingTransform.position = pos;
                    }
                    else
                    {
                        Vector3 pos;
                        if (movingMesh)
                        {
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            pos = GameController.LocalPlayer.transform.position + posOffset +
                                GameController.LocalPlayer.transform.forward * dragRange +
                                GameController.LocalPlayer.transform.right * dragRangeOnX;
                        }
                        else
                        {
                            pos = GameController.LocalPlayer.transform.position +
                                GameController.LocalPlayer.transform.forward * dragRange +
                                GameController.LocalPlayer.transform.right * dragRangeOnX;
                        }

                        pos.y = playerTransform.position.y + liftHeight;
                        movingTransform.position = pos;
                    }
                }
                else
                {
                    if (camToogler.cameraType == CameraTypeToggler.CameraType.FPP)
                    {
                        // The pitch factor is computed exactly as in FixedUpdate, but this branch
                        // reads the MeshFilter on the object itself only, with no child fallback.
                        float lerpFactorPOV;
                        if (cameraTransform.eulerAngles.x < 100)
                        {
                            lerpFactorPOV = Mathfx.Coserp(0f, 1f, cameraTransform.eulerAngles.x / 70f);
                        }
                        else
                        {
                            lerpFactorPOV = Mathfx.Coserp(0f, 1f, (360f - cameraTransform.eulerAngles.x) / 70f);
                        }

                        Vector3 pos;
                        if (movingMesh)
                        {
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            // Adds 0.75 m along the player's forward vector on top of the
                            // camera-based reach. The physics path has no such term.
                            pos = cameraTransform.position + posOffset +
                                (cameraTransform.forward * dragRangeFPP * (1f + lerpFactorPOV)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP +
                                GameController.LocalPlayer.transform.forward * 0.75f;
                        }
                        else
                        {
                            pos = cameraTransform.position +
                                (cameraTransform.forward * dragRangeFPP * (1f + lerpFactorPOV)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnXFPP +
                                GameController.LocalPlayer.transform.forward * 0.75f;
                        }

                        // Keeps the object between the player's feet and 1.8 m above them.
                        // Example: player y = 10 and target y = 12.3 gives 11.8.
                        pos.y = Mathf.Clamp(pos.y, playerTransform.position.y, playerTransform.position.y + 1.8f);

                        movingTransform.position = pos;
                    }
                    else
                    {
                        float lerpFactorTPP;
                        if (cameraTransform.eulerAngles.x < 100)
                        {
                            lerpFactorTPP = Mathfx.Coserp(0f, 1f, cameraTransform.eulerAngles.x / 90f);
                        }
                        else
                        {
                            lerpFactorTPP = Mathfx.Coserp(0f, 1f, (360f - cameraTransform.eulerAngles.x) / 70f);
                        }

                        Vector3 pos;
                        if (movingMesh)
                        {
                            Vector3 posOffset = movingTransform.position -
                                movingTransform.transform.TransformPoint(
                                    movingTransform.GetComponent<MeshFilter>().mesh.bounds.center);
                            pos = cameraTransform.position + posOffset +
                                (cameraTransform.forward * dragRange * (1f + lerpFactorTPP)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnX +
                                GameController.LocalPlayer.transform.forward * 0.75f;
                        }
                        else
                        {
                            pos = cameraTransform.position +
                                (cameraTransform.forward * dragRange * (1f + lerpFactorTPP)) +
                                GameController.LocalPlayer.transform.right * dragRangeOnX +
                                GameController.LocalPlayer.transform.forward * 0.75f;
                        }

                        pos.y = Mathf.Clamp(pos.y, playerTransform.position.y, playerTransform.position.y + 1.8f);

                        movingTransform.position = pos;
                    }
                }

                // Snaps the object to the player's rotation, ignoring rotationOffset and the
                // rotation inputs.
                if (draggableObject.autoRotate)
                {
                    movingTransform.rotation = playerTransform.rotation;
                }
            }
        }
    }

    /// <summary>
    /// Detaches from the same two events Start subscribed to.
    /// </summary>
    private void OnDestroy()
    {
        UltimateSurvivalMod.GameControllerSecond.OnPlayerStateChange -= tryStopPlayerState;
        UltimateSurvivalMod.GameControllerSecond.PipboyOpen -= tryStopDrag;
    }

    /// <summary>
    /// Called on the Pipboy-open event; it asks the player's drag component to stop.
    /// </summary>
    public void tryStopDrag()
    {
        GameController.LocalPlayer.DragObject.TryStop();
    }

    /// <summary>
    /// Checks the player state after each change and ends the drag only when it is Vehicle.
    /// </summary>
    private void tryStopPlayerState()
    {
        if (UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 == UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
        {
            GameController.LocalPlayer.DragObject.TryStop();
        }
    }

    /// <summary>
    /// Prepares the animator for dragging: it turns layer 2 on, layer 3 off and sets TOOL_ID to 6,
    /// then starts hand IK on the configured targets.
    /// </summary>
    public void ShowIK()
    {
        // Layer weights change only when they sit at exactly 0 or 1; an intermediate weight is
        // left alone.
        if (Mathf.Approximately(PlayerAnimatorController.Instance.animator.GetLayerWeight(2), 0))
        {
            PlayerAnimatorController.Instance.animator.SetLayerWeight(2, 1);
        }

        if (Mathf.Approximately(PlayerAnimatorController.Instance.animator.GetLayerWeight(3), 1))
        {
            PlayerAnimatorController.Instance.animator.SetLayerWeight(3, 0);
        }

        PlayerAnimatorController.Instance.animator.SetInteger(PlayerAnimatorKeys.TOOL_ID, 6);


        PlayerAnimatorController.Instance.StartIK(RH, LH, RHH, LHH, rightWeight, leftWeight);

        // Clears pending DRAW and HOLSTER triggers and the SWAP_TOOL flag, so no tool draw or
        // holster transition fires over the drag pose.
        if (PlayerAnimatorController.Instance.animator)
        {
            PlayerAnimatorController.Instance.animator.ResetTrigger(PlayerAnimatorKeys.DRAW);
            PlayerAnimatorController.Instance.animator.ResetTrigger(PlayerAnimatorKeys.HOLSTER);
            PlayerAnimatorController.Instance.animator.SetBool(PlayerAnimatorKeys.SWAP_TOOL, false);
        }

        
    }

    /// <summary>
    /// Attaches the object to the right hand, and its second point to cablePositionTransform. Each
    /// constraint is expected to hold at most one source: after RemoveSource(0) the new source
    /// lands at index 0, which is where SetTranslationOffset applies the offset.
    /// </summary>
    public void ConnetcObjectWithHand(ParentConstraint parentConstraint, ParentConstraint secondParentConstraint)
    {
        // Logs which selected object is being attached.
        print($"Connect object with hand: {GameController.LocalPlayer.SelectedDragableObject.Get()}");
        if (parentConstraint.sourceCount > 0)
        {
            parentConstraint.RemoveSource(0);
        }

        if (secondParentConstraint.sourceCount > 0)
        {
            secondParentConstraint.RemoveSource(0);
        }

        parentConstraint.AddSource(new ConstraintSource { sourceTransform = rightHend, weight = 1});
        parentConstraint.SetTranslationOffset(0,new Vector3(-0.05f,0.08f,-0.04f));
        parentConstraint.constraintActive = true;

        secondParentConstraint.AddSource(new ConstraintSource { sourceTransform = cablePositionTransform, weight = 1 });
        secondParentConstraint.constraintActive = true;
    }

    /// <summary>
    /// Binds the cable's inner nodes to cableOnBodySecondTransform, skipping the first two and last
    /// two nodes. Example: 10 nodes binds indices 2 through 7. With fewer than 5 nodes the loop
    /// does nothing. Nodes without a ParentConstraint are skipped.
    /// </summary>
    public void ShortenCable(List<CableSystemNode> nodes)
    {
        for (int i = 2; i < nodes.Count - 2; i++)
        {
            if (nodes[i].TryGetComponent(out ParentConstraint parentConstraint))
            {
                parentConstraint.AddSource(new ConstraintSource { sourceTransform = cableOnBodySecondTransform, weight = 1 });
                parentConstraint.constraintActive = true;
            }
        }
    }

    /// <summary>
    /// Undoes ShortenCable over the same index range. It removes only the first source of each node
    /// and disables the constraint so the node moves freely again.
    /// </summary>
    public void LengthenCable(List<CableSystemNode> nodes)
    {
        for (int i = 2; i < nodes.Count - 2; i++)
        {
            if (nodes[i].TryGetComponent(out ParentConstraint parentConstraint))
            {
                if (parentConstraint.sourceCount > 0)
                {
                    parentConstraint.RemoveSource(0);
                }
                parentConstraint.constraintActive = false;
            }
        }
    }


    /// <summary>
    /// Same sequence as ConnetcObjectWithHand, but both constraints are bound to points on the body
    /// instead of the hand and cable-position transforms.
    /// </summary>
    public void ConnectObjectWithBody(ParentConstraint parentConstraint, ParentConstraint secondParentConstraint)
    {
        print($"Connect object with body: {GameController.LocalPlayer.SelectedDragableObject.Get()}");
        if (parentConstraint.sourceCount > 0)
        {
            parentConstraint.RemoveSource(0);
        }

        if (secondParentConstraint.sourceCount > 0)
        {
            secondParentConstraint.RemoveSource(0);
        }
        parentConstraint.AddSource(new ConstraintSource { sourceTransform = cableOnBodyTransform, weight = 1 });
        parentConstraint.SetTranslationOffset(0,new Vector3(-0.05f,0.08f,-0.04f));
        parentConstraint.constraintActive = true;

        secondParentConstraint.AddSource(new ConstraintSource { sourceTransform = cableOnBodySecondTransform, weight = 1 });
        secondParentConstraint.constraintActive = true;
    }

    /// <summary>
    /// TOOL_ID goes to 0 at once, while the layer reset is delayed by half a second.
    /// </summary>
    public void HideIK()
    {
        StartCoroutine(CleraAnimatorMaskCourtine(0.5f));

        PlayerAnimatorController.Instance.animator.SetInteger(PlayerAnimatorKeys.TOOL_ID, 0);
    }

    /// <summary>
    /// After the wait, the animator layers are reset only if the player has no item equipped;
    /// otherwise the item's animation setup is kept.
    /// </summary>
    private IEnumerator CleraAnimatorMaskCourtine(float time)
    {
        yield return new WaitForSeconds(time);
        if (GameController.LocalPlayer.EquippedItem.Get() == null)
        {
            PlayerAnimatorController.Instance.ResetLayer();
        }
    }

    /// <summary>
    /// Must be called after Start and before dragging; dragTransform must be non-null because its
    /// rotation is read. dragRigid and dragMesh default to null, which leaves the mesh offset off
    /// and is fine only for LateUpdate-driven objects.
    /// </summary>
    public void setParameters (float dragRange, float dragRangeOnX, float liftHeight, float dragRangeFPP, float dragRangeOnXFPP, float liftHeightFPP, Transform dragTransform, bool isAnimationDrag, Rigidbody dragRigid = null, MeshFilter dragMesh = null)
    {
        this.dragRange = dragRange;
        this.dragRangeOnX = dragRangeOnX;
        this.liftHeight = liftHeight;
        this.dragRangeFPP = dragRangeFPP;
        this.dragRangeOnXFPP = dragRangeOnXFPP;
        this.liftHeightFPP = liftHeightFPP;
        movingTransform = dragTransform;
        this.isAnimationDrag = isAnimationDrag;
        movingRigid = dragRigid;
        movingMesh = dragMesh;
        // Seeds the relative rotation so autoRotate keeps the pickup orientation. Example: object
        // yaw 90 and player yaw 30 gives an offset of 60, so the object stays 60° ahead of the
        // player's heading.
        rotationOffset = dragTransform.rotation.eulerAngles - playerTransform.rotation.eulerAngles;
    }

}
