/*
 * Radio-style highlight for the Button components under this object: one button shows the pressed
 * sprite and all others show the normal sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleButtonsGroup : MonoBehaviour
{

    private List<Button> buttons = new List<Button>();
    public Sprite pressed;
    public Sprite normal;

    void Awake()
    {
        // Collects child Buttons, including nested ones, in hierarchy order. The first is marked
        // pressed, so at least one must exist.
        GetComponentsInChildren<Button>(buttons);
        buttons[0].GetComponent<Image>().sprite = pressed;
    }

    /// <summary>
    /// Passing a button that is not in the group leaves every button showing the normal sprite.
    /// </summary>
    public void SetPressed(Button _button)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (_button == buttons[i])
                buttons[i].GetComponent<Image>().sprite = pressed;
            else
                buttons[i].GetComponent<Image>().sprite = normal;
        }
    }

}
