/*
 * Runs one of three timed cutscene sequences, chosen by Part3 and UpgradeVersion2: a
 * post-processing swap, switching the diagnostic screen on, or the crane disassembly. The
 * disassembly sequence sets up the scene, drives the diagnostic screen through selection and its
 * camera, then sets crane. FixedUpdate then rotates and lowers the crane, swaps the crosshairs
 * and, on a timer, spins the main cart element and spreads its side parts apart. Progress moves
 * forward only through the crane, disassembly and time fields.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class Movie_Upgrade : MonoBehaviour
{
    public bool Part3;
    public bool UpgradeVersion2;
    public PostProcessingBehaviour _postProc;
    public PostProcessingProfile _startprofile;
    public PostProcessingProfile _profilePOVUpgrade;
    public Transform pushcart;
    public Movie_DiagnosticStation UIDiagnostic;
    public GameObject ActorScrewdriving;
    public GameObject RoverEnd;
    public CrainManipulation _crainScript;
    public Transform target;
    public Transform GoodCrossHair;
    public Transform WrongCrossHair;
    public Transform pushCartMain;
    public Transform pushCartLeft;
    public Transform pushCartRight;
    public Transform RoverEndInPushCart;
    private Transform GarageDoor;
    private float rotation;
    private float position;
    private float position2;
    public float speed2 = 0.02f;
    private float speed = 500;
    private Vector3 startPosition;
    private Vector3 startPositionMainElement;
    private bool crane;
    private bool disassembly;
    private float time;
    private bool finishH;

    void Start()
    {
        startPosition = pushCartLeft.transform.localPosition;
        position = startPosition.x;
        startPositionMainElement = pushCartMain.transform.localPosition;
        position2 = startPositionMainElement.z;

        // UpgradeVersion2 wins when both flags are set; Press runs only when Part3 is set alone.
        if (!Part3 && !UpgradeVersion2)
        {
            Invoke("FPPCam", 10f);
        }
        else
        {
            if(UpgradeVersion2)
            {
                Invoke("UpgradeVer2", 1f);
            }
            else
            {
                Invoke("Press", 8f);
            }
        }
    }

    private void FixedUpdate()
    {
        // The crane first rotates at 2 per second up to 256.1, then lowers at 2 per second until
        // its height passes -4. Only then does the third block fire and start the disassembly
        // clock.
        if(crane)
        {
            if(_crainScript.CrainRotation < 256.1f)
            {
                _crainScript.CrainRotation += Time.deltaTime * 2;
            }
        }
        if(crane)
        {
            if (_crainScript.CrainRotation >= 256.1f)
            {
                if (_crainScript.CrainHeight > -4)
                {
                    _crainScript.CrainHeight -= Time.deltaTime * 2;
                }
            }
        }
        if (crane)
        {
            if (_crainScript.CrainHeight < -4)
            {
                WrongCrossHair.gameObject.SetActive(false);
                GoodCrossHair.gameObject.SetActive(true);
                disassembly = true;
            }
        }

        if(disassembly)
        {
            // time keeps growing once started, so the windows below are measured from the moment
            // the crane passed -4.
            time += Time.deltaTime;
        }
        
        // This is a quarter-second window. At 500 degrees per second the main element turns about
        // 125 degrees, and it moves back along local Z by speed2 × 0.25, which is 0.005 with the
        // default.
        if(time >= 5 && time <= 5.25f)
        {
            rotation += Time.deltaTime * speed;
            pushCartMain.transform.localRotation = Quaternion.Euler(0, 0, rotation);
            position2 -= Time.deltaTime * speed2;
            pushCartMain.transform.localPosition = new Vector3(startPositionMainElement.x, startPositionMainElement.y, position2);
        }
        if (time >= 7)
        {
            if(pushCartLeft.transform.localPosition.x > -0.0623f)
            {
                position += Time.deltaTime * 0.05f;
                // Left gets -position and right gets +position, both using the left part's y and
                // z. Spreading continues while the left x is above -0.0623, that is, until
                // position reaches 0.0623.
                pushCartLeft.transform.localPosition = new Vector3(-position, startPosition.y, startPosition.z);
                pushCartRight.transform.localPosition = new Vector3(position, startPosition.y, startPosition.z);
                // While the parts spread, the crane is lowered further toward -4.2 at 0.4 per
                // second.
                if(_crainScript.CrainHeight > -4.2)
                {
                    _crainScript.CrainHeight -= Time.deltaTime * 0.4f;
                }

                // finishH makes the reparent happen once, moving the rover into RoverEnd's parent.
                if(!finishH)
                {
                    finishH = true;
                    RoverEndInPushCart.SetParent(RoverEnd.transform.parent);
                }
            }
        }
    }



    private void FPPCam()
    {
        Debug.Log("FPPCam");
        _postProc.profile = _profilePOVUpgrade;
        // The POV profile stays for six seconds, then Looking restores the start profile.
        Invoke("Looking", 6f);
    }

    void Looking()
    {
        Debug.Log("Looking");
        _postProc.profile = _startprofile;
    }

    void Press()
    {
        Debug.Log("Press");
        UIDiagnostic.On = true;
    }

    void UpgradeVer2()
    {
        Debug.Log("ver 2");
        GarageDoor = GameObject.Find("hangar_door").transform;
        GarageDoor.localRotation = Quaternion.Euler(0, 0, 0);
        pushcart.transform.localPosition = new Vector3(0.045f, 0.018f, 4.45f);
        pushcart.transform.localRotation = Quaternion.Euler(0, 238.614f, 0);
        ActorScrewdriving.SetActive(false);
        RoverEnd.SetActive(false);
        UIDiagnostic.On = true;
        // Counting from Start, selection begins at 1.5 s, the crane camera at 6.8 s and the crane
        // at 7.5 s.
        Invoke("ShowCraneScreen",0.5f);
        Invoke("CraneCam", 5.8f);
        Invoke("StartCrane", 6.5f);
    }

    void ShowCraneScreen()
    {
        UIDiagnostic.SelectElement();
    }

    void CraneCam()
    {
        UIDiagnostic.CraneCamera();
    }

    void StartCrane()
    {
        crane = true;
    }
}
