/*
 * Keeps a row of ItemView entries, one per device added through a ControllerHandler, each paired
 * with the integer key from the handler's restricted device list. Add appends a view for the
 * newest entry, Remove drops views whose key the handler no longer reports as connected, and
 * Select highlights the handler's selected index and scrolls it into view. The list is created
 * lazily, so calls made before Initialize still work.
 */
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.Controllers.Devices;
using Evlemex.OccupyMars.Controllers.Handlers;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Views
{
    public class DeviceView : MonoBehaviour
    {
        [SerializeField] private ScrollRectScroller scroller;
        [SerializeField] private GameObject deviceContainer;
        
        private List<(int, ItemView)> Devices => devices ?? (devices = new List<(int, ItemView)>());
        private List<(int, ItemView)> devices;
        private List<ItemView> modes;
        private int selectedIndex;
        
        private void Awake()
        {
            selectedIndex = 0;
        }

        public void Clear()
        {
            for (int i = 0; i < Devices.Count; i++)
            {
                Destroy(Devices[i].Item2.gameObject);
            }
            
            Devices.Clear();
        }
        
        public void Add(ControllerHandler controller)
        {
            if (controller.DevicesRestricted.Count == 0)
            {
                return;
            }
            
            // Only the last entry of DevicesRestricted gets a view, so Add is expected once after
            // each device is appended; an empty list adds nothing.
            var device = controller.DevicesRestricted.ElementAt(controller.DevicesRestricted.Count - 1);
            
            ItemView newView = Instantiate(device.Item2.GraphicRepresentation, deviceContainer.transform);
            
            // The new view starts selected when it lands at the remembered selected index; with
            // selectedIndex 0 the first view added is highlighted and later ones are not.
            if (Devices.Count == selectedIndex)
            {
                newView.Select();
            }
            else
            {
                newView.Unselect();
            }
            
            Devices.Add((device.Item1, newView));
            scroller.ScrollToTargetIfIsNotOnScreen(Devices[selectedIndex].Item2.GetComponent<RectTransform>());
        }

        public void Remove(ControllerHandler controller)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = Devices.Count - 1; i >= 0; i--)
            {
                if (controller.DeviceConnected(Devices[i].Item1))
                {
                    continue;
                }

                var itemView = Devices[i].Item2;
                Devices.RemoveAt(i);
                Destroy(itemView.gameObject);
            }
        }
        
        public void Select(ControllerHandler controller)
        {
            int targetIndex = controller.SelectedIndex;
            // An index outside the list throws only when the list has entries; with an empty list
            // any index is accepted and stored.
            if (targetIndex < 0 || targetIndex >= Devices.Count)
            {
                if (Devices.Count != 0)
                {
                    throw new System.Exception("Index is out of device list bounds.");
                }
            }

            for (int i = 0; i < Devices.Count; ++i)
            {
                if (i != targetIndex)
                {
                    Devices[i].Item2.Unselect();
                }
                else
                {
                    Devices[i].Item2.Select();
                    scroller.ScrollToTargetIfIsNotOnScreen(Devices[i].Item2.GetComponent<RectTransform>());
                }
            }
            
            selectedIndex = targetIndex;
        }

        public void Initialize(ControllerHandler controller)
        {
            if (devices != null)
            {
                return;
            }
            
            devices = new List<(int, ItemView)>();
        }
    }
}
