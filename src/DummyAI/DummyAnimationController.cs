/*
 * Drives an NPC's Animator through one integer parameter named after animationType, and randomizes
 * its playback speed. On enable it either cycles random clip numbers or holds a forced one. Player
 * trigger enter and exit fade a head look-at IK weight in and out over lerpDuration. That weight
 * is mirrored to an optional HeadAnimationController, and OnAnimatorIK applies it toward
 * lookTarget, which Start points at the MouseLook look root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DynamicCharacterAnimations;
using RootMotion;
using UltimateSurvival;

namespace DummyAI
{
    public class DummyAnimationController : MonoBehaviour
    {
        public Animator animator;

        /// <summary>
        /// The enum value's name, from ToString, is used as the Animator integer parameter name in
        /// every SetInteger call below.
        /// </summary>
        public AnimType animationType;
        public bool forceAnimation;
        public int forcedAnimationNumber;
        [Tooltip("Wether npc should look at player when its neraby or not.")]
        public bool LookAtPlayer;
        [SerializeField]
        private Transform lookTarget;
        private bool EnabledIK = false;

        private bool isLookingIK;
        //how much the ik is affecting the animator
        private float IKLookInfluence = 0;
        [SerializeField]
        private HeadAnimationController headAnimator;

        //lerp Duration
        private const float lerpDuration = 0.7f;
        private void OnEnable()
        {   // set to 1 idle state
            // The float overload returns a value from 0.85 to 1, so several NPCs on the same clip
            // play at slightly different rates.
            animator.speed = UnityEngine.Random.Range((float)0.85, 1);
            if (!forceAnimation)
            {
                animator.SetInteger(animationType.ToString(), 1);
                StartCoroutine(PickRandomAnimation());
            }
            else
            {
                // ActivityInt jumps straight to the forced number, while every other type first
                // shows clip 1 and switches after two seconds through FixedAnim.
                if (animationType == AnimType.ActivityInt)
                {
                    animator.SetInteger(animationType.ToString(), forcedAnimationNumber);
                }
                else
                {
                    animator.SetInteger(animationType.ToString(), 1);
                    StartCoroutine(FixedAnim());
                }

            }



        }
        private void Start() 
        {
            SetLookingAtPoint(MouseLook.Instance.LookRoot);
        }

        IEnumerator FixedAnim()
        {
            yield return new WaitForSeconds(2);

            animator.SetInteger(animationType.ToString(), forcedAnimationNumber);
        }


        IEnumerator PickRandomAnimation()
        {
            yield return new WaitForSeconds(3);
            // The int overload excludes its upper bound, so for SitInt (count 11) this picks 1 to
            // 10 and never 11.
            animator.SetInteger(animationType.ToString(), UnityEngine.Random.Range(1, GetAnimationsCount()));
            // startTime holds the end of a three-second window in which the local position eases
            // toward zero, so with the initial wait each cycle lasts about six seconds.
            var startTime = Time.time + 3;
            BetterDebug.Log("IntroBase", "StartWhile");
            while (Time.time < startTime)
            {
                // Moving deltaTime of the remaining distance each frame is an exponential ease, so
                // the position approaches zero but need not reach it within the window.
                transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime * 1);
                yield return null;
            }

            BetterDebug.Log("IntroBase", "StartCoroutineAgain");
            // Restarting itself repeats the cycle indefinitely, and each OnEnable starts another
            // chain.
            StartCoroutine(PickRandomAnimation());
        }

        /// <summary>
        /// The returned count is the exclusive upper bound used in PickRandomAnimation, and an
        /// unlisted type returns 0.
        /// </summary>
        public int GetAnimationsCount()
        {
            switch (animationType)
            {
                case AnimType.ActivityInt:
                    return 6;
                case AnimType.IdleInt:
                    return 6;
                case AnimType.SitInt:
                    return 11;
                case AnimType.TalkInt:
                    return 6;
                default:
                    return 0;
            }
        }

        public void SetFaceTalking(bool isTalking = true)
        {
            if (headAnimator != null)
            {
                headAnimator.SetTalking(isTalking);
            }
        }
        private void OnTriggerEnter(Collider other)
        {
            if (!LookAtPlayer)
            {
                return;
            }
            if (!other.gameObject.CompareTag("Player"))
            {
                return;
            }
                SetLooking(true);
            Debug.Log("setLooking");
        }

        private void OnTriggerExit(Collider other)
        {
            if (!LookAtPlayer)
            {
                return;
            }
            if (!other.gameObject.CompareTag("Player"))
            {
                return;
            }
            SetLooking(false);

        }

        /// <summary>
        /// starts or ends the looking into camera animation : params : bool
        /// </summary>
        public void SetLooking(bool start = true)
        {
            // A repeated request for the current state starts no second fade.
            if (isLookingIK == start)
            {
                return;
            }
            isLookingIK = start;
            if (headAnimator != null)
            {
                // StartCoroutine runs LookingLerp's first step synchronously, so this 1f weight is
                // replaced at once by the fading value.
                headAnimator.EnableLookingIK(start, 1f);
            }
            StartCoroutine(LookingLerp(start));
        }

        public void SetLookingAtPoint(Transform target)
        {
            lookTarget = target;
            if (headAnimator != null)
            {
                headAnimator.LookTarget = target;
            }
        }
        /// <summary>
        /// Lerps the ik weight : bool for increasing or decreasing
        /// </summary>
        IEnumerator LookingLerp(bool IsIncreasing)
        {
            float timeElapsed = 0;
            // Fading from the current influence lets a reversal mid-fade continue smoothly, e.g.
            // leaving at 0.4 fades from 0.4 to 0 over the full 0.7 seconds.
            float start = IKLookInfluence;
            // IK stays enabled during a fade-out so OnAnimatorIK keeps applying the shrinking
            // weight, and it is switched off only after the loop.
            EnabledIK = true;
            while (timeElapsed < lerpDuration)
            {
                if (IsIncreasing)
                {
                    IKLookInfluence = Mathf.Lerp(start, 1, timeElapsed / lerpDuration);
                }
                else
                {
                    IKLookInfluence = Mathf.Lerp(start, 0, timeElapsed / lerpDuration);
                }
                timeElapsed += Time.deltaTime;
                if (headAnimator != null)
                {
                    headAnimator.EnableLookingIK(EnabledIK,IKLookInfluence);
                }
                yield return null;
            }

            // The loop exits before t reaches 1, so the exact endpoint is set here.
            if (IsIncreasing)
            {
                IKLookInfluence = 1;
            }
            else
            {
                IKLookInfluence = 0;
            }
            EnabledIK = IsIncreasing;
            if (headAnimator != null)
            {
                headAnimator.EnableLookingIK(EnabledIK, IKLookInfluence);
            }
        }
        void OnAnimatorIK()
        {
            if (EnabledIK)
            {
                // Body weight is 0.12, head 1, eyes 0 and clamp 0.9, and the overall weight peaks
                // at 0.8 when the influence reaches 1.
                animator.SetLookAtWeight(0.8f*IKLookInfluence, 0.12f, 1f, 0f, 0.9f);
                animator.SetLookAtPosition(lookTarget.position);
            }
        }
    }
}
