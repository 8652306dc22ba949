/*
 * Cancel element for a TMP input field. On cancel while the field is being edited, selection moves
 * to a fallback selectable and the cancel counts as handled. Open registers the element in the
 * master change panel's selectable queue at the serialized level.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI;

public class UIInputFieldCancelElement : MonoBehaviour, IUICancelElement {
    [SerializeField] protected TMP_InputField inputField;
    [SerializeField] private Selectable onCancelSeletable;
    [SerializeField] protected int level;

    public virtual GameObject GetFirstSelected() {
        return onCancelSeletable.gameObject;
    }


    public virtual bool OnCancel(out bool removeElement) {
        removeElement = true;
        // When not focused it returns false, so the cancel is not taken here, though removeElement
        // is still set to true.
        if (inputField.isFocused) {
            EventSystem.current.SetSelectedGameObject(onCancelSeletable.gameObject);
            return true;
        }
        return false;
    }

    public void OnCancelForce() { }

    public bool OnScrollHorizontal(float value) {
        return false;
    }

    public bool OnScrollVertical(float value) {
        return false;
    }

    public virtual void Open() {
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, level);

    }
}
