/*
 * Switches the rover crane's tool end through the ChangeRoverBit components found among its
 * children. A change request goes to CrainManipulation, which returns a duration; that duration
 * drives a linear progress bar and the rover's progress notification, and changes stay locked
 * until the bar finishes and Realise clears the lock. Other methods cycle to the next end, select
 * the grabber, and update posters, frame icons and side panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using DG.Tweening;
using UnityEngine.UI;


public class RoverChangeBitController : MonoBehaviour
{
    public Image ProgresBar;

    List<ChangeRoverBit> changeRoverBitList = new List<ChangeRoverBit>();

    public static RoverChangeBitController Instance;

    /// <summary>
    /// Lock shared by all change requests: StartChanging clears it, and only the completed progress
    /// bar tween sets it again.
    /// </summary>
    public bool canChange = true;

    public CrainManipulation CM;
    public RoverPanelController RPC;

    public GameObject[] endsInFrame;


    public void changePoster(CrainEnd endType)
    {
        switch (endType)
        {
            case CrainEnd.none:
                break;
            case CrainEnd.transportMode:
                break;
            default:
                // The ends none and transportMode leave the posters as they are; any other end
                // hides the current poster first.
                if(ChangeRoverBit.activeRoverBit.getPoster()!= null)
                {
                    ChangeRoverBit.activeRoverBit.getPoster().SetActive(false);
                }

                changeRoverBitList.Clear();
                // Unlike the other lookups here, this one includes inactive children, and when
                // several bits match, the last match becomes the active one.
                GetComponentsInChildren<ChangeRoverBit>(true, changeRoverBitList);

                foreach (ChangeRoverBit bit in changeRoverBitList)
                {
                    if(bit.connectType== endType)
                    {
                        bit.getPoster().SetActive(true);
                        ChangeRoverBit.activeRoverBit = bit;
                    }
                }
                break;
        }
    }

    public void setGrabberEnd()
    {
        changeRoverBitList.Clear();
        GetComponentsInChildren(changeRoverBitList);

        for (int i = 0; i < changeRoverBitList.Count; i++)
        {
            if (changeRoverBitList[i].connectType == CrainEnd.graber)
            {
                changeRoverBitList[i].OnInteract(GameController.LocalPlayer);
                return;
            }
        }
    }

    public void changeNextEnd()
    {
        changeRoverBitList.Clear();
        GetComponentsInChildren(changeRoverBitList);
        // An end that is not found leaves this at 0, which selects the first bit.
        int setter = 0;

        for (int i = 0; i < changeRoverBitList.Count; i++)
        {
            if (changeRoverBitList[i].connectType == ChangeRoverBit.actualUseEnd)
            {
                setter = i + 1;
                break;
            }
        }

        // Wraps around at the end: with three bits and the current end at index 2, setter becomes
        // 3 and the first bit is chosen instead; at least one active bit has to exist.
        if (setter < changeRoverBitList.Count)
        {
            changeRoverBitList[setter].OnInteract(GameController.LocalPlayer);
            return;
        }

        changeRoverBitList[0].OnInteract(GameController.LocalPlayer);
    }

    public bool StartChanging(CrainEnd endType,ChangeRoverBit CRBit)
    {
        // Refuses the request while a change is still running or when the requested end is already
        // in use, returning false.
        if (canChange &&  endType != ChangeRoverBit.actualUseEnd)
        {
            float param;
            if(endType == CrainEnd.transportMode)
            {
                canChange = false;
                ProgresBar.fillAmount = 0;
                // The crane returns how long the move takes, and that same value sets both the bar
                // duration and the rover's progress duration.
                param = CM.SetCrainEndInTransportPos(CRBit);
                 DOTweenModuleUI.DOFillAmount(ProgresBar, 1, param).SetEase(Ease.Linear).OnComplete(Realise);

                RPC.startProgressCoroutine(RoverPanelController.ProgressRoverNotification.ProgressType.TRANSPORT_MODE, param);
                
                return true;
            }
                canChange = false;
                ProgresBar.fillAmount = 0;
              // Every other end uses the change position, and the rover notification reports it as
              // a crane end change.
              param = CM.SetCrainEndInChangePos(endType,CRBit);
                 DOTweenModuleUI.DOFillAmount(ProgresBar, 1, param).SetEase(Ease.Linear).OnComplete(Realise);

            RPC.startProgressCoroutine(RoverPanelController.ProgressRoverNotification.ProgressType.CRAIN_END_CHANGING, param);
           
            return true;
        }
        return false;
    }

    public void Realise()
    {
        CanUse();
    }

    void CanUse()
    {
        canChange = true;
    }

    /// <summary>
    /// Slots 0, 1 and 2 of endsInFrame are hidden for the grabber, welder and hammer respectively;
    /// the other slots are shown, with 1 and 2 shown only when the welder or drill is active, and
    /// the side error panel is turned on only for the welder.
    /// </summary>
    public void Change(CrainEnd _toSet)
    {
        switch (_toSet)
        {
            case CrainEnd.graber:
                endsInFrame[0].SetActive(false);
                if (MonoSingleton<CrainManipulation>.Instance.isWelderActive)
                {
                    endsInFrame[1].SetActive(true);
                }
                if (MonoSingleton<CrainManipulation>.Instance.isDrillActive)
                {
                    endsInFrame[2].SetActive(true);
                }
                RPC.toogleRSideErrorPanel(false);
                break;
            case CrainEnd.welder:
                endsInFrame[0].SetActive(true);
                endsInFrame[1].SetActive(false);
                if (MonoSingleton<CrainManipulation>.Instance.isDrillActive)
                {
                    endsInFrame[2].SetActive(true);
                }
                RPC.toogleRSideErrorPanel(true);
                break;
            case CrainEnd.hamer:
                endsInFrame[0].SetActive(true);
                if (MonoSingleton<CrainManipulation>.Instance.isWelderActive)
                {
                    endsInFrame[1].SetActive(true);
                }
               endsInFrame[2].SetActive(false);
                RPC.toogleRSideErrorPanel(false);
                break;
            case CrainEnd.none:

                endsInFrame[0].SetActive(true);
                if (MonoSingleton<CrainManipulation>.Instance.isWelderActive)
                {
                    endsInFrame[1].SetActive(true);
                }
                if (MonoSingleton<CrainManipulation>.Instance.isDrillActive)
                {
                    endsInFrame[2].SetActive(true);
                }
                RPC.toogleRSideErrorPanel(false);
                break;
            default:
                break;

        }
    }

    public void toogleWelderPoster(bool value)
    {
        // The missing-container panel shows when value is false, and only the first active welder
        // bit gets its poster toggled.
        RPC.toogleRSideMissingContainerPanel(!value);
        UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.ContainerInventoryComponentsGUITPP.ConditionContainer = value;
        changeRoverBitList.Clear();
        GetComponentsInChildren(changeRoverBitList);

        for (int i = 0; i < changeRoverBitList.Count; i++)
        {
            if (changeRoverBitList[i].connectType == CrainEnd.welder)
            {
                changeRoverBitList[i].toogleNormalRedPoster(value);
                return;
            }
        }
    }
}
