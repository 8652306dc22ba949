/*
 * Player trigger area for the capsule interior. When the trigger counter leaves zero, it notifies
 * listeners, turns the lights on if there is no power device or the device has enough value, and
 * enables the dust mask. When the counter returns to zero, it notifies listeners, turns the lights
 * off and disables the dust mask.
 */
using Evlemex.OccupyMars.Core;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class CapsuleInteriorLightEnabler : PlayerTriggerArea
{
    [SerializeField]
    Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice powerDevice;
    public delegate void triggerChangeState();
    [SerializeField]
    List<GameObject> lights = new List<GameObject>();
    /// <summary>
    /// Invoked on both the enter and exit transitions, without saying which one happened.
    /// </summary>
    public triggerChangeState OnChangeState { get; set; }
    protected override void OnCounterChangeFrom0()
    {


        base.OnCounterChangeFrom0();

            if (OnChangeState != null)
            {
                OnChangeState();
            } 

        if (powerDevice == null)
        {
            EnableLights();
        } else
        if(powerDevice.isEnoughValue())
        {
            EnableLights();
        }
       

        MonoSingleton<PlayerDayCycle>.Instance.enableDustMask();
    }

    protected override void OnCounterSetTo0()
    {
        base.OnCounterSetTo0();
        if (OnChangeState != null)
        {
            OnChangeState();
        }
        DisableLights();
        MonoSingleton<PlayerDayCycle>.Instance.disableDustMask();
    }

    void EnableLights() {
        foreach(GameObject lightObject in lights) {
             lightObject.SetActive(true);
        }
    }

    void DisableLights() {
        foreach(GameObject lightObject in lights) {
            lightObject.SetActive(false); 
        }
    }

}
