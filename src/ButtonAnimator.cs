/*
 * Plays interface sounds from animator states: entering a state named Highlighted plays interface
 * clip 0 and Pressed plays clip 3, the same indexes ButtonBehaviour uses for hover and press.
 */
using UnityEngine;
using UltimateSurvival;

public class ButtonAnimator : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        if (animatorStateInfo.IsName("Highlighted"))
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 0);
        }
        else if (animatorStateInfo.IsName("Pressed"))
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 3);
        }
    }
}
