/*
 * Holds the automatic-movement manager for the rover crane and the step objects it plays. The
 * manager, specialised for NextAnimStepsRoverCrane, adds crane-specific hooks around the generic
 * base. On clear it switches off wheel performance mode and stops three crane audio sources.
 * Before each step it calls the crane's audio clearing. At the end it can switch the rover to its
 * grabber end once. Each step holds target values, a matching duration per value, a maxTime, an
 * ease and an end callback. TakeParametersFormStep and TakeTimeFormStep copy targets and durations
 * from another step separately, so a step can take one without the other.
 */
using Pyramid.LanvarexTools.Automaator;
using UnityEngine;
using static CrainManipulation;

namespace Evlemex.OccupyMars.AutomaticMovement
{
    /// <summary>
    /// Manager whose generic argument fixes the step type to NextAnimStepsRoverCrane; it only
    /// overrides base hooks and keeps the base's step handling.
    /// </summary>
    [System.Serializable]
    public class AutomaticMovementManagerRoverCrane : AutomaticMovementManager<NextAnimStepsRoverCrane>
    {
        /// <summary>
        /// The same object handed to the base constructor, kept here with its concrete type so the
        /// overrides can reach its audio sources, RPC and ClearAudioCors.
        /// </summary>
        protected CrainManipulation crane;
       
        /// <summary>
        /// One-shot request, false until set through the property; OnEndAutomaticMovement reads it
        /// and always resets it.
        /// </summary>
        protected bool changeToGrabberOnEndAutomaticMovement;

        /// <summary>
        /// The crane must be non-null for the overrides, which dereference it without checks.
        /// </summary>
        public AutomaticMovementManagerRoverCrane(CrainManipulation crane) : base (crane)
        {
            this.crane = crane;
        }

        public bool ChangeToGrabberOnEndAutomaticMovement
        {
            get
            {
                return changeToGrabberOnEndAutomaticMovement;
            }

            set
            {
                changeToGrabberOnEndAutomaticMovement = value;
            }
        }

        /// <summary>
        /// Teardown runs in a fixed order: global wheel performance mode off, then the main, arm
        /// and grabber audio sources stopped, and only then the base cleanup.
        /// </summary>
        public override void ClearHelpers()
        {

            // Writes a static game-controller flag, so clearing any crane manager turns the mode
            // off globally, not just for this crane.
            UltimateSurvivalMod.GameControllerSecond.WheelPerformanceMode = false;
            crane.AudioSource.Stop();
            crane.AudioSourceArm.Stop();
            crane.GrabberAudioSource.Stop();
            base.ClearHelpers();
        }

        /// <summary>
        /// Switches the rover to its grabber end only if a caller asked for it before the movement
        /// finished.
        /// </summary>
        protected override void OnEndAutomaticMovement()
        {
            if (changeToGrabberOnEndAutomaticMovement)
            {
                // Proceeds when the cast of ChangeRoverBit.actualUseEnd is 0, or when the crane's
                // RPC reports transport mode active; with actualUseEnd at 1 and transport mode
                // off, nothing is switched.
                if((int)ChangeRoverBit.actualUseEnd == 0 || crane.RPC.transprtModeActived)
                {
                    RoverChangeBitController.Instance.setGrabberEnd();
                }
                
                // Reset whether or not the switch happened, so a request that fails the check is
                // dropped, not kept for the next movement.
                changeToGrabberOnEndAutomaticMovement = false;
            }
        }

        /// <summary>
        /// Crane audio clearing runs before the base step start, so whatever the base starts for
        /// the new step comes after it.
        /// </summary>
        public override void AnimStepStart()
        {
            crane.ClearAudioCors();
            base.AnimStepStart();
        }
    }

    /// <summary>
    /// Base step data: how long a step may last, its easing and an optional callback at its end;
    /// subclasses add target values and per-value durations.
    /// </summary>
    [System.Serializable]
    public class NextAnimSteps
    {
        /// <summary>
        /// Step length; TakeTimeFormStep overwrites it along with the subclass durations.
        /// </summary>
        [SerializeField]
        protected float maxTime;
        [SerializeField]
        protected DG.Tweening.Ease ease;
        /// <summary>
        /// A DOTween delegate field; null means no end callback, and neither copy method ever
        /// changes it.
        /// </summary>
        [SerializeField]
        protected DG.Tweening.TweenCallback onEndStep;

        public float MaxTime
        {
            get
            {
                return maxTime;
            }

            set
            {
                maxTime = value;
            }
        }

        /// <summary>
        /// Base default ease is Unset, while both subclasses default to Linear in their own
        /// constructors.
        /// </summary>
        public NextAnimSteps(float maxTime, DG.Tweening.Ease ease = DG.Tweening.Ease.Unset, DG.Tweening.TweenCallback onEndStep = null)
        {
            this.maxTime = maxTime;
            this.ease = ease;
            this.onEndStep = onEndStep;
        }

