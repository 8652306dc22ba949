using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using static Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageController;

namespace Evlemex.OccupyMars.FuseManagement
{
    /// <summary>
    /// This should be placed on an empty gameObject parented to the powerDevice prefab that should have a fusebox in ui
    /// </summary>
    public class DevicePowerUsageFuseBox : MonoBehaviour
    {
        /// <summary>
        /// Part of the save tag together with the parent piece ID. Two fuse boxes on one piece need
        /// different values, or they overwrite each other. With saveID 1 and piece ID 42 the tag is
        /// "BuildingSpecificData?tag=1DevicePowerUsageFuses42".
        /// </summary>
        [SerializeField]
        private int saveID = 1; 
        /// <summary>
        /// Entry i ties fuse i to a socket. An empty array makes Awake return before any
        /// subscription, so the component does nothing.
        /// </summary>
        [SerializeField]
        private Socket[] socketAssignments;
        [SerializeField]
        private FusePanel fusePanel;

        private PowerUsageControllersSockets powerUsageControllersSockets;
        private BuildingPiece parentPiece;

        /// <summary>
        /// Events are subscribed before Initialize(false), so the panel is wired before any load or
        /// save event arrives.
        /// </summary>
        private void Awake()
        {
            if (socketAssignments.Length == 0)
            {
                return;
            }

            powerUsageControllersSockets = GetComponentInParent<PowerUsageControllersSockets>();
            if (powerUsageControllersSockets == null)
            {
                Debug.LogError("No PowerUsageControllersSockets found!");
                return;
            }

            // The piece on the same object as the sockets component supplies the ID used in the
            // save tag.
            parentPiece = powerUsageControllersSockets.GetComponent<BuildingPiece>();

            DataManager.OnLoadFinish += onLoad;
            DataManager.OnSaveData += onSave;

            powerUsageControllersSockets.OnNewPowerUsageControllerAdded += onNewPowerUsageControllerAdded;

            Initialize(false);
        }

        /// <summary>
        /// Indices past the socket list return null. Negative indices are not checked.
        /// </summary>
        public DevicePowerUsageController GetControllerAssignedToFuse(int fuseIndex)
        {
            if (fuseIndex >= socketAssignments.Length)
                return null;

            return powerUsageControllersSockets.GetPowerUsageControllerOnSocket(socketAssignments[fuseIndex]);
        }

        /// <summary>
        /// Returns one entry per fuse in the panel, with null where no socket or device exists. Its
        /// length follows the fuse count, not the socket count, and the UI relies on that order.
        /// </summary>
        public DevicePowerUsageController[] GetAllControllers()
        {
            List<DevicePowerUsageController> controllers = new List<DevicePowerUsageController>();

            for (int i = 0; i < fusePanel.FuseBox.fuses.Length; i++)
            {
                controllers.Add(GetControllerAssignedToFuse(i));
            }

            return controllers.ToArray();
        }

        /// <summary>
        /// Every fuse gets PowerDirection.Global. The load path runs only when no saved fuse data
        /// exists. It sets each switch from the device's ActivatedByDefault and switches empty
        /// sockets on. The other path wires onFuseChange into the panel.
        /// </summary>
        private void Initialize(bool fromLoad)
        {
            List<PowerDirection> directions = Enumerable.Repeat(PowerDirection.Global, socketAssignments.Length).ToList();

            if (fromLoad)
            {
                fusePanel.SetupFuses(directions, socketAssignments.Length);

                for (int i = 0; i < socketAssignments.Length; i++)
                {
                    Socket socket = socketAssignments[i];
                    DevicePowerUsageController controller = powerUsageControllersSockets.GetPowerUsageControllerOnSocket(socket);
                    if (controller == null)
                    {
                        fusePanel.FuseBox.fuses[i].fuseSwitch.UpdateSwitch(true);
                        continue;
                    }

                    /*
                     * this is not done automatically because: 
                           if we switch fuse to off and we save it, just turning off entire device in load itself is not recommended 
                           because FuseBox.SetLoadData only calls eventAfterChange if switch is turning off. 
                           Devices which are deactivated by default in sockets socket assigments thus always turn off at load so we have to do it manually

                     * there should be no need to call fusePanel.FuseBox.UpdateLightColorsFromFuseStates() because it should be called in SetLoadData
                     */
                    if(controller.ActivatedByDefault)
                    {
                        fusePanel.FuseBox.fuses[i].fuseSwitch.UpdateSwitch(true);
                    }
                    else
                    {
                        fusePanel.FuseBox.fuses[i].fuseSwitch.UpdateSwitch(false);
                    }
                }
                return;
            }

            fusePanel.InitFuse(directions, onFuseChange, false, socketAssignments.Length);
        }

