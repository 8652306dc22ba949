/*
 * Runs a sink that also refills the local player's thirst through the first device of its water
 * section. It mirrors its on/off state across the network through an ISynchronizer. enableSink and
 * disableSink start and stop the particles, the charger object, the sound and the periodic water
 * recheck, then send a bool under the parameter isEnabledDisabled. ReceiveUpdatedValue replays
 * those same calls with isSynchronizing set, so the replay neither sends the value again nor
 * charges the local player. When pieceParameters is unset at Awake, it is taken from the parent
 * once BuildStepByStep reports the build complete, and methods that read it must not run before
 * then.
 */
using Mirror;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OccupyMars.Utils;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Object = UnityEngine.Object;
using Evlemex.OccupyMars.Utils.Keys;

public class Sink : MonoBehaviour, ISynchronizedComponent
{
    public ParticleSystem waterParticle;
    public GameObject waterCherger;
    public PieceParameters pieceParameters;
    public DoOnInteract sinkInteract;

    [SerializeField]
    private AudioSource waterSound;

    /// <summary>
    /// This is set only when pieceParameters was missing at Awake, so that OnDestroy can
    /// unsubscribe from the build event.
    /// </summary>
    private BuildStepByStep buildStepByStep = null;
    private bool sinkEnabled = false;


    public event Action OnSinkUse;

    private void Awake()
    {
        if (pieceParameters == null)
        {
            // This assumes a parent has a BuildStepByStep whenever no parameters were assigned.
            buildStepByStep = GetComponentInParent<BuildStepByStep>();

            buildStepByStep.OnBuildComplete += onBuildComplete;
        }
    }

    private void onBuildComplete()
    {
        pieceParameters = GetComponentInParent<PieceParameters>();
    }

    public void enableSink()
    {
        if (checkWater())
        {
            waterParticle.Play();
            waterCherger.SetActive(true);
            // An enable received from a peer skips charging, so a remote sink does not charge this
            // player's suit.
            if (!isSynchronizing)
            {
                startChargingSuitWithoutCondition();
            }
            MainTimeControler.after10MinuteUpdateEvent += checkWaterOnEvent;
            MainTimeControler.forceOnEndEvent += checkWaterOnEvent;
            waterSound.Play();
            OnSinkUse?.Invoke();

            // The value is sent after all local effects have started; SendSynchronizeRequest drops
            // it while a received value is being replayed.
            SendSynchronizeRequest(true);
        }
        else
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY);
            MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[89], 0);
        }
    }

    public void disableSink()
    {
        waterParticle.Stop();
        waterCherger.SetActive(false);
        stopCharging();
        sinkInteract.isUsing = false;
        waterSound.Stop();
        MainTimeControler.after10MinuteUpdateEvent -= checkWaterOnEvent;
        MainTimeControler.forceOnEndEvent -= checkWaterOnEvent;

        SendSynchronizeRequest(false);
    }

    private void OnDestroy()
    {
        if (buildStepByStep != null)
        {
            buildStepByStep.OnBuildComplete -= onBuildComplete;
        }
        
        MainTimeControler.after10MinuteUpdateEvent -= checkWaterOnEvent;
        MainTimeControler.forceOnEndEvent -= checkWaterOnEvent;
    }

    private bool checkWater()
    {
        if (!pieceParameters.BuildingPiece.GetBuilding())
        {
            return false;
        }
        if (pieceParameters.WaterSection.deviceInSection.Count < 1)
        {
            return false;
        }

        float howManyGetPerHour = 0;
        float howManyCanGetPerHour = 0;
        pieceParameters.WaterSection.GeHowManyCanGetPerHourNow(out howManyGetPerHour, out howManyCanGetPerHour);

        if (howManyCanGetPerHour < 1)
        {
            return false;
        }

        return true;
    }

    private void checkWaterOnEvent()
    {
        // A failed recheck shuts the sink down, which also removes this handler and sends false to
        // peers.
        if (!checkWater())
        {
            disableSink();
        }
    }

    public void startChargingSuit()
    {
        if (checkWater())
        {
            startChargingSuitWithoutCondition();
        }
        else
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY);
        }
    }

    private void startChargingSuitWithoutCondition()
    {
        // Charging is tried only below 100 thirst. The confirmation clip plays only when the first
        // device accepts the start, and a passed checkWater has already ensured that this device
        // exists.
        if (GameController.LocalPlayer.Thirst.Get() < 100)
        {
            if (pieceParameters.WaterSection.deviceInSection[0].forceStartChargingSuit())
            {
                MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[102], 0);
            }
        }
    }

    public void stopCharging()
    {
        // The count guard matters because disableSink can run after a failed recheck, when the
        // section may have no devices.
        if (pieceParameters.WaterSection.deviceInSection.Count > 0)
        {
            pieceParameters.WaterSection.deviceInSection[0].stopChargingSuit();
        }
    }

    #region NetowrkSynchronization

    public ISynchronizer Synchronizer { get; set; }

    public int ComponentId { get; set; }

    public List<DeclaredParameter> GetDeclaredParameters()
    {
        return new List<DeclaredParameter>
        {
            new DeclaredParameter("isEnabledDisabled",1)
        };
    }

    public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
    {
        Synchronizer = synchronizer;
        ComponentId = componentId;
    }

    private void SendSynchronizeRequest(bool sinkEnabled)
    {
        // The request is skipped before initialization and during a replay, which stops a received
        // value from being echoed back.
        if (Synchronizer == null || !Synchronizer.Initialized || isSynchronizing)
            return;

        Synchronizer.SendValueSynchronizeRequest(ComponentId, new NetworkValue(sinkEnabled), "isEnabledDisabled");
    }

    public void ReceiveUpdatedValue(NetworkValue value, string parameterName, int valueIndex)
    {
        isSynchronizing = true;

        // A received true still runs checkWater locally, so a sink without water here stays off
        // and only shows the no-water alert.
        if (value.BoolVal.Value)
        {
            enableSink();
        }
        else
        {
            disableSink();
        }

        isSynchronizing = false;
    }
    private bool isSynchronizing = false;
    #endregion
}
