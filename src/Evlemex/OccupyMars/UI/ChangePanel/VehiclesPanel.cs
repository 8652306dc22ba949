/*
 * Builds the vehicle list as buttons, one for the rover and one per active light vehicle, and
 * keeps the button order across saves. The order is stored as vehicle ids, with -1 standing for
 * the rover; it is read once by the first UpdateVehiclesPanel and written on
 * DataManager.OnSaveData only after that read. UpdateVehiclesPanel destroys the old buttons,
 * loads, then InitVehiclesPanel rebuilds the vehicle list, creates buttons from the saved or
 * default order, wires up/down navigation and selects the first button. Navigation is rewired
 * differently while the storage info panel is open under one button.
 */
using Rewired;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public class VehiclesPanel : MonoBehaviour
    {
        [SerializeField]
        private VehiclesManager vehiclesManager;

        [SerializeField]
        private VehiclesStorageManager storageManager;
        /// <summary>
        /// Taken from CrainManipulation in Awake; null entries in the order lists stand for this
        /// rover.
        /// </summary>
        private RoverData rover;

        [SerializeField]
        private List<LightVehicleReferencesHolder> vehiclesList;

        /// <summary>
        /// Snapshot filled by GetPreviousVehicleList; IniVehicleButtons compares it with
        /// vehiclesList to detect a changed vehicle set.
        /// </summary>
        [SerializeField]
        private List<LightVehicleReferencesHolder> previousVehiclesList;

        /// <summary>
        /// Button order as last saved or captured; a null entry marks the rover's position.
        /// </summary>
        [SerializeField]
        private List<LightVehicleReferencesHolder> vehiclesPanelOrder;

        [SerializeField]
        private GameObject vehicleButtonBasePrefab;

        [SerializeField]
        private GameObject noVehiclePanel;

        [SerializeField]
        private Transform vehiclesButtonsParent;

        [SerializeField]
        private List<VehiclesInfoButton> vehiclesButtons;
        public List<VehiclesInfoButton> VehiclesButtons => vehiclesButtons;

        [SerializeField]
        private ChangePanel changePanel;
        public ChangePanel ChangePanel => changePanel;

        [Header("Upgrade sprites references")]
        [Space]
        [SerializeField]
        private Sprite quadJetSprite;
        public Sprite QuadJetSprite => quadJetSprite;
        [SerializeField]
        private Sprite roverBatterySprite;
        public Sprite RoverBatterySprite => roverBatterySprite;

        private string saveIdentifier = "GameData?tag=VehiclesPanel";
        /// <summary>
        /// Gates Save so an order that was never read cannot overwrite stored data. It becomes true
        /// after the first Load even when no save exists.
        /// </summary>
        private bool loaded = false;

        private void Awake()
        {
            vehiclesManager = GameControllerSecond.Instance.VehiclesManager;
            rover = CrainManipulation.Instance.RPC.roverData;

            // Save is hooked to the static save event here and unhooked in OnDestroy.
            DataManager.OnSaveData += Save;
        }

        protected void Load()
        {
            if (ES2.Exists(saveIdentifier))
            {
                // Only the first load reads storage; later calls keep the in-memory order, which
                // GetVehicleButtonsOrder may have changed.
                if (!loaded)
                {
                    List<int> intVehicleOrder = ES2.LoadList<int>(saveIdentifier);

                    LoadVehiclsPanelOrder(intVehicleOrder);
                }
            }
            loaded = true;
        }
        /// <summary>
        /// For each saved id the LightVehicles entries are scanned: -1 adds null on the first step,
        /// a matching key adds that vehicle, and ids with no vehicle are dropped. For example, [3,
        /// -1, 7] with vehicles 3 and 5 gives [v3, null]. With no light vehicles at all, the inner
        /// loop never runs, so even -1 adds nothing.
        /// </summary>
        public void LoadVehiclsPanelOrder(List<int> data)
        {
            vehiclesPanelOrder.Clear();
            vehiclesPanelOrder.TrimExcess();

            foreach (int index in data)
            {
                foreach (KeyValuePair<int, LightVehicleReferencesHolder> lightVehicle in vehiclesManager.LightVehicles)
                {
                    if (index == -1)
                    {
                        vehiclesPanelOrder.Add(null);
                        break;
                    }
                    if (index == lightVehicle.Key)
                    {
                        vehiclesPanelOrder.Add(lightVehicle.Value);
                        break;
                    }
                }
            }
        }
        protected void Save()
        {
           if (!loaded)
           { 
                return;
           }

            // Null becomes -1 and every other entry becomes its LightVehicleData.VehicleId,
            // mirroring the decoding in LoadVehiclsPanelOrder.
            List<int> vehicleOrder = new List<int>();
            foreach (var vehicle in vehiclesPanelOrder)
            {
                if (vehicle == null)
                {
                    vehicleOrder.Add(-1);
                }
                else
                {
                    vehicleOrder.Add(vehicle.GetReference<UnityStandardAssets.Vehicles.Car.LightVehicleData>().VehicleId);
                }
            }

            ES2.Save(vehicleOrder, saveIdentifier);
        }
        public void UpdateVehiclesPanel()
        {
            // Old buttons are destroyed first so the rebuild does not duplicate them.
            foreach (var button in vehiclesButtons)
            {
                Destroy(button.gameObject);
            }
            vehiclesButtons.Clear();

            Load();

            InitVehiclesPanel();
        }
        public void GetVehicleButtonsOrder()
        {
            // Captures the current button order. A button whose VehicleHolder is unset, as
            // InitRoverButton leaves it, is stored as null, the rover marker.
            vehiclesPanelOrder.Clear();
            vehiclesPanelOrder.TrimExcess();
            for (int i=0; i < vehiclesButtons.Count; i++)
            {            
                if (vehiclesButtons[i].VehicleHolder != null)
                {
                    vehiclesPanelOrder.Add(vehiclesButtons[i].VehicleHolder);
                }
                else
                {
                    vehiclesPanelOrder.Add(null);
                }
                
            }   
        }

        public void InitVehiclesPanel()
        {
            storageManager.InfoPanelAttacher.TurnOffInfo();

            // The template is activated so copies are created active; both button-building paths
            // deactivate it again afterwards.
            vehicleButtonBasePrefab.SetActive(true);

            IniVehicleList();
            IniVehicleButtons();
            UpdateVehiclesInfoButtonsNavigation();

            // With no buttons, only the no-vehicle panel is shown and nothing is selected.
            if (vehiclesButtons.Count == 0)
            {
                noVehiclePanel.SetActive(true);
            }
            else
            {
                noVehiclePanel.SetActive(false);

                UpdateHierarchyButtonsVisibilityForAll();

                SelectFirstVehicleButton();
            }
        }

        public void IniVehicleList()
        {
            vehiclesList.Clear();
            vehiclesList.TrimExcess();

            // Ids 1 through Count are probed, so a vehicle whose key lies outside that range is
            // not listed. For example, keys 1, 2 and 5 give probes 1, 2 and 3, and only 1 and 2
            // are added.
            for (int i = 1; i < vehiclesManager.LightVehicles.Count + 1; i++)
            {
                LightVehicleReferencesHolder lightVehicle;
                vehiclesManager.TryGetLightVehicle(i, out lightVehicle);
                if (lightVehicle)
                {
                    vehiclesList.Add(lightVehicle);
                }
            }
        }

        public void GetPreviousVehicleList()
        {
            previousVehiclesList.Clear();
            previousVehiclesList.TrimExcess();       
            previousVehiclesList.AddRange(vehiclesList);
        }

        public void IniVehicleButtons()
        {
            // Without a saved order the default applies: the rover first, then light vehicles in
            // id order.
            if (vehiclesPanelOrder.Count == 0)
            {
                IniVehicleButtonsFirst();
            }
            else
            {
                InitButtonsFromVehiclesButtonsOrder();
                // SequenceEqual is order-sensitive. When the list differs from the snapshot,
                // active vehicles missing from the saved order are appended, so order [null, v1]
                // with list [v1, v2] gets v2 added at the end.
                if (!previousVehiclesList.SequenceEqual(vehiclesList))
                {
                    foreach (var vehicle in vehiclesList)
                    {
                        if (isOnVehicleList(vehicle))
                        {
                            if(vehicle.gameObject.activeSelf)
                                InitLightVehicleButton(vehicle);
                        }
                    }
                }

                vehicleButtonBasePrefab.SetActive(false);
            }
        }

        public void InitButtonsFromVehiclesButtonsOrder()
        {
            foreach (var vehicle in vehiclesPanelOrder)
            {
                if (vehicle == null)
                {
                    // A null entry yields the rover button only if the rover is built and active.
                    if (VehiclesSpawner.Instance.RoverBuilded && rover.gameObject.activeSelf)
                    {
                        InitRoverButton();
                    }
                }
                else
                {
                    if (vehicle.gameObject.activeSelf)
                    {                       
                        InitLightVehicleButton(vehicle);
                    }
                }
            }

            // A rover built after the order was saved has no null entry, so it is appended.
            if (!vehiclesPanelOrder.Contains(null) && VehiclesSpawner.Instance.RoverBuilded && rover.gameObject.activeSelf)
            {
                InitRoverButton();
            }
        }

        /// <summary>
        /// True for a vehicle present now but absent from the saved order, the ones that still need
        /// a button.
        /// </summary>
        public bool isOnVehicleList(LightVehicleReferencesHolder vehicle)
        {
            if (vehiclesList.Contains(vehicle) && !vehiclesPanelOrder.Contains(vehicle))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public void IniVehicleButtonsFirst()
        {
            if (VehiclesSpawner.Instance.RoverBuilded && rover.gameObject.activeSelf)
            {
                InitRoverButton();
            }

            foreach (var vehicle in vehiclesList)
            {
                if (vehicle.gameObject.activeSelf)
                {
                    InitLightVehicleButton(vehicle);                  
                }
            }
            vehicleButtonBasePrefab.SetActive(false);
        }

        public void InitRoverButton()
        {
            // Unlike light-vehicle buttons, VehicleHolder is left unset here. The upgrade slot
            // template is hidden after the upgrade check has used it.
            GameObject roverButtonStart = Instantiate(vehicleButtonBasePrefab, vehiclesButtonsParent);
            VehiclesInfoButton vehiclesInfoButton = roverButtonStart.GetComponent<VehiclesInfoButton>();

            vehiclesInfoButton.VehiclesPanel = this;
            vehiclesInfoButton.StorageManager = storageManager;

            vehiclesInfoButton.UpdateRoverInfoButtonData(rover);

            vehiclesInfoButton.CheckForRoverUpgrades();

            vehiclesButtons.Add(vehiclesInfoButton);

            vehiclesInfoButton.UpgradeSlotPrefab.SetActive(false);
        }

        public void InitLightVehicleButton(LightVehicleReferencesHolder vehicle)
        {
            GameObject vehicleInfoButtonStart = Instantiate(vehicleButtonBasePrefab, vehiclesButtonsParent);
            VehiclesInfoButton vehiclesInfoButton = vehicleInfoButtonStart.GetComponent<VehiclesInfoButton>();
            vehiclesInfoButton.VehiclesPanel = this;
            vehiclesInfoButton.StorageManager = storageManager;

            vehiclesInfoButton.VehicleHolder = vehicle;

            vehiclesInfoButton.UpdateVehiclesInfoButtonData();
            vehiclesInfoButton.UpdateVehiclesAdditionalData();

            vehiclesButtons.Add(vehiclesInfoButton);
        }

        public void UpdateHierarchyButtonsVisibilityForAll()
        {
            foreach (var vehiclesInfoButton in vehiclesButtons)
            {
                vehiclesInfoButton.UpdateHierarchyButtonsVisibility();
            }
        }

        /// <summary>
        /// Refreshes only the two buttons involved in a move; both indices must be within
        /// vehiclesButtons.
        /// </summary>
        public void UpdateHierarchyButtonsVisibilityForOnlyChangedButtons(int oldIndex, int newIndex)
        {
            vehiclesButtons[oldIndex].UpdateHierarchyButtonsVisibility();
            vehiclesButtons[newIndex].UpdateHierarchyButtonsVisibility();
        }   
        public void UpdateVehiclesInfoButtonsNavigation()
        {
            // With the storage open under button k, button k+1's Up points to the last container
            // item instead of button k; button k's Down is left unchanged here. With 4 buttons and
            // k=1: b0 gets up null and down b1; b1 gets up b0; b2 gets up set to the last item and
            // down b3; b3 gets up b2 and down null.
            if (storageManager.InfoPanelAttacher.IsOpen)
            {          
                for (var i = 0; i < vehiclesButtons.Count; i++)
                {
                    if(i == storageManager.ThisVehicleButtonStorageOpenIndex)
                    {
                        if (i == 0)
                        {
                            vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(null);
                        }
                        else
                        {
                            vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(vehiclesButtons[i - 1].GetComponent<Button>());
                        }  
                    }
                    else if (i == storageManager.ThisVehicleButtonStorageOpenIndex + 1)
                    {               
                        // Requires at least one container item button.
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(storageManager.ItemsInVehicleContainerButtons[storageManager.ItemsInVehicleContainerButtons.Count - 1]);
                        if (i == vehiclesButtons.Count - 1)
                        {
                            vehiclesButtons[i].GetComponent<Button>().SetNavigationDown(null);
                        }
                        else
                        {
                            vehiclesButtons[i].GetComponent<Button>().SetNavigationDown(vehiclesButtons[i + 1].GetComponent<Button>());
                        }
                    }
                    else if (i == vehiclesButtons.Count -1)
                    {
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(vehiclesButtons[i - 1].GetComponent<Button>());
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationDown(null);
                    }
                    else if (i == 0)
                    {
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(null);
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationDown(vehiclesButtons[i + 1].GetComponent<Button>());
                    }
                    else
                    {
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(vehiclesButtons[i - 1].GetComponent<Button>());
                        vehiclesButtons[i].GetComponent<Button>().SetNavigationDown(vehiclesButtons[i + 1].GetComponent<Button>());
                    }
                }
            }
            else
            {
                // Each adjacent pair is linked both ways; the first button's Up and the last
                // button's Down are not touched in this branch.
                for (var i = 1; i < vehiclesButtons.Count; i++)
                {
                    vehiclesButtons[i].GetComponent<Button>().SetNavigationUp(vehiclesButtons[i - 1].GetComponent<Button>());
                    vehiclesButtons[i - 1].GetComponent<Button>().SetNavigationDown(vehiclesButtons[i].GetComponent<Button>());
                }
            }
        }

        public void SelectFirstVehicleButton()
        {
            if (vehiclesButtons.Count > 0)
            {
                // Selection goes through the change panel rather than the EventSystem directly.
                changePanel.setSelected(vehiclesButtons[0].gameObject);
            }
        }

        private void OnDestroy()
        {
            DataManager.OnSaveData -= Save;
        }
    }
}
