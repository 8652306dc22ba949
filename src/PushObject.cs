/*
 * Supplies IK targets for pushing. Start creates four child transforms under this object.
 * PushEnter starts the player's IK with them at weights 0.5, PushStay moves both hand targets onto
 * the contact point, and PushExit stops the IK. Start must run before PushEnter, because it sets
 * both the targets and the IK controller.
 */
using UnityEngine;

public class PushObject : MonoBehaviour
{
    PlayerAnimatorController PlayerIK;
    Transform RH, LH;
    Transform RHH, LHH;
    void Start()
    {
        PlayerIK = PlayerAnimatorController.Instance;

        RH = new GameObject("RH").transform;
        RH.transform.parent = this.transform;
        LH = new GameObject("LH").transform;
        LH.transform.parent = this.transform;

        RHH = new GameObject("RHH").transform;
        RHH.transform.parent = this.transform;
        LHH = new GameObject("LHH").transform;
        LHH.transform.parent = this.transform;
        
    }
    public void PushEnter(Vector3 point)
    {
        PlayerIK.StartIK(RH, LH,RHH,LHH , 0.5f , 0.5f);
    }
    public void PushStay(Vector3 point)
    {
        Debug.Log("PushStay ");
        RH.position = point;
        LH.position = point;
        Debug.DrawRay(point, Vector3.forward, Color.blue);
    }
    public void PushExit()
    {
        PlayerIK.StopIK();
    }
}
