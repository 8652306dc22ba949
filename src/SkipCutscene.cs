/*
 * Lets the player skip a cutscene by holding Escape or the Cancel button: Init stores the finish
 * callback, enables the component and blocks the pause menu, and Update fills circleImage over
 * skipTime (0.5 s) of continuous holding before calling that callback. Releasing resets the
 * progress and shows textHold again; Deinit clears the callback and progress and unblocks the
 * pause menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvivalMod;
using UnityEngine.EventSystems;

public class SkipCutscene : MonoBehaviour
{
    public delegate void skipDelegate();


    public Image circleImage;

    [SerializeField]
    private Transform textHold;


    private skipDelegate doAfterSkip;
    private float skipTime = 0.5f;
    private bool checking = false;
    private float currentTime = 0f; 

    public void Init(skipDelegate method)
    {
        doAfterSkip = method;
        checking = true;
        this.enabled = true;
        GameControllerSecond.Instance.PauseMenuManager.Blocked = true;
    }

    public void Deinit()
    {
        checking = false;
        this.enabled = false;
        doAfterSkip = null;
        currentTime = 0f;
        circleImage.transform.parent.gameObject.SetActive(false);
        circleImage.fillAmount = 0f;
        GameControllerSecond.Instance.PauseMenuManager.Blocked = false;
    }
    private void Update()
    {
        // When checking is off the component disables itself, though this frame's input is still
        // handled below.
        if(!checking)
        {
            this.enabled = false;
        }

        if (Input.GetKey(KeyCode.Escape) || Input.GetButton("Cancel"))
        {
            circleImage.transform.parent.gameObject.SetActive(true);
            // Fill is the held fraction, e.g. 0.25 s of 0.5 s gives 0.5; Lerp clamps it at 1.
            circleImage.fillAmount = Mathf.Lerp(0, 1, currentTime / skipTime);
            // Advances by the frame's elapsed time, so a hold lasts skipTime seconds.
            currentTime += Time.deltaTime;
            if(currentTime > skipTime)
            {
                circleImage.transform.parent.gameObject.SetActive(false);
                // In the scenes that use it the callback is a finish method that calls Deinit,
                // which clears the callback and disables this component.
                doAfterSkip();
                GameControllerSecond.Instance.PauseMenuManager.Blocked = false;
            }
            if(textHold != null && textHold.gameObject.activeSelf)
            {
                textHold.gameObject.SetActive(false);
            }
        }
        else
        {
            currentTime = 0f;
             circleImage.transform.parent.gameObject.SetActive(false);
             circleImage.fillAmount = 0f;
            if(textHold != null && !textHold.gameObject.activeSelf)
            {
                textHold.gameObject.SetActive(true);
            }
        }
    }
}
