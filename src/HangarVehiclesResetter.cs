/*
 * Runs the hangar gantry's vehicle reset panel. ShowUnlockedVehicles builds one button per
 * unlocked light vehicle, plus one for the rover once it is built, reusing buttons and hiding any
 * extras. A button click records the selection, which is either the rover or one light vehicle.
 * ResetVehicle then checks the gantry area with a box cast and, when it is clear, teleports the
 * selection to the spawn points: the rover together with its trailer, or a light vehicle with a
 * two-second window of live physics. Any Spotty riding in the rover or a Mars truck is moved
 * along.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using Evlemex.OccupyMars.Utils.Keys;

public class HangarVehiclesResetter : MonoBehaviour
{
    private const int UNLOCKED_ROVERS_AMOUNT = 1;
    [SerializeField] private Transform vehicleSpawnPosition;
    [SerializeField] private Transform trailerSpawnPosition;
    [SerializeField] private HangarGantry hangarGantry;
    [SerializeField] private SelectVehicleToResetButton selectVehicleToResetButtonPrefab;
    [SerializeField] private Transform selectVehicleToResetButtonsParent;
    [SerializeField] private Button resetButton;
    [SerializeField] private TabGroupHangarGantryVehicles tabGroupHangarGantryVehicles;
    [SerializeField] private bool disableResetFunctionality;
    private List<SelectVehicleToResetButton> selectVehicleToResetButtons = new List<SelectVehicleToResetButton>();
    /// <summary>
    /// Maps each of the five handled vehicle types to the method that writes its label and sprite;
    /// a type missing from this map throws in SetButtonsData.
    /// </summary>
    private Dictionary<VehicleType, Action<SelectVehicleToResetButton>> SetSelectVehicleToResetButtonData = new Dictionary<VehicleType, Action<SelectVehicleToResetButton>>();
    [Header("Sprites")]
    [SerializeField] private Sprite quadSprite;
    [SerializeField] private Sprite roverSprite;
    [SerializeField] private Sprite motocrossSprite;
    [SerializeField] private Sprite marsTruckSprite;
    
    private LightVehicleReferencesHolder selectedVehicleToReset;
    private bool isRoverSelectedToReset;
    /// <summary>
    /// Records that button 0 has been flagged as the rover.
    /// </summary>
    private bool roverWasAdded;
    
    /// <summary>
    /// Handle of the running physics window and the vehicle it switched on. Both are kept so a new
    /// reset can cancel the window and switch that vehicle off again.
    /// </summary>
    private Coroutine enablePhysics;
    private LightVehicleReferencesHolder physicsEnabledVehicle;
    public List<SelectVehicleToResetButton> SelectVehicleToResetButtons => selectVehicleToResetButtons;
    
    #region MonoBehaviour callbacks
    
    private void Start()
    {
        // The dictionary is filled here, so SetButtonsData works only after Start has run.
        SetDataToResetButtonDictionary();
        SetSelectedVehicleToNull();
        ToggleResetButton();
    }
    
    #endregion
    
    private void SetDataToResetButtonDictionary()
    {
        SetSelectVehicleToResetButtonData[VehicleType.Rover] = button => { SetRoverInfoToButton(button); };
        SetSelectVehicleToResetButtonData[VehicleType.Quad] = button => { SetQuadInfoToButton(button); };
        SetSelectVehicleToResetButtonData[VehicleType.BrokenQuad] = button => { SetBrokenQuadInfoToButton(button); };
        SetSelectVehicleToResetButtonData[VehicleType.Motocross] = button => { SetMotocrossInfoToButton(button); };
        SetSelectVehicleToResetButtonData[VehicleType.Truck] = button => { SetMarsTruckInfoToButton(button); };
    }
    
    public void ShowUnlockedVehicles()
    {
        SetSelectedVehicleToNull();
        
        ToggleResetButton();
        
        // Example: three unlocked light vehicles and a built rover give 4 buttons.
        int unlockedVeAmo = CalculateUnlockedVehiclesAmount();
        if (VehiclesSpawner.Instance.RoverBuilded)
        {
            unlockedVeAmo++;
        }

        // Buttons are only ever added, never destroyed; when enough already exist, the extras are
        // hidden further down.
        if (selectVehicleToResetButtons.Count < unlockedVeAmo)
        {
            // True when the rover flag already applied differs from the rover's built state. It is
            // computed only on a pass that spawns new buttons.
            bool addRover = roverWasAdded != VehiclesSpawner.Instance.RoverBuilded;

            SpawnSelectVehicleToResetButtons(unlockedVeAmo, addRover);
        }

        ToggleActivityOfButtons(unlockedVeAmo);
        
        SetButtonsData(unlockedVeAmo);

        tabGroupHangarGantryVehicles.Init(selectVehicleToResetButtons);
    }
    
    private void SetSelectedVehicleToNull()
    {
        selectedVehicleToReset = null;
        isRoverSelectedToReset = false;        
    }
    
    private void ToggleResetButton()
    {
        bool interactable = !disableResetFunctionality && (isRoverSelectedToReset || selectedVehicleToReset != null);
        resetButton.interactable = interactable;
    }
    
    private int CalculateUnlockedVehiclesAmount()
    {
        int result = GameControllerSecond.Instance.VehiclesManager.GetUnlockedLightVehicles().Count;

        return result;
    }
    
    private void SpawnSelectVehicleToResetButtons(int unlockedVeAmo, bool addRover)
    {
        int amountToSpawn = unlockedVeAmo - selectVehicleToResetButtons.Count;
        for (int i = 0; i < amountToSpawn; i++)
        {
            SelectVehicleToResetButton button = Instantiate(selectVehicleToResetButtonPrefab, selectVehicleToResetButtonsParent);
            button.OnClick += SetVehicleToReset;
            
            button.tabgroupHangarGantry = tabGroupHangarGantryVehicles;
            
            selectVehicleToResetButtons.Add(button);
    
            if (addRover)
            {
                // The flag is set on every iteration, not just on the new button, because the
                // rover occupies index 0, matching SetButtonsData.
                selectVehicleToResetButtons[0].IsRover = true;
                roverWasAdded = true;
            }
        }
    }
    
    private void ToggleActivityOfButtons(int unlockedVeAmo)
    {
        for (int i = 0; i < selectVehicleToResetButtons.Count; i++)
        {
            if (i < unlockedVeAmo)
            {
                selectVehicleToResetButtons[i].gameObject.SetActive(true);  
            }
            else
            {
                selectVehicleToResetButtons[i].gameObject.SetActive(false);
            }
        }
    }
    
    private void SetButtonsData(int lightVehiclesAmount)
    {
        int indexToSpawnFrom = 0;
        // With the rover built, it takes button 0 and the light vehicles shift up one slot; for 4
        // buttons, vehicles 0 to 2 go to buttons 1 to 3. The rover button gets no SetVehicle call.
        if (VehiclesSpawner.Instance.RoverBuilded)
        {
            SetRoverInfoToButton(selectVehicleToResetButtons[0]);
            lightVehiclesAmount--;
            indexToSpawnFrom = 1; 
        }
        
        List<LightVehicleReferencesHolder> unlockedVehicles = GameControllerSecond.Instance.VehiclesManager.GetUnlockedLightVehicles();
        for (int i = 0; i < lightVehiclesAmount; i++)
        { 
            // Buttons follow the order that GetUnlockedLightVehicles returns.
            SetSelectVehicleToResetButtonData[unlockedVehicles[i].GetReference<LightVehicleData>().VehicleType].Invoke(selectVehicleToResetButtons[i + indexToSpawnFrom]);

            selectVehicleToResetButtons[i + indexToSpawnFrom].SetVehicle(unlockedVehicles[i]);
        }
    }
    
    private void SetQuadInfoToButton(SelectVehicleToResetButton button)
    {
        button.SetName(Language.Get(KeyTranslation.Quad));
        button.SetImage(quadSprite);
    }
    
    private void SetBrokenQuadInfoToButton(SelectVehicleToResetButton button)
    {
        button.SetName(Language.Get(KeyTranslation.BrokenQuad));
        button.SetImage(quadSprite);
    }
    
    private void SetRoverInfoToButton(SelectVehicleToResetButton button)
    {
        button.SetName(Language.Get(KeyTranslation.Rover));
        button.SetImage(roverSprite);
    }
    
    private void SetMotocrossInfoToButton(SelectVehicleToResetButton button)
    {   
        button.SetName(Language.Get(KeyTranslation.Motocross));
        button.SetImage(motocrossSprite);
    }
    
    private void SetMarsTruckInfoToButton(SelectVehicleToResetButton button)
    {
        button.SetName(Language.Get(KeyTranslation.MarsTruck));
        button.SetImage(marsTruckSprite);
    }
    
    /// <summary>
    /// Defers RefreshSlots by one frame, so it runs after the rover and trailer have been moved.
    /// </summary>
    private IEnumerator RefershSlotsEnumerator()
    {
        yield return null;
        hangarGantry.ControllPanel.RefreshSlots();
    }
    
    /// <summary>
    /// The selection is exclusive: choosing the rover clears the light vehicle and the reverse. The
    /// reset button's interactability is then recomputed.
    /// </summary>
    private void SetVehicleToReset(LightVehicleReferencesHolder vehicle, bool isRover)
    {
        if (isRover)
        {
            isRoverSelectedToReset = true;
            selectedVehicleToReset = null;
        }
        else
        {
            isRoverSelectedToReset = false;
            selectedVehicleToReset = vehicle;
        }
        
        ToggleResetButton();
    }
    
    public void ResetVehicle()
    {
        // The space check comes first, so an occupied hangar refuses both rover and light vehicle
        // resets.
        if (!IsSpaceForVehicle())
        {
            NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.HangarSpaceOccupied), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
            
            return;
        }
        
        if (isRoverSelectedToReset)
        {
            ResetRover();
            return;
        }

        if (selectedVehicleToReset != null)
        {
            selectedVehicleToReset.transform.position = vehicleSpawnPosition.position;
            selectedVehicleToReset.transform.rotation = vehicleSpawnPosition.rotation;
            
            // A physics window from an earlier reset is cancelled. Its own closing step will not
            // run, so a different vehicle it enabled is switched back off here. The same vehicle
            // is left on, since the new window enables it again.
            if (enablePhysics != null)
            {
                StopCoroutine(enablePhysics);
                enablePhysics = null;
                if (physicsEnabledVehicle != selectedVehicleToReset)
                {
                    SetVehiclePhysics(physicsEnabledVehicle, false);
                }
                physicsEnabledVehicle = null;
            }

            enablePhysics = StartCoroutine(EnableVehiclePhysics());
            
            // Only vehicles that carry a MarsTruckEnabler reference move their Spotty along.
            MarsTruckEnabler truckEnabler = selectedVehicleToReset.GetReference<MarsTruckEnabler>(true, out _);
            if (truckEnabler != null)
            {
                MoveSpotty(truckEnabler);
            }
        }
    }
    
    private IEnumerator EnableVehiclePhysics()
    {
        // The selection is captured when the coroutine starts, so changing the selection during
        // the two seconds still switches off the right vehicle.
        LightVehicleReferencesHolder vehicle = selectedVehicleToReset;
        physicsEnabledVehicle = vehicle;
        SetVehiclePhysics(vehicle, true);

        yield return new WaitForSeconds(2f);
        
        SetVehiclePhysics(vehicle, false);
        physicsEnabledVehicle = null;
        enablePhysics = null;
    }
    
    /// <summary>
    /// Enabled means the NRigidbody component is on and the Rigidbody is non-kinematic; disabled
    /// reverses both.
    /// </summary>
    private void SetVehiclePhysics(LightVehicleReferencesHolder vehicle, bool enabled)
    {
        vehicle.GetReference<LightVehicleEnabler>().vehicleController.vehicleNRigidbody.enabled = enabled;
        vehicle.GetReference<LightVehicleEnabler>().vehicleController.vehicleRigidbody.isKinematic = !enabled;
    }
    
    private bool IsSpaceForVehicle()
    {
        // Sweeps a box the size of the gantry's BoxCollider bounds along the gantry's up axis;
        // with no distance given, the sweep is unbounded.
        RaycastHit[] hits = Physics.BoxCastAll(hangarGantry.GetComponent<BoxCollider>().bounds.center, hangarGantry.GetComponent<BoxCollider>().bounds.size / 2f, hangarGantry.transform.up);
        if (hits.Length == 0)
        {
            return true;
        }
        
        // Any hit that is a vehicle other than the current selection blocks the reset; hits on
        // non-vehicle objects are ignored.
        foreach (RaycastHit hit in hits)
        {
            if (!DoesHitVehicleToReset(hit))
            {
                return false;
            }
        }
        
        return true;
    }
    
    private bool DoesHitVehicleToReset(RaycastHit hit)
    {
        LightVehicleData lightVehicleData = hit.transform.GetComponent<LightVehicleData>();
        RoverData roverData = hit.transform.GetComponent<RoverData>();
        RoverTrailerData roverTrailerData = hit.transform.GetComponent<RoverTrailerData>();
        
        // Example: with a quad selected, a hit on that quad passes, a hit on the rover fails and a
        // hit on a wall passes.
        if (lightVehicleData != null && selectedVehicleToReset != null && selectedVehicleToReset.GetReference<LightVehicleData>() == lightVehicleData)
        {
            return true;
        }

        if (roverData != null || roverTrailerData != null)
        {
            if (isRoverSelectedToReset)
            {
                return true;
            }
        }
        
        return lightVehicleData == null && roverData == null && roverTrailerData == null;
    }
    
    public void ResetRover()
    {
        // The rover root is the parent of its enabler, and the trailer is its tyl object. They go
        // to separate spawn points and, unlike light vehicles, get no physics window.
        RoverEnabler roverEnabler = CrainManipulation.Instance._roverEnabler;

        GameObject roverObj = roverEnabler.transform.parent.gameObject;
        GameObject roverTrailerObj = roverEnabler.tyl;

        roverObj.transform.position = vehicleSpawnPosition.position;
        roverObj.transform.rotation = vehicleSpawnPosition.rotation;

        roverTrailerObj.transform.position = trailerSpawnPosition.position;
        roverTrailerObj.transform.rotation =  trailerSpawnPosition.rotation;

        MoveSpotty(roverEnabler);
        
        StartCoroutine(RefershSlotsEnumerator());
    }
    
    private void MoveSpotty(IVehicleEnablerSpottySupport spottySupport)
    {
        // Unity's object truth test skips this step when no Spotty is assigned or it has been
        // destroyed.
        if (spottySupport.Spotty)
        {
            spottySupport.Spotty.transform.position = spottySupport.GetSpottyInVehiclePosition();
            spottySupport.Spotty.transform.rotation = spottySupport.Spotty.STC.GetInRoverRotation(spottySupport.GetVehicleTransformForSpotty());
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < selectVehicleToResetButtons.Count; i++)
        {
            if (selectVehicleToResetButtons[i]?.gameObject != null)
            {
                selectVehicleToResetButtons[i].OnClick -= SetVehicleToReset;
            }
        }
    }
}
