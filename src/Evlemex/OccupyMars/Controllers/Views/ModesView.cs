/*
 * Builds one ItemView per value of DeviceType under a container and keeps exactly one highlighted,
 * following the handler's current DeviceMode. Initialize does its work only once and must precede
 * OnChangeMode, which reads the list it creates.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.Controllers.Devices.Data;
using Evlemex.OccupyMars.Controllers.Handlers;
using UnityEngine;
using DeviceType = Evlemex.OccupyMars.Controllers.Devices.Data.DeviceType;

namespace Evlemex.OccupyMars.Controllers.Views
{
    public class ModesView : MonoBehaviour
    {
        [SerializeField] private GameObject modeContainer;
        [SerializeField] private ItemView modeItem;

        private List<ItemView> modes;

        public void Initialize(ControllerHandler controller)
        {
            if (modes != null)
            {
                return;
            }
            
            modes = new List<ItemView>();
            // Enum.GetValues returns the values sorted by numeric value, and that order becomes
            // the list order; the first item starts selected.
            var modesTypes = (DeviceType[])Enum.GetValues(typeof(DeviceType));
            
            foreach (DeviceType modeType in modesTypes)
            {
                var item = Instantiate(modeItem, modeContainer.transform);
                item.SetName(Devices.Data.EnumHelper.GetDescription(modeType));
                item.Unselect();
                
                modes.Add(item);
            }
            
            modes[0].Select();
        }

        public void OnChangeMode(VehiclesControllerHandler controller)
        {
            // The mode's integer value is used directly as a list index, so a mode with value 2
            // highlights the third item; a value outside the list leaves every item unselected.
            int index = (int)controller.DeviceMode;

            for (int i = 0; i < modes.Count; i++)
            {
                if (i == index)
                {
                    modes[i].Select();
                }
                else
                {
                    modes[i].Unselect();
                }
            }
        }
    }
}
