/*
 * Forwards animator state changes to the IrisEventListener on the same object: entering an OPENING
 * state sets OpeningStarted, and entering a CLOSING state after that starts the close event.
 */
using UnityEngine;

public class IrisEventListenerState : StateMachineBehaviour
{
    public enum Mode
    {
        OPENING,
        CLOSING
    }

    [SerializeField]
    protected Mode mode;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        IrisEventListener listener = animator.GetComponent<IrisEventListener>();
        if (mode == Mode.OPENING)
        {
            listener.OpeningStarted = true;
        }
        else if (listener.OpeningStarted)
        {
            listener.StartIrisClosedEvent();
        }

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        IrisEventListener listener = animator.GetComponent<IrisEventListener>();
        // Clearing the flag here means a later CLOSING exit only stops again after another OPENING
        // state has been entered.
        if (mode == Mode.CLOSING && listener.OpeningStarted)
        {
            listener.OpeningStarted = false;
            listener.StopIrisClosedEvent();
        }
    }
}