        [ContextMenu("Print power devices in sockets")]
        private void printPowerDevicesInSockets()
        {
            int i = 0;
            foreach (Socket socket in socketAssignments)
            {
                DevicePowerUsageController powerUsageController = powerUsageControllersSockets.GetPowerUsageControllerOnSocket(socket);
                string name = powerUsageController == null ? "null" : powerUsageController.name;
                Debug.Log($"{i}: {name}");
                i++;
            }
        }

        private void onPowerUsageControllerFirstStateChange(DevicePowerUsageController powerUsageController, State state)
        {
            if (powerUsageController == null)
                return;

            /*
             * this method is there because not all devices in powerUsageControllersSockets might be turned on on save,
             * however we should set their state in by fusebox fuse state. So this method is called when FusePanel calls OnFuseChanged 
             * with the switch still being off and DevicePowerUsageController is a newly added a new controller. 
             * On first StateChange SetDeviceState is called with the powerUsageController and since its a onetime call, 
             * the event its being called from can unassign since its no longer needed
             */
            powerUsageController.OnStateChanged -= onPowerUsageControllerFirstStateChange;
            // The handler is detached before any early return, so it runs at most once per
            // subscription.
            Socket socketAssigned = powerUsageControllersSockets.GetSocketAssignedToPowerUsageController(powerUsageController);
            if (socketAssigned == null)
                return;

            //Find on which index of socketAssignaments we lay on
            Fuse fuseToSwitch = null;
            // There is no break, so if a socket appears twice, the last index that still has a
            // fuse wins.
            for (int socketIndex = 0; socketIndex < socketAssignments.Length; socketIndex++)
            {
                if (socketAssignments[socketIndex] == socketAssigned)
                {
                    // if this is not checked each time, if we only have 3 fuses but assigned for example 4 sockets, we still get an error
                    if (socketIndex < fusePanel.FuseBox.fuses.Length)
                        fuseToSwitch = fusePanel.FuseBox.fuses[socketIndex];
                }
            }

            if (fuseToSwitch == null) //Did not find any onnected socket with in SocketAssignments that assigned correct index for us
            {
                return;
            }

            SetDeviceState(powerUsageController, fuseToSwitch);
        }

        /// <summary>
        /// This is called when a new controller is added to the open socket, however it will only activate automatically if the socket is open by default 
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="socket"></param>
        private void onNewPowerUsageControllerAdded(DevicePowerUsageController controller, Socket socket)
        {
            // During a load the fuse data restored by LoadFuseData decides device state, so new
            // controllers are left alone.
            if (DataManager.isLoadData)
                return;

            //Find on which index of socketAssignaments we lay on
            int socketIndex = -1;
            for (int i = 0; i < socketAssignments.Length; i++)
            {
                if (socketAssignments[i] == socket)
                {
                    socketIndex = i;
                    break;
                }
            }

            if (socketIndex == -1 || socketIndex >= fusePanel.FuseBox.fuses.Length)
                return;

            Fuse fuse = fusePanel.FuseBox.fuses[socketIndex];
            // A new device is only ever turned off here, never on. A closed fuse leaves it in its
            // own default state.
            if (!fuse.fuseSwitch.IsOn || fuse.damaged || !fuse.IsInSlot())
            {
                controller.DeactivateDevice(true);
            }
        }

