/*
 * Button on the tutorial select panel that starts a tutorial scene and can pulse a highlight
 * image. PrepareTutorial blocks player input, disables the panel and starts a camera blend; the
 * blend calls OnBlendFinished, which asks LoadTutorials to prepare the scene, and when that raises
 * OnTutorialLoad, EnableInteractions restores input and the panel. The owning panel must call
 * Inject first, because PrepareTutorial and EnableInteractions use it.
 */
using System;
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class TutorialSelectPanelButton : MonoBehaviour,  ICameraBlend
{
    [SerializeField]
    private TutorialSelectPanelButtonAction action;

    [SerializeField]
    private Button button;

    [SerializeField]
    private GameObject lockedImage;

    [SerializeField]
    private Image image;

    [SerializeField]
    private string sceneName;

    [SerializeField]
    private string terrainName;

    [SerializeField]
    private Color targetColor;

    [SerializeField]
    private Color startColor;

    private bool useHighlight;
    private TutorialSelectPanel tutorialSelectPanel;
    private Coroutine highlightCoroutine;

    public TutorialSelectPanelButtonAction Action => action;
    public Button Button => button;

    private void Start()
    {
        // The lock icon follows the button's interactable state at start; EnableButton hides it
        // later.
        if (button.interactable)
        {
            lockedImage.SetActive(false);
            return;
        }

        lockedImage.SetActive(true);
    }

    public void OnEnable()
    {
        // The pulse starts here because Unity stops a behaviour's coroutines when its object is
        // disabled; StartHighlightButton only sets the flag.
        if(useHighlight) highlightCoroutine = StartCoroutine(HighlightCoroutine());
    }

    public void DisableButton() => button.interactable = false;

    public void EnableButton()
    {
        button.interactable = true;

        lockedImage.SetActive(false);

        // Selection passes through the event system's first-selected object before landing on this
        // button.
        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(button.gameObject);
    }

    public void PrepareTutorial()
    {
        // Subscribed before loading so EnableInteractions runs once the tutorial has loaded; that
        // handler unsubscribes itself.
        MonoSingleton<LoadTutorials>.Instance.OnTutorialLoad += EnableInteractions;
        MonoSingleton<LoadTutorials>.Instance.loadedByIntro = true;
        tutorialSelectPanel.ToggleCollider(false);
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = true;
        if (GameControllerSecond.MasterChangePanel != null)
        {
            GameControllerSecond.MasterChangePanel.OnCancel();
        }
        // Passes this button as the ICameraBlend receiver with 2f; OnBlendFinished continues the
        // flow when the blend ends.
        CameraBlend.instance.Init(true, this, 2f);
    }

    public void OnBlendFinished()
    {
        MonoSingleton<LoadTutorials>.Instance.PrepareTutorial(sceneName, action, terrainName);
    }

    void EnableInteractions()
    {
        MonoSingleton<LoadTutorials>.Instance.OnTutorialLoad -= EnableInteractions;
        tutorialSelectPanel.ToggleCollider(true);
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = false;
        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(button.gameObject);
    }

    public void StartHighlightButton()
    {
        if (tutorialSelectPanel != null && tutorialSelectPanel.ButtonsHighlightDisabled)
        {
            return;
        }

        useHighlight = true;

        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(button.gameObject);
    }

    public void StopHighlightButton()
    {
        useHighlight = false;
        // Hides the highlight image even when no coroutine is running.
        image.enabled = false;
        if (highlightCoroutine != null)
        {
            StopCoroutine(highlightCoroutine);
            highlightCoroutine = null;
        }
    }

    /// <summary>
    /// Pulses forever: colorValue rises by 0.05 to about 1 over roughly 20 steps, then falls back,
    /// lerping between startColor and targetColor; each step waits in real time, so it keeps
    /// running when the time scale is zero.
    /// </summary>
    IEnumerator HighlightCoroutine()
    {
        image.enabled = true;

        float colorValue = 0f;

        while (true)
        {
            while (colorValue < 1.0f)
            {
                colorValue += 0.05f;
                image.color = Color.Lerp(startColor, targetColor, colorValue);
                yield return new WaitForSecondsRealtime(0.001f);
            }

            while (colorValue > 0.0f)
            {
                colorValue -= 0.05f;
                image.color = Color.Lerp(targetColor, startColor, 1.0f - colorValue);
                yield return new WaitForSecondsRealtime(0.001f);
            }
        }
    }

    internal void Inject(TutorialSelectPanel tutorialSelectPanel)
    {
        this.tutorialSelectPanel = tutorialSelectPanel;
    }
}
