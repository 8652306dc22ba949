/*
 * Animator state behaviour that, on leaving its state, plays the OpenSmoke particle system found
 * under the animator's parent transform.
 */
using UnityEngine;
using UltimateSurvivalMod;
using UltimateSurvival;

public class EmitSmoke : StateMachineBehaviour
{

    private ParticleSystem SmokeEmitter;
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        SmokeEmitter = animator.transform.parent.Find("OpenSmoke").GetComponent<ParticleSystem>();
            SmokeEmitter.Play();
    }
}