        /// <summary>
        /// anyAction true means the change needs no device update. Controllers that are not yet
        /// initialized get the fuse state applied on their first state change.
        /// </summary>
        private void onFuseChange(FuseBox box, Fuse fuse, bool anyAction)
        {
            if (anyAction)
                return;

            //Find on which index of fuse we lay on
            int fuseIndex = -1;
            for (int i = 0; i < box.fuses.Length; i++)
            {
                if (box.fuses[i] == fuse)
                {
                    fuseIndex = i;
                    break;
                }
            }

            if (fuseIndex == -1 || fuseIndex >= socketAssignments.Length)
                return;

            Socket socket = socketAssignments[fuseIndex];
            DevicePowerUsageController powerUsageController = powerUsageControllersSockets.GetPowerUsageControllerOnSocket(socket);
            if (powerUsageController == null)
                return;

            if (!powerUsageController.Initialized)
            {
                powerUsageController.OnStateChanged += onPowerUsageControllerFirstStateChange;
                return;
            }

            SetDeviceState(powerUsageController, fuse);
        }

        /// <summary>
        /// A fuse counts as open when switched off, damaged or out of its slot. Only Activated or
        /// NotEnoughPower devices are turned off, and only Deactivated devices are turned on. Other
        /// states are untouched, so repeated calls change nothing.
        /// </summary>
        private void SetDeviceState(DevicePowerUsageController powerUsageController, Fuse fuse)
        {
            State currentState = powerUsageController.CurrentStateName;
            if (!fuse.fuseSwitch.IsOn || fuse.damaged || !fuse.IsInSlot())
            {
                if (currentState == State.Activated || currentState == State.NotEnoughPower)
                {
                    powerUsageController.DeactivateDevice(true);
                }
            }
            else
            {
                if (currentState == State.Deactivated)
                {
                    powerUsageController.ActivateDevice(true);
                }
            }
        }

        private void onSave()
        {
            // This tag must stay identical to the one built in onLoad.
            ES2.Save(fusePanel.SaveFuseBoxData(), $"BuildingSpecificData?tag={saveID}DevicePowerUsageFuses{parentPiece.ID}"); 
        }

        private void onLoad()
        {
            string tag = $"BuildingSpecificData?tag={saveID}DevicePowerUsageFuses{parentPiece.ID}";
            if (ES2.Exists(tag))
            {
                // With saved data, the fuse panel load drives the device states. Without it, the
                // fallback uses device defaults.
                FuseSaveES2 fuseData = ES2.Load<FuseSaveES2>(tag);
                fusePanel.LoadFuseData(fuseData, true); //this is where all the state change, socket activation/deactivation go about from fuse state when onLoad
            }
            else
            {
                Initialize(true);
            }
        }

        /// <summary>
        /// Socket i gets i+1 red spheres so its index can be read in the scene. The first row holds
        /// three, 0.1 apart, and the rest continue on a row 0.2 further along z. Index 4 shows
        /// three spheres and then two.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (socketAssignments == null)
                return;
            Gizmos.color = Color.red;
            for (int i = 0; i < socketAssignments.Length; i++)
            {
                if (socketAssignments[i] == null)
                {
                    continue;
                }

                Vector3 offset = new Vector3(0, 0.3f, 0);
                for (int j = 0; j <= i; j++)
                {
                    Gizmos.DrawSphere(socketAssignments[i].transform.position + offset, 0.05f);
                    offset.x += 0.1f;
                    if (j == 2)
                    {
                        offset.x = 0;
                        offset.z += 0.2f;
                    }
                }
            }
        }

        /// <summary>
        /// DataManager events are static and outlive this object, so they must be removed. The
        /// sockets check covers an Awake that returned early.
        /// </summary>
        private void OnDestroy()
        {
            DataManager.OnLoadFinish -= onLoad;
            DataManager.OnSaveData -= onSave;

            if (powerUsageControllersSockets != null)
            {
                powerUsageControllersSockets.OnNewPowerUsageControllerAdded -= onNewPowerUsageControllerAdded;
            }
        }
    }
}
