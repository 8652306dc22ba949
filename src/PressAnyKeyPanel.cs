/*
 * Shows a press-any-key screen. OnPanelStart fades the canvas in, starts pulsing text and allows
 * skipping after one real-time second. After that, any key or the Rewired interact input hides the
 * panel and starts the main menu's UI preparation coroutine. The canvas's blocksRaycasts doubles
 * as the panel's shown flag, so OnPanelStart does nothing while the panel is already up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using UltimateSurvivalMod;
using UnityEngine;
public class PressAnyKeyPanel : MonoBehaviour
{
    [SerializeField] TweensManager tweensManager;
    [SerializeField] MainMenuManager menuManager;
    [SerializeField] bool canSkipToMainMenu;
    [SerializeField] CanvasGroup canvas;

    void Start()
    {
        this.OnPanelHide();        
    }

    public void SetCanSkipMainMenu(bool setSkip)
    {
        canSkipToMainMenu = setSkip;
    }
    public void OnPanelHide()
    {
        tweensManager.FadingOut(canvas);
        canvas.blocksRaycasts = false;
        canSkipToMainMenu = false;
    }

    public void OnPanelStart()
    {
        menuManager.FixStarsCamera();
        if (!canvas.blocksRaycasts)
        {
            tweensManager.FadingIn(canvas);
            canvas.blocksRaycasts = true;
            tweensManager.PulsingAlphaText();
            StartCoroutine(changeCanSkipToMainMenu());
        }

    }

    IEnumerator changeCanSkipToMainMenu()
    {
        // Input during the first real-time second after the panel opens is ignored.
        yield return new WaitForSecondsRealtime(1f);
        canSkipToMainMenu = true;
    }
    void Update()
    {
        if (Input.anyKeyDown || GameControllerSecond.RewiredInput.inputVarDefault.interact)
        {
            if (canSkipToMainMenu)
            {
                // The flag is cleared at once so the same press cannot start PrepareUICoroutine a
                // second time.
                canSkipToMainMenu = false;
                OnPanelHide();
                StartCoroutine(menuManager.PrepareUICoroutine());
            }

        }
    }
}
