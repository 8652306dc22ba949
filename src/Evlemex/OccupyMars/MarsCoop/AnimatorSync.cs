/*
 * Mirrors a master Animator onto another Animator every frame, copying layer weights and parameter
 * values, and forwards triggers to a Mirror NetworkAnimator when one is supplied. Initialize must
 * be called first to supply the master and the targets; until then Update does nothing.
 */
using Mirror;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class AnimatorSync : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        private NetworkAnimator networkAnimator;
        
        private Animator master;

        private NetworkAnimatorController networkAnimatorController;

        /// <summary>
        /// Replaces the serialized animator with the one passed in, so the inspector reference only
        /// lasts until this call.
        /// </summary>
        public void Initialize(Animator masterAnimator, Animator animator, 
            NetworkAnimator networkAnimator, NetworkAnimatorController networkAnimatorController)
        {
            this.master = masterAnimator;
            this.animator = animator;
            this.networkAnimator = networkAnimator;
            this.networkAnimatorController = networkAnimatorController;
        }

        /// <summary>
        /// Parameters are matched by index. The loop walks the master's list and reads the target's
        /// parameter at the same position, so both controllers must declare the same parameters in
        /// the same order, and the target needs at least as many.
        /// </summary>
        private void SetParameters()
        {
            for (int i = 0; i < master.parameters.Length; i++)
            {
                AnimatorControllerParameter masterParameter = master.GetParameter(i);
                AnimatorControllerParameter parameter = animator.GetParameter(i);
                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(parameter.nameHash, master.GetFloat(masterParameter.name));
                        break;
                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(parameter.nameHash, master.GetInteger(masterParameter.name));
                        break;
                    case AnimatorControllerParameterType.Bool:
                        animator.SetBool(parameter.nameHash, master.GetBool(masterParameter.name));
                        break;
                    // Triggers are not set on the local target. A set trigger on the master is
                    // forwarded by name through the NetworkAnimator, and is skipped when there is
                    // none.
                    case AnimatorControllerParameterType.Trigger:
                        if (master.GetBool(parameter.nameHash) && networkAnimator != null)
                        {
                            networkAnimator.SetTrigger(parameter.name);
                        }
                        break;
                    // Any parameter type other than the four handled above throws.
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }   
        }

        private void SetLayersWeights()
        {
            for (int i = 0; i < master.layerCount; i++)
            {
                animator.SetLayerWeight(i, master.GetLayerWeight(i));
            }
        }
        
        private void Update()
        {
            if (master == null)
            {
                return;
            }
            
            SetLayersWeights();
            SetParameters();
        }
    }
}
