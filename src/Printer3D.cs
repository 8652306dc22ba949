/*
 * Calls the panel's Awake when this object wakes, registering its save and load handlers; the
 * panel's awaked flag stops a second registration.
 */
using TMPro;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using static CraftsToPrint;
using Evlemex.OccupyMars.ShipSystem.SpaceShip;

public class Printer3D : MonoBehaviour
{
     public Printer3DPanel  panel;

    private void Awake()
    {
        panel.Awake();
    }

}