        public DG.Tweening.Ease Ease
        {
            get { return ease; }
            set { ease = value; }
        }

        public DG.Tweening.TweenCallback OnEndStep
        {
            get
            {
                return onEndStep;
            }

            set
            {
                onEndStep = value;
            }
        }

        /// <summary>
        /// Does nothing here; subclasses copy their target values. Ease and onEndStep are never
        /// copied by either copy method.
        /// </summary>
        public virtual void TakeParametersFormStep(NextAnimSteps step)
        {
        }

        /// <summary>
        /// Copies only maxTime; the subclass overrides add their per-value durations on top.
        /// </summary>
        public virtual void TakeTimeFormStep(NextAnimSteps step)
        {
            maxTime = step.maxTime;
        }
    }

    /// <summary>
    /// Step for a miner rig: five crane targets and five central-point targets, each paired with a
    /// duration field.
    /// </summary>
    [System.Serializable]
    public class NextAnimStepsMiner : NextAnimSteps
    {
        /// <summary>
        /// These protected fields have no [SerializeField], so Unity's serializer skips them; they
        /// are set only by the constructor or the copy methods and exposed read-only.
        /// </summary>
        protected float craneARotationY;
        protected float craneBRotationZ;
        protected float craneCPositionX;
        protected float craneDPositionX;
        protected float craneERotationZ;
        protected float centralPointPositionX;
        protected float centralPointPositionY;
        protected float centralPointRotationX;
        protected float centralPointRotationY;
        protected float centralPointRotationZ;

        /// <summary>
        /// Per-value durations matching the targets above, copied only by TakeTimeFormStep.
        /// </summary>
        protected float craneARotationYTime;
        protected float craneBRotationZTime;
        protected float craneCPositionXTime;
        protected float craneDPositionXTime;
        protected float craneERotationZTime;
        protected float centralPointPositionXTime;
        protected float centralPointPositionYTime;
        protected float centralPointRotationXTime;
        protected float centralPointRotationYTime;
        protected float centralPointRotationZTime;

        public float CraneARotationY
        {
            get { return craneARotationY; }
        }

        public float CraneBRotationZ
        {
            get { return craneBRotationZ; }
        }

        public float CraneCPositionX
        {
            get { return craneCPositionX; }
        }

        public float CraneDPositionX
        {
            get { return craneDPositionX; }
        }

        public float CraneERotationZ
        {
            get { return craneERotationZ; }
        }

        public float CentralPointPositionX
        {
            get { return centralPointPositionX; }
        }

        public float CentralPointPositionY
        {
            get { return centralPointPositionY; }
        }

        public float CentralPointRotationX
        {
            get { return centralPointRotationX; }
        }

        public float CentralPointRotationY
        {
            get { return centralPointRotationY; }
        }

        public float CentralPointRotationZ
        {
            get { return centralPointRotationZ; }
        }


        public float CraneARotationYTime
        {
            get { return craneARotationYTime; }
        }

        public float CraneBRotationZTime
        {
            get { return craneBRotationZTime; }
        }

        public float CraneCPositionXTime
        {
            get { return craneCPositionXTime; }
        }

        public float CraneDPositionXTime
        {
            get { return craneDPositionXTime; }
        }

        public float CraneERotationZTime
        {
            get { return craneERotationZTime; }
        }

        public float CentralPointPositionXTime
        {
            get { return centralPointPositionXTime; }
        }

        public float CentralPointPositionYTime
        {
            get { return centralPointPositionYTime; }
        }

        public float CentralPointRotationXTime
        {
            get { return centralPointRotationXTime; }
        }

        public float CentralPointRotationYTime
        {
            get { return centralPointRotationYTime; }
        }

        public float CentralPointRotationZTime
        {
            get { return centralPointRotationZTime; }
        }

        /// <summary>
        /// Central-point targets and times default to 0, so a call that gives only the five crane
        /// values plans zero central-point targets with zero durations. The default ease is Linear.
        /// </summary>
        public NextAnimStepsMiner(float craneARotationY, float craneBRotationZ, float craneCPositionX, float craneDPositionX, float craneERotationZ,
           float craneARotationYTime, float craneBRotationZTime, float craneCPositionXTime, float craneDPositionXTime, float craneERotationZTime,
           float maxTime, DG.Tweening.Ease ease = DG.Tweening.Ease.Linear, DG.Tweening.TweenCallback onEndStep = null, float centralPointPositionX =0, float centralPointPositionY = 0,
          float centralPointRotationX = 0, float centralPointRotationY = 0, float centralPointRotationZ = 0, float centralPointPositionXTime = 0, float centralPointPositionYTime = 0,
          float centralPointRotationXTime = 0, float centralPointRotationYTime = 0, float centralPointRotationZTime = 0) : base(maxTime, ease, onEndStep)


