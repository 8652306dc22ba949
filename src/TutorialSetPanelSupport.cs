/*
 * Holds an inspector-set power container panel reference and has no behaviour.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

public class TutorialSetPanelSupport : MonoBehaviour
{
    public PowerContainerPanel powerContainer;
}
