/*
 * Turns the rover's screens, its night-time interior lights and the player's dust mask on when the
 * trigger counter leaves zero, and off when it returns to zero. Hourly and forced time events from
 * MainTimeControler check the clock again, so the lights follow day and night while the player is
 * inside and not in the vehicle state. Entering the trigger also stops dragging a cable.
 */
using UltimateSurvival;
using UnityEngine;

public class RoverInteriorLightEnabler : Evlemex.OccupyMars.Core.PlayerTriggerArea
{
    public RoverPanelController RPC;
    public GameObject screens;
    public GameObject screenroverbelt;
    public Evlemex.OccupyMars.CircuitBoardController.RoverBoardController boardcontroller;
    protected override void OnCounterChangeFrom0()
    {
        base.OnCounterChangeFrom0();
        // screenroverbelt may be left unset, in which case it is skipped.
        if(screenroverbelt != null)
        {
            screenroverbelt.SetActive(true);
        }
        screens.SetActive(true);
        // Night runs from hour 17 through hour 6, so hour 18 or hour 3 turns the lights on and
        // hour 7 does not.
        if (UltimateSurvivalMod.GameControllerSecond.unistorm.Hour >= 17 || UltimateSurvivalMod.GameControllerSecond.unistorm.Hour < 7)
            RPC.enableInteriorLights();
        MonoSingleton<PlayerDayCycle>.Instance.enableDustMask();
    }

    protected override void OnPLayerTriggerEnter()
    {
        base.OnPLayerTriggerEnter();
        if(GameController.LocalPlayer.SelectedDragableObject.Get() != null && GameController.LocalPlayer.SelectedDragableObject.Get() is IDragCable)
        {
            GameController.LocalPlayer.DragObject.TryStop();
        }
    }

    protected override void OnCounterSetTo0()
    {
        base.OnCounterSetTo0();

        if(screenroverbelt != null)
        {
            screenroverbelt.SetActive(false);
        }
        screens.SetActive(false);
        RPC.disableInteriorLights();
        MonoSingleton<PlayerDayCycle>.Instance.disableDustMask();
    }

    /// <summary>
    /// Runs the same shutdown as the counter reaching zero without changing any counter here.
    /// </summary>
    public void ChangeCounterTo0()
    {
        OnCounterSetTo0();
    }

    void hourUpdate()
    {
        if (IsPlayerInTrigger() && MonoSingleton< UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 != UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
        {
            if (UltimateSurvivalMod.GameControllerSecond.unistorm.Hour >= 17 || UltimateSurvivalMod.GameControllerSecond.unistorm.Hour < 7)
                RPC.enableInteriorLights();
            else
                RPC.disableInteriorLights();
        }
    }

    void Start()
    {
        // These handlers are added in Start and removed in OnDestroy, so the static time events
        // stop calling into this object once it is destroyed.
        MainTimeControler.HourUpdateEvent += hourUpdate;
        MainTimeControler.forceOnEndEvent += hourUpdate;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainTimeControler.HourUpdateEvent -= hourUpdate;
        MainTimeControler.forceOnEndEvent -= hourUpdate;

    }

}