        {
            this.craneARotationY = craneARotationY;
            this.craneBRotationZ = craneBRotationZ;
            this.craneCPositionX = craneCPositionX;
            this.craneDPositionX = craneDPositionX;
            this.craneERotationZ = craneERotationZ;

            this.craneARotationYTime = craneARotationYTime;
            this.craneBRotationZTime = craneBRotationZTime;
            this.craneCPositionXTime = craneCPositionXTime;
            this.craneDPositionXTime = craneDPositionXTime;
            this.craneERotationZTime = craneERotationZTime;

            this.centralPointPositionX = centralPointPositionX;
            this.centralPointPositionY = centralPointPositionY;
            this.centralPointRotationX = centralPointRotationX;
            this.centralPointRotationY = centralPointRotationY;
            this.centralPointRotationZ = centralPointRotationZ;

            this.centralPointPositionXTime= centralPointPositionXTime;
            this.centralPointPositionYTime = centralPointPositionYTime;
            this.centralPointRotationXTime = centralPointRotationXTime;
            this.centralPointRotationYTime = centralPointRotationYTime;
            this.centralPointRotationZTime = centralPointRotationZTime;
        }

        /// <summary>
        /// The step must be a NextAnimStepsMiner; otherwise the as cast gives null and the first
        /// field read throws NullReferenceException. Copies the ten targets but no durations, so
        /// this step keeps its own timing.
        /// </summary>
        public override void TakeParametersFormStep(NextAnimSteps step)
        {
            base.TakeParametersFormStep(step);
            NextAnimStepsMiner animStep = step as NextAnimStepsMiner;

            craneARotationY = animStep.craneARotationY;
            craneBRotationZ = animStep.craneBRotationZ;
            craneCPositionX = animStep.craneCPositionX;
            craneDPositionX = animStep.craneDPositionX;
            craneERotationZ = animStep.craneERotationZ;

            centralPointPositionX = animStep.centralPointPositionX;
            centralPointPositionY = animStep.centralPointPositionY;
            centralPointRotationX = animStep.centralPointRotationX;
            centralPointRotationY = animStep.centralPointRotationY;
            centralPointRotationZ = animStep.centralPointRotationZ;
        }

        /// <summary>
        /// Same type precondition as above; copies maxTime via the base, then all ten durations,
        /// leaving the targets as they were.
        /// </summary>
        public override void TakeTimeFormStep(NextAnimSteps step)
        {
            base.TakeTimeFormStep(step);
            NextAnimStepsMiner animStep = step as NextAnimStepsMiner;
            craneARotationYTime = animStep.craneARotationYTime;
            craneBRotationZTime = animStep.craneBRotationZTime;
            craneCPositionXTime = animStep.craneCPositionXTime;
            craneDPositionXTime = animStep.craneDPositionXTime;
            craneERotationZTime = animStep.craneERotationZTime;

            centralPointPositionXTime = animStep.centralPointPositionXTime;
            centralPointPositionYTime= animStep.centralPointPositionYTime;
            centralPointRotationXTime = animStep.centralPointRotationXTime;
            centralPointRotationYTime = animStep.centralPointRotationYTime;
            centralPointRotationZTime = animStep.centralPointRotationZTime;
        }

        /// <summary>
        /// Space-separated targets in declaration order, durations left out, ending with whether
        /// onEndStep is null. All-zero targets with no callback give ten "0" entries followed by
        /// "True".
        /// </summary>
        public override string ToString()
        {
            return craneARotationY.ToString() + " " + craneBRotationZ.ToString() + " " + craneCPositionX.ToString() + " " + craneDPositionX.ToString() + " " + craneERotationZ.ToString()
                + " " + centralPointPositionX.ToString() + " " + centralPointPositionY.ToString() + " " + centralPointRotationX.ToString() + " " + centralPointRotationY.ToString() + " " +
                centralPointRotationZ.ToString() + " " + (onEndStep == null).ToString();
        }
    }

    /// <summary>
    /// Rover crane step: five targets (open value, rotation, two heights, grabber opening) with
    /// matching durations, an end change and an audio type. Its public fields are serialized by
    /// Unity.
    /// </summary>
    [System.Serializable]
    public class NextAnimStepsRoverCrane : NextAnimSteps
    {
        public float CrainOpenValue;
        public float CrainRotation;
        public float CrainHeight;
        public float CrainHeight2;
        public float GrabberOpenValue;

        public float CrainOpenValueTime;
        public float CrainRotationTime;
        public float CrainHeightTime;
        public float CrainHeight2Time;
        public float GrabberOpenValueTime;

