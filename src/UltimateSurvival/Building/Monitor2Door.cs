/*
 * A door that also drives a Monitor2 and a BoxCollider: opening passes the open state to the
 * monitor and disables the collider at once, while closing does both only after the swing ends.
 * Each press is throttled, may forward to a connected interactable, then starts a coroutine that
 * waits out crouching, plays the player's door animation and rotates every model part.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvivalMod;

namespace UltimateSurvival.Building
{
    public class Monitor2Door : Door
    {
        [SerializeField]
        private Monitor2 monitorToDesable;
        [SerializeField]
        private BoxCollider colliderToDesable;

        public override void OnInteractLoad(PlayerEventHandler player)
        {
            Interaction(player, false);
        }

        public override void OnInteract(PlayerEventHandler player)
        {
            Interaction(player, true);
        }
        private void Interaction(PlayerEventHandler player, bool useAnimation)
        {
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;
            if (!canUse)
            {
                Debug.Log("Tutorial lock");
                return;
            }

            SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5);
            // Throttle: with m_InteractionThreeshold 1 and a press at Time.time 10, further
            // presses are ignored until after 11.
            if (Time.time > m_NextTimeCanInteract)
            {
                if (connectedInteractableObj)
                {
                    SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5);
                    var lockDoor = connectedInteractableObj.GetComponent<Door>();
                    if (lockDoor)
                    {
                        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5);
                        // The connected door's canUse is forced true only for this call, then
                        // restored, leaving its stored lock state unchanged.
                        bool tmp = lockDoor.canUse;
                        lockDoor.canUse = true;
                        connectedInteractableObj.OnInteract(player);
                        lockDoor.canUse = tmp;
                    }
                    else
                        connectedInteractableObj.OnInteract(player);
                }

                // Stopping the running swing lets a new press reverse the door instead of two
                // coroutines rotating the same models.
                StopAllCoroutines();
                StartCoroutine(C_DoAnimation(!m_Open, useAnimation));
                m_NextTimeCanInteract = Time.time + m_InteractionThreeshold;

                // StartCoroutine runs C_DoAnimation up to its first yield, which already set
                // m_Open, so the sound matches the new state.
                if (m_Open)
                    SoundManager.Instance.PlayClip(_as, m_DoorOpen);
                else
                    SoundManager.Instance.PlayClip(_as, m_DoorClose);
            }
        }


        protected override IEnumerator C_DoAnimation(bool open, bool onLoad)
        {
            if (m_Collider)
                m_Collider.enabled = false;

            m_Open = open;

            Quaternion targetRotation;

            if (m_Open)
            {
                monitorToDesable.ChangeStateOnOpen(m_Open);
                colliderToDesable.enabled = !m_Open;
                targetRotation = Quaternion.Euler(m_OpenRotation);
            }
            else
            {
                targetRotation = Quaternion.Euler(m_ClosedRotation);
            }

            // A crouching player is stood up and input reset, then the swing waits two seconds.
            if (GameController.LocalPlayer.Crouch.Active)
            {
                GameController.LocalPlayer.Crouch.ForceStop();
                GameControllerSecond.RewiredInput.setDefaultInput();
                yield return new WaitForSeconds(2);
            }

            PlayerAnimatorController.Instance.TriggerDoorAnimation(m_Open);

            // Rotation starts only after the hand animation: 0.433 s when opening, 1.18 s when
            // closing.
            float animationTime = m_Open ? 0.433f : 1.18f;
            yield return new WaitForSeconds(animationTime);
            PlayerAnimatorController.Instance.SetLHandTransform(null);

            // Each step moves a part by the fraction Time.deltaTime * m_AnimationSpeed of its
            // remaining angle, so the gap shrinks geometrically. Only the first model part is
            // checked against the 0.5 degree stop.
            while (Quaternion.Angle(targetRotation, m_Model[0].transform.localRotation) > 0.5f)
            {
                foreach (var obj in m_Model)
                {
                    obj.localRotation = Quaternion.Lerp(obj.transform.localRotation, targetRotation, Time.deltaTime * m_AnimationSpeed);
                }

                yield return new WaitForSeconds(0.01f);
            }

            if (m_Collider)
                m_Collider.enabled = true;          

            // When closing, the monitor and collider are restored only here, after the rotation.
            if (!m_Open)
            {
                monitorToDesable.ChangeStateOnOpen(m_Open);
                colliderToDesable.enabled = !m_Open;
            }
        }
    }
}
