/*
 * Colors an input field's background: the selected color after a deferred deactivation, and the
 * normal color on every frame while the field has focus. This marks the field as selected without
 * editing it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInputFieldSelector : MonoBehaviour {
    [SerializeField] protected TMP_InputField inputField;
    [SerializeField] protected Image background;
    [SerializeField] protected Color selectedColor, normalColor;
    public void waitAndDeactivateInputField() {
        StartCoroutine(DeactivateInputFiledEnumerator());

    }
    private IEnumerator DeactivateInputFiledEnumerator() {
        float oldAlpha = inputField.selectionColor.a;
        // Hiding the selection highlight stops the selected text from flashing while deactivation
        // waits for the end of the frame. The saved alpha is restored afterwards.
        inputField.selectionColor = new Color(inputField.selectionColor.r, inputField.selectionColor.g, inputField.selectionColor.b, 0f);
        yield return new WaitForEndOfFrame();
        inputField.DeactivateInputField();
        inputField.selectionColor = new Color(inputField.selectionColor.r, inputField.selectionColor.g, inputField.selectionColor.b, oldAlpha);
        ChangeToSelected();
    }
    public void ChangeToSelected() {
        background.color = selectedColor;
    }
    public void ChangeToDeselected() {
        background.color = normalColor;
    }
    /// <summary>
    /// Runs every frame, so while focused any selected color is overwritten right away.
    /// </summary>
    private void Update() {
        if (inputField.isFocused) {
            ChangeToDeselected();
        }
    }
}
