/*
 * Exposes scene references set in the inspector as read-only properties, so tutorial steps can
 * reach the greenhouse and dome objects. The steps here read GreenHouse from it, and
 * MovePlantDomeStep also reads DomeField.
 */
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;

public class TutorialPlantsReferenceHelper : MonoBehaviour
{
    [SerializeField] private GreenHouse greenHouse;

    [SerializeField] private DomeField domeField;

    [SerializeField] private DomePanel domePanel;

    [SerializeField] private Dome dome;

    [SerializeField] private StatusPanel  statusPanel;

    [SerializeField] private Monitor2 monitor;

    public GreenHouse GreenHouse => greenHouse;
    public DomeField  DomeField  => domeField;
    public Dome       Dome       => dome;
    public DomePanel  DomePanel  => domePanel;
    public StatusPanel StatusPanel => statusPanel;

    public Monitor2 Monitor => monitor;
}
