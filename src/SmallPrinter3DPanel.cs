/*
 * A Printer3DPanel that also acts as a powered device. Activate and Deactivate run the base
 * behaviour, update IsActivated and then raise the matching event. The power usage controller is
 * set up only when the build sequence reports completion, and only if the printer has a parent
 * PieceParameters with powerDevice set. The subscribe methods only flip updateEventSubscribed.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System;
using UltimateSurvival;
using UnityEngine;

public class SmallPrinter3DPanel : Printer3DPanel, IPoweredDevice
{
    protected PieceParameters parentPiece;
    [SerializeField] protected DevicePowerUsageController powerUsageController;

    [SerializeField] protected BuildStepByStep BStepBStep;

    public event Action OnDeviceActivated;
    public event Action OnDeviceDeactivated;

    protected bool isActivated;
    public DevicePowerUsageController PowerUsageController => powerUsageController;

    public bool IsActivated => isActivated;

    public void Activate(bool activate)
    {
        if (activate)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    protected bool initialized;
    protected bool updateEventSubscribed;

    public override void Awake()
    {
        // Returning when awaked is already set keeps the build-complete handler from being added
        // twice.
        if (awaked) return;

        base.Awake();
        BStepBStep.OnBuildComplete += onBuildComplete;
    }

    protected override void Activate()
    {
        // The base runs first and the flag is set before the event, so listeners already see
        // IsActivated as true.
        base.Activate();
        isActivated = true;
        OnDeviceActivated?.Invoke();
    }

    protected override void Deactivate()
    {
        base.Deactivate();
        isActivated = false;
        OnDeviceDeactivated?.Invoke();
    }


    public void onBuildComplete()
    {
        // The parent lookup is kept once found and retried on later calls while it is still null.
        if (parentPiece == null)
        {
            parentPiece = GetComponentInParent<PieceParameters>();
        }

        // Without such a parent, only an error is logged and the power controller stays
        // uninitialized.
        if (parentPiece && parentPiece.powerDevice)
        {
            powerUsageController.Initialize(this, vitals);
        } else
        {
            Debug.LogError("Error! Small 3D Printer is not inside a building!");
        }
    }

    public virtual void subscribeEvent()
    {
        if (!updateEventSubscribed)
        {
            updateEventSubscribed = true;
        }
    }

    public virtual void unSubscribeEvent()
    {
        if (updateEventSubscribed)
        {
            updateEventSubscribed = false;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        unSubscribeEvent();

        // Unhooks the build handler so the build sequence no longer calls into this destroyed
        // panel.
        BStepBStep.OnBuildComplete -= onBuildComplete;
    }
}
