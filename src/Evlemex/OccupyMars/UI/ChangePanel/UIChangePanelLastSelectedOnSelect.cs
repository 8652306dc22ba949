/*
 * Reports its GameObject to the assigned change panel as the last selected item whenever it is
 * clicked or selected through the EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public class UIChangePanelLastSelectedOnSelect : MonoBehaviour, IPointerClickHandler, ISelectHandler
    {
        [SerializeField]
        private ChangePanel changePanel;

        public void OnPointerClick(PointerEventData eventData)
        {
            SetLastSelectedOnSelect();
        }

        public void OnSelect(BaseEventData eventData)
        {
            SetLastSelectedOnSelect();
        }

        private void SetLastSelectedOnSelect()
        {
            changePanel.SetLastSelected(gameObject);
        }
    }
}
