/*
 * Entry button in a vehicle list: callers fill its label, image and vehicle, a click raises
 * OnClick with the vehicle and IsRover, and UI selection forwards the button to the hangar tab
 * group.
 */
using System;
using PlayFab.ClientModels;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingsUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vehicle = Evlemex.OccupyMars.Vehicle;

public class SelectVehicleToResetButton  : MonoBehaviour, ISelectHandler
{
    
    [SerializeField] private Image image;
    [SerializeField] private TextMeshProUGUI text;
    /// <summary>
    /// The label text set by SetName.
    /// </summary>
    public string Title => text.text;

    public bool IsRover {get; set;}
    private LightVehicleReferencesHolder vehicle;

    public TabGroupHangarGantryVehicles tabgroupHangarGantry;


    public event Action<LightVehicleReferencesHolder, bool> OnClick;

    public void SetName(string name)
    {
        text.text = name;
    }

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void SetVehicle(LightVehicleReferencesHolder vehicle)
    {
        this.vehicle = vehicle;
    }

    public void OnClicked()
    {
        // With no subscriber, a click does nothing.
        OnClick?.Invoke(vehicle, IsRover);
    }

    public void OnSelect(BaseEventData eventData)
    { tabgroupHangarGantry.OnTabSelected(this); }
    
}
