/*
 * Drives a timed chain of animation steps: each step tweens Temp from 1 to 0 over that step's
 * MaxTime with its Ease, and the tween's completion callback starts the next step. After the last
 * step, ClearHelpersFromLastMove ends the run. The owning IAutomaticMovementManager has its
 * KillTweens and SetNextAnimStepBase called at each step start. Step is advanced right after a
 * tween is created, so callbacks see it pointing past the step that just finished and fire that
 * step's OnEndStep through index step - 1.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.AutomaticMovement
{
    [System.Serializable]
    public class AutomaticMovementManager<T> where T : NextAnimSteps
    {
        public List<T> NextAnimStep { get => nextAnimStep; }

        public float Temp { get => temp; set => temp = value; }
        public int Step { get => step; set => step = value; }
        public bool AutomaticMovement { get => automaticMovement; set => automaticMovement = value; }

        [SerializeField] protected List<T> nextAnimStep = new List<T>();
        protected float temp;
        protected int step;
        protected bool automaticMovement;

        protected IAutomaticMovementManager IAutomaticMovementManager;

        public AutomaticMovementManager(IAutomaticMovementManager IAutomaticMovementManager) { this.IAutomaticMovementManager = IAutomaticMovementManager; }

        /// <summary>
        /// Sums MaxTime over all steps, without the 0.01 padding each tween gets: steps of 1.5 and
        /// 2 give 3.5, and an empty list gives 0.
        /// </summary>
        public float CalculateAllTime()
        {
            float allTime = 0;
            foreach (var ns in nextAnimStep)
            {
                allTime += ns.MaxTime;
            }
            return allTime;
        }

        public void ClearSteps()
        {
            nextAnimStep.Clear();
            temp = 0;
            step = 0;
        }

        public virtual void ClearHelpers() { automaticMovement = false; OnEndAutomaticMovement(); }
        /// <summary>
        /// This is the completion callback of the final tween; it fires the just-finished step's
        /// OnEndStep before clearing.
        /// </summary>
        public virtual void ClearHelpersFromLastMove()
        {
            if (step - 1 >= 0 && nextAnimStep[step - 1].OnEndStep != null)
                nextAnimStep[step - 1].OnEndStep();
            ClearHelpers();
        }

        protected virtual void OnEndAutomaticMovement() { }
        /// <summary>
        /// With more than one step the chain starts in NextAnimStepStart; a single step goes
        /// straight to the final-step path.
        /// </summary>
        public virtual void AnimStepStart()
        {
            if (nextAnimStep.Count > 1)
                NextAnimStepStart();
            else
                NextAnimStepLastMoveStart();
        }

        protected virtual void NextAnimStepLastMoveStart()
        {
            IAutomaticMovementManager.KillTweens();
            automaticMovement = true;
            if (step - 1 >= 0 && nextAnimStep[step - 1].OnEndStep != null)
                nextAnimStep[step - 1].OnEndStep();
            temp = 1;
            // The extra 0.01 keeps the duration above zero even when MaxTime is 0.
            DOTween.To(() => temp, x => temp = x, 0, nextAnimStep[step].MaxTime + 0.01f).SetEase(nextAnimStep[step].Ease).OnComplete(ClearHelpersFromLastMove);
            ++step;
            IAutomaticMovementManager.SetNextAnimStepBase();
        }
        protected virtual void NextAnimStepStart()
        {
            IAutomaticMovementManager.KillTweens();
            automaticMovement = true;
            if (step - 1 >= 0 && nextAnimStep[step - 1].OnEndStep != null)
                nextAnimStep[step - 1].OnEndStep();
            temp = 1;
            // Chooses the callback. With 3 steps, step 0 gives 3 > 2, so completion calls this
            // method again; at step 1, 3 > 3 fails, so step 2 runs through
            // NextAnimStepLastMoveStart, whose completion ends the run.
            if (nextAnimStep.Count > (step + 2))
            {
                DOTween.To(() => temp, x => temp = x, 0, nextAnimStep[step].MaxTime + 0.01f).SetEase(nextAnimStep[step].Ease).OnComplete(NextAnimStepStart);
            }
            else
            {
                DOTween.To(() => temp, x => temp = x, 0, nextAnimStep[step].MaxTime + 0.01f).SetEase(nextAnimStep[step].Ease).OnComplete(NextAnimStepLastMoveStart);
            }
            ++step;
            IAutomaticMovementManager.SetNextAnimStepBase();
        }

        /// <summary>
        /// During a run, step already points past the running tween, so this replaces the step that
        /// starts next.
        /// </summary>
        public void ChangeActualStep(T newStep) { nextAnimStep[step] = newStep; }
        public void ChangeActualStepIndex(T newStep, int index) { nextAnimStep[index] = newStep; }
        /// <summary>
        /// Reverses the order, then each step takes parameters from its new successor and the new
        /// last step from loastMove: [A,B,C] becomes [C,B,A], with C taking from B, B from A and A
        /// from loastMove. Ascending i reads each successor before it is overwritten. Needs at
        /// least one step.
        /// </summary>
        public void Reverse(T loastMove)
        {
            nextAnimStep.Reverse();
            for (int i = 0; i < nextAnimStep.Count - 1; i++)
                nextAnimStep[i].TakeParametersFormStep(nextAnimStep[i + 1]);
            nextAnimStep[nextAnimStep.Count - 1].TakeParametersFormStep(loastMove);
            temp = 0;
            step = 0;
        }
        public void ClearEvents()
        {
            for (int i = 0; i < nextAnimStep.Count; i++)
            {
                nextAnimStep[i].OnEndStep = null;
            }
        }
    }

    [System.Serializable]
    public class AutomaticMovementManagerMiner : AutomaticMovementManager<NextAnimStepsMiner>
    {
        protected Evlemex.OccupyMars.MinerSpotSytem.Miner miner;
        public AutomaticMovementManagerMiner(Evlemex.OccupyMars.MinerSpotSytem.Miner miner) : base(miner)
        {
            this.miner = miner;
        }

        public override void ClearHelpers()
        {
            miner.AudioSource.Stop();
            base.ClearHelpers();
        }
    }
}
