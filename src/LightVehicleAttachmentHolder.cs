/*
 * Records which other light vehicles are attached to this one, through their reference holders,
 * and marks where an attached vehicle sits and where it is placed on detaching. The enabler and
 * the attachment list are created on first access. Adding ignores duplicates and removing ignores
 * absent holders, so HasAttachedVehicle is true exactly while at least one holder is listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LightVehicleAttachmentHolder : MonoBehaviour, ILightVehicleReference {
    [SerializeField] LightVehicleReferencesHolder _lightVehicleReferenceHolder;
    LightVehicleEnabler _enabler;
    private List<LightVehicleReferencesHolder> _attachedVehiclesReferenesHolders;
    [Tooltip("Position and rotation of a vehicle On Detach")] public Transform attachedVehicleSpawnPoint;
    [Tooltip("Position of an attached vehicle")] public Transform attachedVehiclePosition;

    public LightVehicleReferencesHolder LightVehicleReferenceHolder { get => _lightVehicleReferenceHolder; set => _lightVehicleReferenceHolder = value; }
    /// <summary>
    /// Looked up from the reference holder on first access and cached after that.
    /// </summary>
    public LightVehicleEnabler Enabler { get { if (_enabler == null) { _enabler = LightVehicleReferenceHolder.GetReference<LightVehicleEnabler>(); } return _enabler; } }

    public List<LightVehicleReferencesHolder> AttachedVehiclesReferenesHolders { 
        get { 
            if (_attachedVehiclesReferenesHolders == null) { 
                _attachedVehiclesReferenesHolders = new List<LightVehicleReferencesHolder>(); 
            } 
            return _attachedVehiclesReferenesHolders; 
        } 
    }

    public void AddAttachedVehicleReference(LightVehicleReferencesHolder referenceHolderOfAttachedVehicle) {
        if (!AttachedVehiclesReferenesHolders.Contains(referenceHolderOfAttachedVehicle)) {
            AttachedVehiclesReferenesHolders.Add(referenceHolderOfAttachedVehicle);
        }
    }


    public void RemoveAtachedVehicleReference(LightVehicleReferencesHolder referenceHolderOfAttachedVehicle) {
        if (AttachedVehiclesReferenesHolders.Contains(referenceHolderOfAttachedVehicle)) {
            AttachedVehiclesReferenesHolders.Remove(referenceHolderOfAttachedVehicle);
        }
    }


    public bool HasAttachedVehicle() => AttachedVehiclesReferenesHolders.Count >= 1;
}
