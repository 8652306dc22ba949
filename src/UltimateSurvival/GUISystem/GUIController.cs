/*
 * Holds scene references to the inventory windows, context menus and HUD pieces and hands them to
 * other UI code as a single shared component. The generic lookups pick an inspector window or
 * context menu by comparing the drag element type argument with Slot and SemiTrailerDragElement,
 * and return null for any other type. The visibility methods switch assigned GameObjects on or off
 * and keep no state of their own. A runtime-editable list of rect transforms lets
 * MouseOverSelectionKeeper tell callers whether the mouse is over one of them, so the current
 * selection can be kept. Awake registers three Rewired controller events, and their handlers only
 * write to the log.
 */
using Rewired;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    public class GUIController : MonoSingleton<GUIController>
    {
        #region Fields & Properties
        [Header("Setup")]
        [Reorderable,Tooltip("If the player clicks while on those rects, the current selection will not be lost.")]
        [SerializeField] ReorderableRectTransformList m_SelectionBlockers = null;

        [Header("Indicators")]
        public Indicator templateIndicator;
        public Transform spownParent;

        [SerializeField] Evlemex.OccupyMars.WelderIndicator welderIndicator = null;
        public Evlemex.OccupyMars.WelderIndicator WelderIndicator { get { return welderIndicator; } }

        [SerializeField] GameObject guiTPP = null;

        [SerializeField] ItemInspectorWindow itemInspector;
        public ItemInspectorWindow ItemInspector { get { return itemInspector; } }

        [SerializeField] ItemContextMenu itemContextMenu;
        public ItemContextMenu ItemContextMenu { get { return itemContextMenu; } }

        [SerializeField] SemiTrailerInspectorWindow semiTrailerItemInspector;
        public SemiTrailerInspectorWindow SemiTrailerItemInspector { get { return semiTrailerItemInspector; } }

        [SerializeField] SemiTrailerItemContextMenu semiTrailerItemContextMenu;
        public SemiTrailerItemContextMenu SemiTrailerItemContextMenu { get { return semiTrailerItemContextMenu; } }

        [SerializeField] ItemContextCounterMenu itemContextCounterMenu;
        public ItemContextCounterMenu ItemContextCounterMenu { get { return itemContextCounterMenu; } }

        [SerializeField] ItemCombineWindow itemCombineWindow;
        public ItemCombineWindow ItemCombineWindow { get { return itemCombineWindow; } }

        [SerializeField] CircuitBoardsContainerPanel circuitBoardsContainerPanel = null;
        public CircuitBoardsContainerPanel CircuitBoardsContainerPanel { get { return circuitBoardsContainerPanel; } }
        [SerializeField] RepairCursor repairCursor = null;
        public RepairCursor RepairCursor { get { return repairCursor; } }

        [SerializeField] GameObject panelControls = null;
        [SerializeField] GameObject indicatorsPanel = null;
        [SerializeField] GameObject croshair = null;
        [SerializeField] GameObject HUD2 = null;
        [SerializeField] GameObject tipsController = null;
        #endregion


        #region Main Functions

        /// <summary>
        /// Dispatches on the runtime type of TDragElement. If the stored window is not a
        /// UIElementInspectorWindow for the exact TContainer/TDragElement pair requested, the as
        /// cast yields null instead of throwing.
        /// </summary>
        public UIElementInspectorWindow<TContainer, TDragElement> getDragElementInspector<TContainer, TDragElement>()
            where TContainer : UIDragContainer<TContainer, TDragElement>
            where TDragElement : UIDragElement<TContainer, TDragElement>
        {
            if (typeof(TDragElement) == typeof(Slot))
            {
                return this.ItemInspector as UIElementInspectorWindow<TContainer, TDragElement>;
            }
            else if (typeof(TDragElement) == typeof(SemiTrailerDragElement))
            {
                return this.SemiTrailerItemInspector as UIElementInspectorWindow<TContainer, TDragElement>;
            }
            // Any drag element type other than the two above gets no inspector, so callers must
            // handle null.
            return null;
        }
        /// <summary>
        /// Same type dispatch as getDragElementInspector, but for context menus; unmatched or
        /// mismatched generic arguments also give null.
        /// </summary>
        public UIElementContextMenu<TContainer, TDragElement> getContextMenu<TContainer, TDragElement>()
            where TContainer : UIDragContainer<TContainer, TDragElement>
            where TDragElement : UIDragElement<TContainer, TDragElement>
        {
            if (typeof(TDragElement) == typeof(Slot))
            {
                return this.ItemContextMenu as UIElementContextMenu<TContainer, TDragElement>;
            }
            else if (typeof(TDragElement) == typeof(SemiTrailerDragElement))
            {
                return this.SemiTrailerItemContextMenu as UIElementContextMenu<TContainer, TDragElement>;
            }
            return null;
        }
        #endregion

        public void SetHUD2Visible(bool value)
        {
            // Plain toggle with no stored state, so calling it with the current state changes
            // nothing.
            HUD2.SetActive(value);
        }
        public void SetPanelControlsVisible(bool value)
        {
            panelControls.SetActive(value);
        }
        public void SetTipsControllerVisible(bool value)
        {
            tipsController.SetActive(value);
        }
        public void SetIndicatorsPanelVisible(bool value)
        {
            indicatorsPanel.SetActive(value);
        }
        public void SetCroshairVisible(bool value)
        {
            croshair.SetActive(value);
        }
        public void ToggleGUITPP(bool value)
        {
            guiTPP.SetActive(value);
        }


        /// <summary>
        /// Adding the same rect twice stores it twice, and removeSelectionBlocker then has to be
        /// called once for each copy.
        /// </summary>
        public void addSelectionBlocker(RectTransform blocker)
        {
            m_SelectionBlockers.List.Add(blocker);
        }

        public void removeSelectionBlocker(RectTransform blocker)
        {
            // List.Remove drops only the first matching entry and ignores rects that are not in
            // the list.
            m_SelectionBlockers.List.Remove(blocker);
        }
        public void addSelectionBlocker(System.Collections.Generic.List<RectTransform> blocker)
        {
            m_SelectionBlockers.List.AddRange(blocker);
        }

        public void removeSelectionBlocker(System.Collections.Generic.List<RectTransform> blocker)
        {
            // Removes each item one at a time, so duplicates in the argument each remove one
            // stored occurrence.
            foreach (RectTransform blockerItem in blocker)
            {
                m_SelectionBlockers.List.Remove(blockerItem);
            }
        }

        /// <summary>
        /// Returns true on the first blocker that contains the mouse. activeSelf tests only the
        /// blocker's own flag, so a blocker whose parent is inactive is still tested. Hit testing
        /// converts the mouse position using GameController.WorldCamera.
        /// </summary>
        public bool MouseOverSelectionKeeper()
        {
            for (int i = 0; i < m_SelectionBlockers.Count; ++i)
            {
                if (m_SelectionBlockers[i] == null)
                    continue;

                if (m_SelectionBlockers[i].gameObject.activeSelf)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(m_SelectionBlockers[i], Input.mousePosition, GameController.WorldCamera))
                        return true;
                }
            }
            return false;
        }

        private void Awake()
        {
            // These subscriptions are static Rewired events; the handlers below only log the
            // controller name, id and type.
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
            ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
        }
        void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        }

        void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        }

        void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
        {
            Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        }
    }
}
