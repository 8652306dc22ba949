/*
 * Registers the dropdown with the panel queue at quequeLevel when it is selected or submitted, and
 * reports cancel as handled only while its list is open.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropdownUICanelElement : MonoBehaviour, IUICancelElement, ISelectHandler, ISubmitHandler
{
    [SerializeField] private TMP_Dropdown dropdown;
    [SerializeField] private int quequeLevel;

    public GameObject GetFirstSelected()
    {
        return null;
    }

    public bool OnCancel(out bool removeElement)
    {
        // Removal is requested on every cancel, open or not.
        removeElement = true;
        if (!dropdown.IsExpanded)
        {
            return false;
        }

        return true;
    }

    public void OnCancelForce()
    {
    }

    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    public bool OnScrollVertical(float value)
    {
        Scrollbar scrollbar = GetComponentInChildren<Scrollbar>();
        if (scrollbar)
        {
            // Moves by half the handle size per unit: size 0.2 and value 1 add 0.1.
            scrollbar.value += value * (scrollbar.size / 2);
        }

        // Reports handled even when no Scrollbar is found.
        return true;
    }

    public void Create()
    {
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this,quequeLevel);
    }

    public void Hide()
    {
        if(dropdown.IsExpanded)
        {
            dropdown.Hide();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        Create();
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Create();
    }
}
