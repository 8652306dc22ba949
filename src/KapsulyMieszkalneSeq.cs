/*
 * Runs two independent effects from inspector flags in Update. When getUp first becomes true, a
 * one-time coroutine lifts both actor and cameraObject by howMany per frame for howTime frames.
 * Each change of toogleFar flips the canvas planeDistance between 0.05 and 0.8.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

using static UltimateSurvivalMod.GameControllerSecond;
using UnityEngine.UI;

public class KapsulyMieszkalneSeq : MonoBehaviour
{

    public GameObject actor;
    public GameObject cameraObject;

    public bool getUp;
    bool gettedUp;

    public int howTime;
    public float howMany;


    public bool toogleFar;
    /// <summary>
    /// toogledFar starts as true, so a toogleFar left at false causes one flip on the first Update.
    /// </summary>
    bool toogledFar = true;
    public Canvas canvas;


    private void Update()
    {
        if (getUp && !gettedUp)
        {
            StartCoroutine(gettingUp());
            // gettedUp is never reset, so the lift runs at most once for each instance.
            gettedUp = true;
        }

        if(toogleFar != toogledFar)
        {
            // Approximately absorbs float error, so a distance read back as about 0.05 still
            // counts as near. Any other value switches to 0.05.
            if (Mathf.Approximately(canvas.planeDistance, 0.05f))
            {
                canvas.planeDistance = 0.8f;
            }
            else
            {
                canvas.planeDistance = 0.05f;
            }
            toogledFar = toogleFar;
        }

    }


    IEnumerator gettingUp()
    {
        for(int i = 0; i < howTime; i++)
        {
            actor.transform.position += new Vector3(0, howMany, 0);

            cameraObject.transform.position += new Vector3(0, howMany, 0);

            yield return new WaitForEndOfFrame();
        }
    }
}