        /// <summary>
        /// End-change request carried with the step; TakeParametersFormStep copies it along with
        /// the targets.
        /// </summary>
        public CrainEnd changeEnd;

        /// <summary>
        /// Defaults to 9 here and in both constructors, so every creation path starts at 9 unless a
        /// caller passes another value.
        /// </summary>
        public int audioType = 9;

        /// <summary>
        /// Full form: the caller picks the changeEnd value explicitly.
        /// </summary>
        public NextAnimStepsRoverCrane(float CrainOpenValue, float CrainRotation, float CrainHeight, float CrainHeight2, float GrabberOpenValue,
           float CrainOpenValueTime, float CrainRotationTime, float CrainHeightTime, float CrainHeight2Time, float GrabberOpenValueTime,
           float maxTime, CrainEnd changeEnd, int audioType = 9, DG.Tweening.Ease ease = DG.Tweening.Ease.Linear,
           DG.Tweening.TweenCallback onEndStep = null) : base(maxTime, ease, onEndStep)


        {
            this.CrainOpenValue = CrainOpenValue;
            this.CrainRotation = CrainRotation;
            this.CrainHeight = CrainHeight;
            this.CrainHeight2 = CrainHeight2;
            this.GrabberOpenValue = GrabberOpenValue;

            this.CrainOpenValueTime = CrainOpenValueTime;
            this.CrainRotationTime = CrainRotationTime;
            this.CrainHeightTime = CrainHeightTime;
            this.CrainHeight2Time = CrainHeight2Time;
            this.GrabberOpenValueTime = GrabberOpenValueTime;

            this.changeEnd = changeEnd;
            this.audioType = audioType;
        }

        /// <summary>
        /// Same as the other constructor but without a changeEnd argument; the end change is fixed
        /// to CrainEnd.nothingChange.
        /// </summary>
        public NextAnimStepsRoverCrane(float CrainOpenValue, float CrainRotation, float CrainHeight, float CrainHeight2, float GrabberOpenValue,
           float CrainOpenValueTime, float CrainRotationTime, float CrainHeightTime, float CrainHeight2Time, float GrabberOpenValueTime,
           float maxTime, int audioType = 9, DG.Tweening.Ease ease = DG.Tweening.Ease.Linear,
           DG.Tweening.TweenCallback onEndStep = null) : base(maxTime, ease, onEndStep)


        {
            this.CrainOpenValue = CrainOpenValue;
            this.CrainRotation = CrainRotation;
            this.CrainHeight = CrainHeight;
            this.CrainHeight2 = CrainHeight2;
            this.GrabberOpenValue = GrabberOpenValue;

            this.CrainOpenValueTime = CrainOpenValueTime;
            this.CrainRotationTime = CrainRotationTime;
            this.CrainHeightTime = CrainHeightTime;
            this.CrainHeight2Time = CrainHeight2Time;
            this.GrabberOpenValueTime = GrabberOpenValueTime;

            // No parameter here is named changeEnd, so both names refer to the field, and the
            // chained assignment simply stores nothingChange.
            this.changeEnd = changeEnd = CrainEnd.nothingChange;            
            this.audioType = audioType;
        }

        /// <summary>
        /// Requires a NextAnimStepsRoverCrane, or the cast gives null and the reads throw. Besides
        /// the five targets, it also copies changeEnd and audioType, unlike the miner version, but
        /// no durations.
        /// </summary>
        public override void TakeParametersFormStep(NextAnimSteps step)
        {
            base.TakeParametersFormStep(step);
            NextAnimStepsRoverCrane animStep = step as NextAnimStepsRoverCrane;

            this.CrainOpenValue = animStep.CrainOpenValue;
            this.CrainRotation = animStep.CrainRotation;
            this.CrainHeight = animStep.CrainHeight;
            this.CrainHeight2 = animStep.CrainHeight2;
            this.GrabberOpenValue = animStep.GrabberOpenValue;
            this.changeEnd = animStep.changeEnd;
            this.audioType = animStep.audioType;
        }

        /// <summary>
        /// Copies maxTime through the base and the five durations, leaving targets, changeEnd and
        /// audioType untouched.
        /// </summary>
        public override void TakeTimeFormStep(NextAnimSteps step)
        {
            base.TakeTimeFormStep(step);
            NextAnimStepsRoverCrane animStep = step as NextAnimStepsRoverCrane;
            CrainOpenValueTime = animStep.CrainOpenValueTime;
            CrainRotationTime = animStep.CrainRotationTime;
            CrainHeightTime = animStep.CrainHeightTime;
            CrainHeight2Time = animStep.CrainHeight2Time;
            GrabberOpenValueTime = animStep.GrabberOpenValueTime;
        }
    }
}
