/*
 * Switches between output panels, one selected at a time. Selecting a panel restores full
 * background alpha on the others, stores its index on the door opener panel and fades its
 * background in from 0 to 1 over one second. Left and right switching wrap around the list. On a
 * joystick, Update parks selection on the dummy object every frame and turns horizontal input past
 * 0.2 either way into a door panel change of energyValue per frame.
 */
using DG.Tweening;
using Evlemex.OccupyMars;
using Rewired;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;

public class OutputNavigation : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField] private List<OutputCancelElement> panels = new List<OutputCancelElement>();
    [SerializeField] private DoorOpenerPanel doorOpenerPanel;
    [SerializeField] private GameObject dummyGameObject;
    [SerializeField] private float energyValue;

    #region PRIVATE_FIELDS

    private OutputCancelElement selectedOutput;

    #endregion PRIVATE_FIELDS

    #endregion SERIALIZED_FIELDS

    #region PUBLIC METHODS

    public void Init()
    {
        // Needs at least one panel.
        OnSelectPanel(panels[0]);
    }

    public void OnSelectPanel(OutputCancelElement panel)
    {
        Reset();
        selectedOutput = panel;
        doorOpenerPanel.CurrentIndex = panels.IndexOf(selectedOutput);
        FadingOut();

        if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)
        {
            EventSystem.current.SetSelectedGameObject(dummyGameObject);
        }
    }

    public void Reset()
    {
        foreach (OutputCancelElement panel in panels)
        {
            if (selectedOutput == null || panel != selectedOutput)
            {
                // Stops tweens on the panel, completing them, before alpha is forced to 1.
                panel.DOKill(true);
                DOTween.Kill(panel);
                panel.Background.alpha = 1f;
            }
        }
    }

    [ContextMenu("Lewo")]
    public void SwitchCategoryLeft()
    {
        int panelIndex = panels.IndexOf(selectedOutput);
        panelIndex--;
        // Wraps around: with three panels, index 0 goes to 2.
        if(panelIndex < 0)
        {
            panelIndex = panels.Count - 1;
        }
        SwitchCategory(panelIndex);
        GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
    }

    [ContextMenu("Prawo")]
    public void SwitchCategoryRight()
    {
        int panelIndex = panels.IndexOf(selectedOutput);
        panelIndex++;
        // Wraps around: the last index goes back to 0.
        if (panelIndex > panels.Count-1)
        {
            panelIndex = 0;
        }
        SwitchCategory(panelIndex);
        GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
    }

    public void SwitchCategory(int index)
    {
        OnSelectPanel(panels[index]);
    }

    public void FadingOut()
    {
        // Starts from 0 so the fade is visible even if alpha was already 1.
        selectedOutput.Background.alpha = 0f;
        selectedOutput.Background.DOFade(1f, 1f);
    }
    #endregion

    #region BUILTIN METHODS

    private void Update()
    {
        if (PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick)
        {
            EventSystem.current.SetSelectedGameObject(dummyGameObject);
            // Values within 0.2 of zero change nothing.
            if (GameControllerSecond.RewiredInput.inputVarUI.horizontal > 0.2)
            {
                doorOpenerPanel.ModifyPlusMinusJoystick(energyValue);
            }
            else if (GameControllerSecond.RewiredInput.inputVarUI.horizontal < -0.2)
            {
                doorOpenerPanel.ModifyPlusMinusJoystick(-1f * energyValue);
            }
        }
    }

    #endregion BUILTIN METHODS
}
