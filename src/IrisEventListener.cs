/*
 * Marks an airlock iris as mid-close on the shared GameControllerSecond instance:
 * StartIrisClosedEvent registers this listener as airlockInAnimation, and StopIrisClosedEvent
 * tells the linked IrisOpener to wait for close and unregisters the listener.
 */
using UnityEngine;
using UltimateSurvivalMod;

public class IrisEventListener : MonoBehaviour
{
    [SerializeField]
    protected IrisOpener iris;
    public IrisOpener Iris { 
        get { return iris; } 
    }
    [SerializeField]
    protected bool actived = true;        
    public bool Actived
    {
        get { return actived; }
        set { actived = value; }
    }

    [SerializeField]
    protected Animator animator;
    protected bool openingStarted;        
    public bool OpeningStarted
    {
        get { return openingStarted;}
        set { openingStarted = value; }
    }

    public void StopIrisClosedEvent()
    {            
        if (actived)
        {
            if (Iris)
            {
                Iris.waitForClose();
            }
            // Clears the shared slot only if it still points here, so a listener registered later
            // is not wiped.
            if (GameControllerSecond.Instance.airlockInAnimation == this)
            {
                GameControllerSecond.Instance.airlockInAnimation = null;
            }
        }
        else
        {
            // While inactive, one stop call skips the work and reactivates the listener for later
            // events.
            actived = true;
        }        
    }

    public void StartIrisClosedEvent()
    {
        if (actived)
        {
            GameControllerSecond.Instance.airlockInAnimation = this;
        }      
    }
}
