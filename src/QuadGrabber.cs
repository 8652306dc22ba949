/*
 * Makes the quad grabbable by the crane. At start it caches its Rigidbody, finds the crane
 * manipulation helpers, and registers its colliders for the crane to ignore. Grabbing clears the
 * helpers at the crane base. Releasing lets a kinematic body move under physics for two seconds,
 * after which it turns kinematic again and is marked not grabbed, unless a keeper takes it first
 * and cancels that.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class QuadGrabber : GrabbableObject {

    //Controlable
    public bool isKeeper;

    //Cached references
    Rigidbody mRigidbody;

    public List<Collider> _colliders;
    private CrainManipulationHelper[] _crainManipulators;
    //Only called once
    void Start() {
        mRigidbody = GetComponent<Rigidbody>();
        // The helpers are found once at start, so helpers created later are not cleared on a grab.
        _crainManipulators = FindObjectsOfType<CrainManipulationHelper>();
     
        for (int i = 0; i < _colliders.Count; i++)
        {
            MonoSingleton<CrainManipulation>.Instance.AddTriggerToIgnor(_colliders[i]);
        }
    }



    #region [Grabbing]

    //Called when this object will be grabbed
    public override void GrabObject() {
        
        base.GrabObject();

        // Only helpers whose section is the crane base are cleared.
        for (int i = 0; i < _crainManipulators.Length; i++)
        {
            if (_crainManipulators[i].m_Section == CrainSection.crainBase)
            {
                _crainManipulators[i].clear();
            }
        }
        
    }

    //Called when this object will be released
    public override void ReleaseObject() {

        // Only a kinematic body is released. A body that is already non-kinematic is left as it
        // is, and no Sleep is scheduled.
        if (mRigidbody.isKinematic) {
            mRigidbody.isKinematic = false;
            Invoke("Sleep", 2f);

        }
    }

    private void Sleep() {
        isGrabb = false;
        mRigidbody.isKinematic = true;


    }
    #endregion

    #region [Keeping]

    //Called to "grab" this object
    public void KiperTake() {

        isKeeper = true;

        // Cancelling the pending Sleep stops a taken quad from later being marked not grabbed and
        // switched back to kinematic by the timer.
        CancelInvoke("Sleep");

        mRigidbody.isKinematic = true;

    }

    #endregion
}
