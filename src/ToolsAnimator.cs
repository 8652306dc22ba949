/*
 * Relays tool animation states to the first-person and player animator controllers. Equip-tagged
 * states report the tool as equipped every frame, the "None tools" state signals entry and exit,
 * and work-tagged states turn the work status on when entered and off when left.
 */
using UltimateSurvival;
using UltimateSurvival;
using UnityEngine;

	public class ToolsAnimator : StateMachineBehaviour
{
     public override void OnStateUpdate(UnityEngine.Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
     {
            if (stateInfo.IsTag("Equip"))
            {
             FPManager.Instance.ToolIsEquip();
        }

     }
    public override void OnStateEnter(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("None tools"))
        {
            // Clearing these triggers on arrival keeps a leftover trigger from moving the animator
            // straight out of the empty state.
            animator.ResetTrigger("Holster");
            animator.ResetTrigger("Miss");
            animator.ResetTrigger("Draw");
            FPManager.Instance.EnterNoneState();
        }else if (stateInfo.IsTag("work")) 
        {
            PlayerAnimatorController.Instance.ChangeToolWorkStatus(true);   
        }
    }

    public override void OnStateExit(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("None tools"))
        {
            FPManager.Instance.ExitNoneState();
        }
        else if (stateInfo.IsTag("work"))
        {
           PlayerAnimatorController.Instance.ChangeToolWorkStatus(false);   
        }
    }

}
