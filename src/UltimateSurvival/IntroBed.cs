/*
 * Bed that lays the player down and runs the sleep animation when used. OnInteract accepts use
 * only if nothing is dragged, no item is equipped, and the bed is not locked. It also needs the
 * linked BuildStepByStep to be complete or, without one, the player to be in the light trigger or
 * inside. OnInteractCoroutine then positions the player, forces a camera change from FPP, waits
 * 6.1 seconds and calls OnlyBedSleepAnimation. With a mission controller set through Init the bed
 * works once; otherwise it unlocks again when sleep ends. The raycast methods show or hide the Use
 * prompt under matching conditions.
 */
using IntroBase;
using System.Collections;
using UltimateSurvivalMod;
using UnityEngine;
using static UltimateSurvivalMod.GameControllerSecond;

namespace UltimateSurvival
{
    public class IntroBed : InteractableObject
    {
        public Transform camPos;
        /// <summary>
        /// Set by Init. When present, the first finished sequence calls AfterSleep and sets
        /// firstSleep, which disables the bed for good.
        /// </summary>
        private IntroMissionController missionController;

        bool interactable = true;

        public void Init(IntroMissionController intro) {
            missionController = intro;
        }

        [SerializeField]
        private Transform AnimationStartPosition;

        [SerializeField]
        private Transform LookAtPoint;

        public BuildStepByStep BSBS;

        /// <summary>
        /// Once true, both OnInteract and OnRaycastStart stop responding.
        /// </summary>
        private bool firstSleep = false;

        public override void OnInteract(PlayerEventHandler player)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            if (!firstSleep && interactable && GameController.LocalPlayer.EquippedItem.Get() == null) {
                if (BSBS != null) {
                    // Progres below CompletMax means the linked build is unfinished, for example 3
                    // of 5, so the bed cannot be used yet.
                    if (BSBS.Progres < BSBS.CompletMax) {
                        return;
                    }
                }

                

                if (BSBS == null) {
                    if (!MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() && UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 != PlayerState.Inside) {
                        return;
                    }
                }


                // The camera type is cached before the coroutine may force a change of it.
                PlayerAnimatorController.Instance.CacheCamera(UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType);
                StartCoroutine(OnInteractCoroutine(player));

            }
        }

        IEnumerator OnInteractCoroutine(PlayerEventHandler player) {

            var cameratype = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler;

            GameController.LocalPlayer.Lie.TryStart();
            GameController.LocalPlayer.transform.position = this.AnimationStartPosition.position;

            // Faces the player toward LookAtPoint on the flattened plane; without one, the bed's
            // own flattened position is used as the direction.
            var rot = Quaternion.LookRotation(this.LookAtPoint == null ? FlatVector.Get(this.transform.position) : (FlatVector.Get(this.LookAtPoint.position) - FlatVector.Get(player.transform.position)));
            GameController.LocalPlayer.transform.rotation = rot;

            if (cameratype.cameraType == CameraTypeToggler.CameraType.FPP) {
                cameratype.ChangeCameraForce();
            }



            // WaitForActivity sets this back to true. After a full sequence it stays false only
            // when a mission controller is set, so that bed is used once.
            interactable = false;

            PlayerAnimatorController.Instance.SetLie(true);
            // In this branch and the next, the sequence stops here, and WaitForActivity restarts
            // the whole interaction through OnInteract once the activity has ended.
            if (player == GameController.LocalPlayer.Crouch.Active) {
                GameController.LocalPlayer.Crouch.ForceStop();
                StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Crouch));
                yield break;
            }

            if (player == GameController.LocalPlayer.Jump.Active) {
                // Force-stops the crouch activity; the jump is force-stopped inside
                // WaitForActivity.
                GameController.LocalPlayer.Crouch.ForceStop();
                StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Jump));
                yield break;
            }
            base.OnInteract(player);

            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips,
                    5);
            // Fixed delay between the start of lying down and the sleep animation.
            yield return new WaitForSeconds( 6.1f);

            // Passed with camPos to OnlyBedSleepAnimation.
            int sleepTime = 15;

            MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.OnlyBedSleepAnimation(camPos, sleepTime);

            if (missionController != null) {
                missionController.AfterSleep();
                firstSleep = true;
            } else {
                // Without a mission controller, the bed stays locked until underSleep turns false
                // and then unlocks for another use.
                while (MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.underSleep) {
                    yield return null;
                }
                interactable = true;
            }
        }

        /// <summary>
        /// Polls every 0.2 seconds until the activity stops, then waits 2 more seconds. It then
        /// unlocks the bed and calls OnInteract again, which re-runs all of its checks.
        /// </summary>
        IEnumerator WaitForActivity(PlayerEventHandler player, Activity activ) {
            interactable = false;
            activ.ForceStop();
            while (activ.Active) { 
                yield return new WaitForSeconds(0.2f);
            }
            yield return new WaitForSeconds(2f);
            interactable = true;
            OnInteract(player);

        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {

            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            // Checks the timer panel and the sleep state instead of interactable and the equipped
            // item.
            if (!firstSleep && !UltimateSurvivalMod.GameControllerSecond.TimerPanel.timePanel.enabled) {
                if (BSBS != null) {
                    if (BSBS.Progres < BSBS.CompletMax) {
                        return;
                    }
                }
                if (MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.underSleep)
                {
                    return;
                }

                if (BSBS == null) {
                    if (!MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() && UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 != PlayerState.Inside) {
                        return;
                    }
                }

                base.OnRaycastStart(player, true);
                GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
                GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
            }
        }

        // called per update loop when player is being raycasted on this object.
        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {

            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            base.OnRaycastUpdate(player, true);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);

            // Hides and clears the prompt when any blocker holds: the timer panel is open, the
            // build is unfinished, sleep is running, or, with no build linked, the player is
            // neither in the light trigger nor inside. firstSleep is not checked here.
            if (UltimateSurvivalMod.GameControllerSecond.TimerPanel.timePanel.enabled || (BSBS != null && BSBS.Progres < BSBS.CompletMax) || MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.underSleep || (BSBS == null && !MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() && UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1 != PlayerState.Inside)) {
                GameController.Crossair.listOfMessages[0].Toggle(false, false);
                GameController.Crossair.listOfMessages[0].SetText("");
                return;
            }

            if (MonoSingleton<UltimateSurvival.PlayerDayCycle>.Instance.underSleep) {
                return;
            }

            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
        }

        // called when the raycast leaves the collider. 
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            // Always hides and clears the first crosshair message, whatever state the bed is in.
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
        }

    }
}
