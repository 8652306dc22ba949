/*
 * Holds a panel's background group and the object that gets focus; MainButtonClick moves
 * EventSystem selection there, or clears it when firstSelected is unset.
 */
using UnityEngine;
using UltimateSurvivalMod;

public class OutputCancelElement : MonoBehaviour
{
    [SerializeField] private GameObject firstSelected;
    [SerializeField] private CanvasGroup background;

    public CanvasGroup Background
    {
        get { return background; }
        set { background = value; }
    }

    public void MainButtonClick()
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(GetFirstSelected());
    }

    public GameObject GetFirstSelected()
    {
        if (firstSelected != null)
        {
            return firstSelected;
        }
        return null;
    }
}
