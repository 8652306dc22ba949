/*
 * Keeps UI selection inside this panel and manages a binding-window entry in the master panel's
 * selectable queue. Each frame, Update compares the event system's selection with the last one it
 * accepted, and if selection has moved to something that is not one of this object's Selectable
 * children, it restores the previous selection. Start selects defaultButton when one is assigned.
 * The nested BindingWindow adds itself to the queue with argument 0 when created and removes entry
 * 0 when hidden, and OnEnable adds it again if it was left open.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvivalMod;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using Ude;

namespace Evlemex.OccupyMars.GameSettings
{
    public class Controls : MonoBehaviour
    {

        /// <summary>
        /// Holds the most recent selection found inside this panel, and it is restored whenever
        /// focus leaves the panel.
        /// </summary>
        private GameObject lastSelected;
        BindingWindow bindingWindow = new BindingWindow();
        List<GameObject> childrenObjectList = new List<GameObject>();

        [SerializeField]
        GameObject defaultButton;


        private void Update()
        {
            // get the currently selected object
            GameObject currentSelected = EventSystem.current.currentSelectedGameObject;

            // only react when the selection has changed
            if (currentSelected != null && currentSelected != lastSelected)
            {
                // The list is rebuilt on every selection change and includes inactive children, so
                // buttons added or enabled later also count as inside the panel.
                childrenObjectList.Clear();
                // get all the buttons and put them in a list
                foreach (var item in GetComponentsInChildren<Selectable>(true))
                {
                    childrenObjectList.Add(item.gameObject);
                }

                // cancel the effect of clicking on the previous buttons outside the panel
                if (!childrenObjectList.Contains(currentSelected))
                {
                    // If nothing inside the panel has been selected yet, lastSelected is null and
                    // the selection is cleared instead.
                    EventSystem.current.SetSelectedGameObject(lastSelected);
                    return;
                }

                lastSelected = currentSelected;
            }
        }

        private void Start()
        {
            if (defaultButton != null)
            {
                EventSystem.current.SetSelectedGameObject(defaultButton);
            }
        }
        private void OnEnable()
        {
            // Puts the window back into the master panel's queue when this panel is re-enabled
            // while the window is still marked open.
            if(bindingWindow.IsOpen)
                bindingWindow.Create();
        }
        public void OnBindingWindowOpen()
        {
            bindingWindow.Create();
        }

        public void OnBindingWindowClose()
        {
            bindingWindow.Hide();
        }


        /// <summary>
        /// A queue element whose cancel and scroll callbacks all return false, so it consumes no
        /// input and never asks to be removed on cancel.
        /// </summary>
        public class BindingWindow : IUICancelElement
        {
            [SerializeField]
            private bool isOpen;
            public bool IsOpen { get => isOpen; set => isOpen = value; }

            public GameObject GetFirstSelected()
            {
                return null;
            }
            public bool OnCancel(out bool removeElement)
            {
                removeElement = false;
                return false;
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
                return false;
            }

            public void Create()
            {
                // Uses argument 0, the same value Hide passes to remove the entry.
                GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 0);
                IsOpen = true;
            }

            public void Hide()
            {
                GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(0);
                // Writes the backing field directly, which has the same effect as the IsOpen
                // setter.
                isOpen = false;
            }
        }
    }
}
