/*
 * An openable hood over the quad's circuit board. It works as an interactable door whose open
 * state is synchronized over the network. Interacting toggles the door through SimpleDoorOpener,
 * and each local toggle sends the opener's open flag as doorState. A received value sets that flag
 * and runs the toggle again without sending. The board object is shown before opening and hidden
 * once the door reports closed.
 */
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class QuadHood : InteractableObject, ISimpleDoor, ISynchronizedComponent
{
    [SerializeField]
    private SimpleDoorOpener doorOpener;

    public SimpleDoorOpener DoorOpener { get { return doorOpener; } }

    [SerializeField]
    private Evlemex.OccupyMars.CircuitBoardController.BoardController boardController;
    [SerializeField]
    bool doNotCloseWhenBoardIsOk;


    private void Awake()
    {
        // Board events are assigned in Awake, before any Start runs.
        boardController.AssignEvents();
    }

    private void Start()
    {
        doorOpener.Init(this);
        // The board check runs once, two seconds after start.
        StartCoroutine(DelayedQuadActivation());
    }

    ParticleSystem[] particles;

    private IEnumerator DelayedQuadActivation()
    {
        yield return new WaitForSeconds(2);
        // If the board is missing or not installed, the check does nothing.
        if (boardController && boardController.isInstalled)
        {
            particles = boardController.GetComponentsInChildren<ParticleSystem>();

            // Example: a broken board at 0.4 HP opens the hood and plays its particles. A broken
            // board at 0.6 falls to the else branch, which closes the hood and stops them.
            if (boardController.isBroken && boardController.structureHPPercent < 0.5f)
            {
                if (!doorOpener.isOpen)
                {
                    ManageDoor();
                }
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Play();
                   
                }
            }
            else
            {
                // A healthy board closes an open hood unless doNotCloseWhenBoardIsOk is set. The
                // particles stop either way.
                if (doorOpener.isOpen && !doNotCloseWhenBoardIsOk)
                {
                    ManageDoor();
                }
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].Stop();
                }
            }
  
        }
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        // Interaction is ignored while the local player is dragging an object or playing the drag
        // animation.
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;
        base.OnInteract(player);
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
        ManageDoor();
    }

    public void ManageDoor(bool withSync = true)
    {
        // Toggles are ignored while the door is still rotating.
        if (!doorOpener.processRotate)
        {
            if (!doorOpener.isOpen && boardController != null)
            {
                // The board object is activated before a closed hood is handled, so it exists as
                // the hood opens.
                boardController.gameObject.SetActive(true);
            }
            doorOpener.ManageCaseState(doorOpener.isOpen);
            if (withSync)
            {
                // The value synced is the opener's isOpen as it stands after ManageCaseState.
                SynchronizeDoorState();
            }
        }
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
        base.OnInteractEnd(player);
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;
        // The base always receives true, while allowInteraction is still passed on to the
        // crosshair message.
        base.OnRaycastStart(player, true);

        // Crosshair message slot 0 shows Open or Close, depending on the current door state.
        UltimateSurvival.GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
        if (!doorOpener.isOpen)
        {
            UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Open));
        }
        else
        {
            UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Close));
        }
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        // The crosshair message is hidden and its text cleared when the player looks away.
        UltimateSurvival.GameController.Crossair.listOfMessages[0].Toggle(false, false);
        UltimateSurvival.GameController.Crossair.listOfMessages[0].SetText("");
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) 
            return;
        base.OnRaycastUpdate(player, allowInteraction);
        UltimateSurvival.GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }



    public void OnDoorOpened()
    {
    }

    public void OnDoorClosed()
    {
        // The board object is hidden once the opener reports the door closed.
        boardController.gameObject.SetActive(false);
    }

    #region synchronization

    public ISynchronizer Synchronizer { get; set; }
    public int ComponentId { get; set; }

    public List<DeclaredParameter> GetDeclaredParameters()
    {
        // The single parameter name declared here must match the name used in SynchronizeDoorState
        // and ReceiveUpdatedValue.
        return new List<DeclaredParameter>
        {
            new DeclaredParameter("doorState", 1)
        };
    }

    public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
    {
        Synchronizer = synchronizer;
        ComponentId = componentId;
    }

    void SynchronizeDoorState()
    {
        // Nothing is sent until Initialize has supplied a synchronizer that reports itself
        // initialized.
        if (Synchronizer == null || !Synchronizer.Initialized)
            return;

        Synchronizer.SendValueSynchronizeRequest(ComponentId, new NetworkValue(doorOpener.isOpen), "doorState");
    }

    public void ReceiveUpdatedValue(NetworkValue value, string parameterName, int valueIndex)
    {
        if (parameterName == "doorState")
        {
            // The received flag sets isOpen directly, and processRotate is cleared so that
            // ManageDoor's guard passes. BoolVal must carry a value here.
            doorOpener.isOpen = value.BoolVal.Value;
            doorOpener.processRotate = false;
            ManageDoor(false); //false,we don't want to send more sync requests.
        }
    }
    #endregion
}
