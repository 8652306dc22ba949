/*
 * Holds a mission's map targets grouped into steps and keeps the target manager showing only the
 * current step's transforms. Each TransformCollection is one step whose targetIndex and
 * singleTarget lists are parallel, so the same position pairs an id with a transform. SpownTargets
 * registers the current step's transforms and marks the component initialised. SetCurrentStep,
 * NextStep and PreviousStep remove the old step's targets before adding the new step's. All of
 * them share currentStep, which starts at 0.
 */
using System.Collections.Generic;
using UnityEngine;
using ES3Types;
using UltimateSurvival;
using Mirror;

namespace Evlemex.QuestSystem
{
    [System.Serializable]
    public struct TransformCollection
    {
        public List<int> targetIndex;

        public List<Transform> singleTarget;

        /// <summary>
        /// The int argument is not read; it only gives the struct a constructor that creates both
        /// empty lists.
        /// </summary>
        public TransformCollection(int value)
        {
            targetIndex = new List<int>();
            singleTarget = new List<Transform>();
        }
    }

    [System.Serializable]
    public class MultiTarget : MonoBehaviour
    {
        [HideInInspector]
        public List<TransformCollection> targets = new List<TransformCollection>();

        /// <summary>
        /// Index into targets; every method reading targets[currentStep] needs at least one step in
        /// the list.
        /// </summary>
        int currentStep = 0;
        /// <summary>
        /// Set once SpownTargets has run; NextStep swaps the registered targets only while this is
        /// true.
        /// </summary>
        bool wasInit = false;

        protected virtual void Init()
        {
            wasInit = true;
        }

        public virtual void Deinit()
        {
            wasInit = false;
        }

        public virtual void SpownTargets()
        {
            for (int i = 0; i < targets[currentStep].singleTarget.Count; i++)
            {
                MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(targets[currentStep].singleTarget[i], TargetType.Mission);
            }

            if (!wasInit)
                Init();
        }

        public virtual void RemoveTargets()
        {
            for (int i = 0; i < targets[currentStep].singleTarget.Count; i++)
            {
                TargetManager.RemoveTransformTarget(targets[currentStep].singleTarget[i]);
            }
        }

        /// <summary>
        /// id is a 1-based running position over every step's targetIndex entries, not a stored id.
        /// With steps of 2 and 3 entries, id 4 removes the second transform of the second step, and
        /// 0 or anything past the total removes nothing.
        /// </summary>
        public virtual void RemoveSingleTarget(int id)
        {
            int b = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                for (int j = 0; j < targets[i].targetIndex.Count; j++)
                {
                    b++;
                    if (b == id)
                    {
                        TargetManager.RemoveTransformTarget(targets[i].singleTarget[j]);
                    }
                }

            }

        }

        public int GetStep()
        {
            return currentStep;
        }

        /// <summary>
        /// Removes the current step's targets before the step changes so they don't stay
        /// registered; SpownTargets then registers the new step and initialises if needed.
        /// </summary>
        public void SetCurrentStep(int step)
        {
            RemoveTargets();
            SetStep(step);
            SpownTargets();
        }

        protected virtual void SetStep(int stepToSet)
        {
            currentStep = stepToSet;
        }

        protected virtual void NextStep()
        {
            // Does nothing on the last step; before initialisation only the index moves, so no
            // targets are added until SpownTargets runs.
            if (currentStep < targets.Count - 1)
            {
                if (wasInit)
                {
                    RemoveTargets();

                    currentStep++;

                    for (int i = 0; i < targets[currentStep].singleTarget.Count; i++)
                    {
                        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(targets[currentStep].singleTarget[i], TargetType.Mission);
                    }
                }
                else
                    currentStep++;
            }
        }

        protected virtual void PreviousStep()
        {
            // At step 0 nothing changes; otherwise targets are swapped whether or not the
            // component was initialised.
            if (currentStep > 0)
            {
                RemoveTargets();
                currentStep--;
                for (int i = 0; i < targets[currentStep].singleTarget.Count; i++)
                {
                    MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(targets[currentStep].singleTarget[i], TargetType.Mission);
                }
            }
        }

        /// <summary>
        /// Searches the steps in order for the stored id and returns the transform at the same
        /// position. The first match wins, and null means no step holds the id.
        /// </summary>
        protected Transform GetTransformByID(int id)
        {

            for (int i = 0; i < targets.Count; i++)
            {
                for (int j = 0; j < targets[i].targetIndex.Count; j++)
                {
                    if (targets[i].targetIndex[j] == id)
                        return targets[i].singleTarget[j];
                }

            }

            return null;
        }

    }
}
