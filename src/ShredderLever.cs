/*
 * Interactable lever. When the player is not dragging and the inherited cooldown has passed, it
 * walks the player over if needed, fires OnOpen or OnClose, and rotates the lever mesh while the
 * player's lever animation plays. MoveLever gives the same rotation without the events or the
 * player animation.
 */
using System.Collections;
using Evlemex.OccupyMars.Utils;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

public class ShredderLever : DoOnInteract, IIrisOpener
{
    [SerializeField] private Transform Lever; //the actual mesh of lever in hierarchy
    private bool isOpen;
    [SerializeField] private Vector3 closedRotation; //default position of lever at start
    [SerializeField] private Vector3 openRotation; //closed and open position are not related to doors openning
    [SerializeField] private float animSpeed; //Lerp multiply
    [SerializeField] private float duration; //lerp duration
    [SerializeField] private UnityEvent OnOpen;
    [SerializeField] private UnityEvent OnClose;

    private void Start()
    {
        isOpen = false;
        Lever.transform.localRotation = Quaternion.Euler(closedRotation);
    }


    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        // lastTimeInteract and timeAfterInteract come from DoOnInteract. base.OnInteract runs
        // whenever the cooldown passes, even when Lever is unset.
        if (Time.time >= lastTimeInteract + timeAfterInteract)
        {
            lastTimeInteract = Time.time;

            if (Lever != null)
            {
                if (!IsPlayerInRadius(player))
                {
                    // A player who is out of range is force-moved toward the renderer's bounds
                    // centre, or the transform position if there is no renderer, and ChangeState
                    // runs from the move callback.
                    Vector3 position = transform.TryGetComponent(out Renderer r)
                        ? r.bounds.center
                        : transform.position;
                    GameController.PlayerForceMover.ForceMoveTo(position, () => { ChangeState(player); }, 1.2f);
                }
                else
                    ChangeState(player);
            }

            base.OnInteract(player);
        }
    }

    private void ChangeState(PlayerEventHandler player)
    {
        // Events follow the state before the toggle. While isOpen is false, OnClose fires and the
        // lever heads to openRotation; the coroutine then sets isOpen to true, so the next use
        // fires OnOpen and goes back to closedRotation.
        if (isOpen)
            OnOpen.Invoke();
        else
            OnClose.Invoke();

        StartCoroutine(C_DoAnimation(player, isOpen));
    }

    IEnumerator C_DoAnimation(PlayerEventHandler player, bool open)
    {
        if (player.Crouch.Active)
        {
            player.Crouch.ForceStop();
            UltimateSurvivalMod.GameControllerSecond.RewiredInput.setDefaultInput();
            yield return new WaitForSeconds(2);
        }

        PlayerAnimatorController.Instance.TriggerLeverOpenAnimation(transform);
        PlayerAnimatorController.Instance.IrisOpeners.Add(this);
        isOpen = open;

        Quaternion targetRotation = Quaternion.Euler(open ? closedRotation : openRotation);

        float actualTime = 0;
        // Each frame the lever covers a deltaTime*animSpeed fraction of the remaining rotation,
        // and after duration seconds the loop stops wherever the lever is.
        while (actualTime < duration)
        {
            Lever.transform.localRotation =
                Quaternion.Lerp(Lever.transform.localRotation, targetRotation, Time.deltaTime * animSpeed);


            actualTime += Time.deltaTime;

            yield return null;
        }

        isOpen = !isOpen;
    }

    private bool IsPlayerInRadius(PlayerEventHandler player)
    {
        // Height only rejects a player more than 0.3 above the lever; a lower player passes this
        // check, and the flat distance must then be under 1.
        if (player.transform.position.y - transform.position.y > 0.3f)
        {
            return false;
        }

        Vector3 playerPosition = FlatVector.Get(player.transform.position);
        Vector3 leverPosition = FlatVector.Get(transform.position);

        return Vector3.Distance(playerPosition, leverPosition) < 1f;
    }


    /// <summary>
    /// Same rotation and isOpen toggle as C_DoAnimation, without events, crouch handling or player
    /// animation.
    /// </summary>
    public IEnumerator MoveLever(bool open)
    {
        isOpen = open;

        Quaternion targetRotation = Quaternion.Euler(open ? closedRotation : openRotation);

        float actualTime = 0;
        while (actualTime < duration)
        {
            Lever.transform.localRotation =
                Quaternion.Lerp(Lever.transform.localRotation, targetRotation, Time.deltaTime * animSpeed);


            actualTime += Time.deltaTime;

            yield return null;
        }

        isOpen = !isOpen;
    }


    public void PlayLeverAnimation()
    {
    }

    public void DiscardLHandAim()
    {
        PlayerAnimatorController.Instance.SetLHandTransform(null);
    }
}
