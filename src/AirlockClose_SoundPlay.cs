/*
 * Animator state behaviour that, when its state is entered, plays the clip of the airlock audio
 * source chosen by index through the SoundManager.
 */
using UnityEngine;
using UltimateSurvival;

public class AirlockClose_SoundPlay : StateMachineBehaviour
{
    private AudioSource audioSourceObject;

    [SerializeField] private int index;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The source is looked up once from AirLockSoundObjects on the animator's object, then
        // cached.
        if (!audioSourceObject)
        {
            audioSourceObject = animator.GetComponent<AirLockSoundObjects>().audioSourceObject[index];
        }
        if (audioSourceObject) MonoSingleton<SoundManager>.Instance.PlayClip(audioSourceObject, audioSourceObject.clip);
    }
}
