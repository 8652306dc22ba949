/*
 * Menu panel of tutorial buttons keyed by action: it injects itself into each button on start,
 * locks or unlocks buttons by action, and can turn off the panel's collider and monitor while a
 * tutorial loads. BeginTutorial leaves only the Exit button open and highlighted, and
 * EnableAllButtons opens every action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;

public class TutorialSelectPanel : MonoBehaviour
{
    [SerializeField]
    private List<TutorialSelectPanelButton> buttons = new List<TutorialSelectPanelButton>();

    [SerializeField]
    private Collider canvasCollider;

    [SerializeField]
    private Monitor2 monitor2;

    bool buttonsHighlightDisabled;

    public bool ButtonsHighlightDisabled => buttonsHighlightDisabled;
    
    public void Start() => ToggleButtons();

    void ToggleButtons()
    {
        foreach (var button in buttons)
        {
            // A missing entry ends the loop, so buttons listed after it are never injected.
            if (!button)
            {
                return;
            }

            button.Inject(this);
        }
    }

    public void DisableButtonsHighlighting()
    {
        // With this flag set, later StartHighlightButton calls on injected buttons return early.
        buttonsHighlightDisabled = true;

        foreach (var button in buttons)
        {
            button.StopHighlightButton();
        }
    }

    public void BeginTutorial()
    {
        foreach (TutorialSelectPanelButtonAction enumValue in Enum.GetValues(typeof(TutorialSelectPanelButtonAction)).Cast<TutorialSelectPanelButtonAction>())
        {
            if (enumValue == TutorialSelectPanelButtonAction.Exit)
            {
                UnlockPanel(enumValue, startHighlight: true);
                continue;
            }

            LockPanel(enumValue);
        }
    }

    public void ToggleCollider(bool value)
    {
        canvasCollider.enabled = value;
        monitor2.enabled = value;
        // Turning off also hides the enabled canvas, shows the disabled one and calls back on the
        // monitor.
        if (!value)
        {
            monitor2.canvasToSwitchEnable.SetActive(false);
            monitor2.canvasToSwitchDisable.SetActive(true);
            monitor2.back();
        }
    }

    public void LockPanel(TutorialSelectPanelButtonAction key)
    {
        // Find returns the first button with that action; when there is none, the call on the null
        // result throws.
        buttons.Find(x => x.Action == key).DisableButton();
    }

    public void UnlockPanel(TutorialSelectPanelButtonAction key, bool startHighlight = false)
    {
        buttons.Find(x => x.Action == key).EnableButton();

        if (startHighlight)
        {
            buttons.Find(x => x.Action == key).StartHighlightButton();
        }
    }

    public void EnableAllButtons()
    {
        foreach (TutorialSelectPanelButtonAction enumValue in Enum.GetValues(typeof(TutorialSelectPanelButtonAction)).Cast<TutorialSelectPanelButtonAction>())
        {
            UnlockPanel(enumValue);
        }
    }
}
