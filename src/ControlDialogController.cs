/*
 * Holds one static on-screen Text for control hints: Awake finds the object named
 * ControlDialogTxt, and static calls show the text mapped to an enum key, hide it, or report
 * whether it is showing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ControlDialogController : MonoBehaviour
{
    public static Text textUIcontrol;
    /// <summary>
    /// Maps controlTextesShort keys to objects whose ToString is displayed; also read by
    /// LookAtControll.ShowInfo. A key with no entry returns null, so ShowControlDialog throws.
    /// </summary>
    public static Hashtable controlTextes = new Hashtable();

    public enum controlTextesShort
    {
        pushEputMagnet,
        pushEputBalloon,
        holdEFpump,
        pushEconnectBalloon,
        pushEDISconnectBalloon,
        pushEHoldBalloon,
        pushELeaveBaloon,

        pushEcarIn,
        pushEcarOut,

        pushCphotoOn,
        pushCphotoOff,
        pushSpacePOI,
        pushSpacePhoto,
        pushTabCraneIn,
        pushTabCraneOut,
        pushEcraneOn,
        pushEcraneOff,

        pushEboatOff,
        pushEboatOn,
        pushXhopIntoWater,

        pushEtoStartInteract,
        pushEtoStopInteract,
        pushEtoKeepBarrel,
        pushEtoLeaveBarrel,
        pushXbackToBoat,
        pushSpaceMakeRope,
        wsadToFlight,

        pushFstartDroneControl,

        PushFToOpenChest,
        pushFToCloseChest,
        pushEFtoChset,
        pushFToUseMinisub,
        pushFtoBackFromMinisub,

        pushCtoUseMiniSubCamera,
        pushEtoUseMeserschmit,
        pushEtoCutTree,
        pushFleaveObject,
        pushEdisconnecyFromPlane
    }

    // Use this for initialization
    void Awake()
    {
        // GameObject.Find only sees active objects; with several instances the last Awake wins
        // because the field is static.
        textUIcontrol = GameObject.Find("ControlDialogTxt").GetComponent<Text>();
    }

    public static void ShowControlDialog(controlTextesShort key)
    {
        textUIcontrol.gameObject.SetActive(true);
        textUIcontrol.text = controlTextes[key].ToString();
    }

    public static void ClearDialogControl()
    {
        textUIcontrol.gameObject.SetActive(false);
        textUIcontrol.text = "";
    }

    public static bool CheckIsActive()
    {
        return textUIcontrol.IsActive();
    }
   
}
