/*
 * Turns this object with the workbench camera axes read from RewiredInput.inputVarWorkbench on
 * every frame. Yaw and pitch build up in rotationX and rotationY and are clamped. The object is
 * then moved to sit distanceYToTarget above _target, and its world yaw is copied onto _target.
 * Holding the precision tool, or calling OnEnterBoard, switches to the slow sensitivities.
 * OnleaveBoard starts a coroutine that raises sensitivity from the slow values back up to
 * baseSensitivity over many frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using static UltimateSurvivalMod.GameControllerSecond;
using Evlemex.OccupyMars;
using GameSettings = Evlemex.OccupyMars.GameSettings;



public class JoyLook : MonoBehaviour
{
    public bool slowermovement;
    public enum RotationAxes { JoyXAndY = 0, JoyX = 1, JoyY = 2 }
    public float sensitivityX = 45F;
    public float sensitivityY = 45F;

    /// <summary>
    /// Nothing in this class reads baseSlowSensitivity.
    /// </summary>
    public float baseSlowSensitivity = 0.3f;

    /// <summary>
    /// Start overwrites this inspector value with sensitivityX, so the default of 2 is replaced and
    /// the value set for sensitivityX wins.
    /// </summary>
    public float baseSensitivity = 2f;
    float rotationY = 0F;
    float rotationX = 0f;
    public float slowsensitivityX = 0.4f; //domyslna czulosc
    public float slowsensitivityY = 0.4f;

    public float minimumX = -360F;
    public float maximumX = 360F;
    public float minimumY = -60F;
    public float maximumY = 60F;

    [Header("Odleglosc Y od celu")]
    public float distanceYToTarget = 2f;
    public Transform _target;


    public RotationAxes axes = RotationAxes.JoyXAndY;

    void Start()
    {
        baseSensitivity = sensitivityX;
    }

    // Update is called once per frame
    void Update()
    {

        // The precision flag is set before the rotation below, so a press takes effect on the same
        // frame.
        if (RewiredInput.inputVarWorkbench.precisionToolDown)
        {
            slowermovement = true;
        }

        if (RewiredInput.inputVarWorkbench.precisionToolUp)
        {
            slowermovement = false;
        }

        if (axes == RotationAxes.JoyXAndY)
        {
            if (slowermovement)
            {
                // Each frame adds input × slow sensitivity × the FPP mouse setting. With input 1
                // and a setting of 1 that is 0.4 degrees, against 45 degrees in the normal branch.
                rotationX += RewiredInput.inputVarWorkbench.cameraHorizontal * slowsensitivityX * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP;
                rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);

                rotationY += RewiredInput.inputVarWorkbench.cameraVertical * slowsensitivityY * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP ;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY); //ustawia graniczne wartosci
                transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0); //odbija
            }
            else
            {
                rotationX += RewiredInput.inputVarWorkbench.cameraHorizontal * sensitivityX * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP;
                rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);

                rotationY += RewiredInput.inputVarWorkbench.cameraVertical * sensitivityY * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY); //ustawia graniczne wartosci
                transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0); //odbija

            }

        }
        else if (axes == RotationAxes.JoyX)
        {
            if (slowermovement)
            {
                // The JoyX mode turns the transform directly and never updates rotationX, so
                // switching back to JoyXAndY resumes from the old stored yaw.
                transform.Rotate(0, (RewiredInput.inputVarWorkbench.cameraHorizontal) * slowsensitivityX * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP, 0);

            }
            else
            {
                transform.Rotate(0, (RewiredInput.inputVarWorkbench.cameraHorizontal) * sensitivityX * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP, 0);
            }
        }
        else
        {
            if (slowermovement)
            {
                rotationY += RewiredInput.inputVarWorkbench.cameraVertical * slowsensitivityY * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY); //ustawia graniczne wartosci
                // The JoyY mode keeps the current local yaw and replaces only the pitch.
                transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0); //odbija
            }
            else
            {
                rotationY += RewiredInput.inputVarWorkbench.cameraVertical * sensitivityY * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY); //ustawia graniczne wartosci
                transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0); //odbija
                transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0); //odbija
            }

        }

        //Rozmiaru Y od celu
        transform.position = new Vector3(_target.position.x, _target.position.y + distanceYToTarget, _target.position.z);

        // Only the yaw of _target follows the camera; its own pitch and roll are kept.
        _target.rotation = Quaternion.Euler(_target.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, _target.rotation.eulerAngles.z);

    }

    /// <summary>
    /// This flag guards against starting a second ramp while one is still running.
    /// </summary>
    bool isDuringCorutine = false;
    public void OnleaveBoard()
    {
        if (isDuringCorutine == false)
            StartCoroutine(OnleaveBoardc());
    }


    /// <summary>
    /// Both branches turn on slow movement. When a ramp is flagged as running, the flag is also
    /// cleared so that a later OnleaveBoard can start a new ramp.
    /// </summary>
    public void OnEnterBoard()
    {


        if (isDuringCorutine == true)
        {
            StopCoroutine(OnleaveBoardc());
            slowermovement = true;
            isDuringCorutine = false;
        }
        else
        {
            slowermovement = true;
        }
    }


    IEnumerator OnleaveBoardc()
    {
        slowermovement = false;


        // The ramp starts from the slow values and not from the current ones.
        sensitivityX = slowsensitivityX;
        sensitivityY = slowsensitivityY;


        isDuringCorutine = true;

        // Y rises in the same steps as X until X reaches baseSensitivity. With a slow value of 0.4
        // and a base of 45, that takes about 892 frames.
        while (sensitivityX < baseSensitivity)
        {

            sensitivityX += 0.05f;
            sensitivityY += 0.05f;




            yield return null;
        }

    }



}
