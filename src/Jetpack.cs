/*
 * Runs the equipped jetpack. OnEnable loads oxygen and methane from the equipped item's
 * properties, Update drains them while the jets fire, and OnDisable writes them back to the item.
 * The same levels drive the fill bars and the low-fuel alerts. playJetParticle and stopJetParticle
 * switch the jet particles and fade a looping sound through a single audio coroutine. Charging
 * from an oxygen or methane socket runs as a coroutine that draws from the socket's connected
 * storage every half second. It stops when the tank is full, the supply falls short, the player
 * moves, or StopChargingFromElecSubsSocketCoroutine is called. The static Instance always points
 * at the most recently awakened jetpack.
 */
using System;
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.Utils.Keys;

public class Jetpack : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with several jetpacks the last one to wake wins.
    /// </summary>
    public static Jetpack Instance;

    /// <summary>
    /// True after a normal enable, and cleared at the start of a normal disable.
    /// </summary>
    public bool use;
    public Transform leftAirleon;
    public Transform rightAirleon;
    public ParticleSystem leftJet;
    public ParticleSystem rightJet;
    /// <summary>
    /// True only between playJetParticle and stopJetParticle. Update drains fuel only while it is
    /// true.
    /// </summary>
    bool jetPlay;
    public AudioClip sound;
    public AudioClip lowFuelAlert;
    public AudioClip veryLowFuelAlert;
    /// <summary>
    /// Each alert plays once per enable or charging step, and both flags are reset in OnEnable and
    /// on every charging step.
    /// </summary>
    bool wasAlertedLowFuel;
    bool wasAlertedVeryLowFuel;
    AudioSource audioSource;
    /// <summary>
    /// Holds the running fade coroutine. It is stopped before a new fade starts, so a fade-in and a
    /// fade-out never change the volume at the same time.
    /// </summary>
    Coroutine audioCor;

    // In/Out Variables
    public float oxygen = 2000f;
    /// <summary>
    /// These defaults are replaced in OnEnable by the item's stored levels, and the limits by the
    /// item's Default values.
    /// </summary>
    public float methane = 1000f;
    private float maxOxygen = 2000f;
    private float maxMethane = 1000f;

    /// <summary>
    /// Captured from the equipped item in OnEnable. OnDisable and the charging coroutine read and
    /// write its properties.
    /// </summary>
    SavableItem jetPackItem;

    public MeshRenderer bars;
    /// <summary>
    /// Renderer.material returns an instance for this renderer, so fill changes affect only this
    /// jetpack's bars.
    /// </summary>
    Material barsMaterial;

    /// <summary>
    /// Set when OnEnable rejects use inside, so the OnDisable that follows skips saving levels that
    /// were never loaded.
    /// </summary>
    bool instantDisable;
    Coroutine chargingCor;
    /// <summary>
    /// Routes the sound to the first mixer group matching "Master" in the vehicle mixer. Indexing
    /// [0] throws if no group matches.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = SoundManager.Instance.vehicleMixer.FindMatchingGroups("Master")[0];
    }
    void OnEnable()
    {
        try
        {
            // Inside, the jetpack refuses to run: it cancels input, unequips, and deactivates
            // itself. SetActive(false) calls OnDisable at once, which is why instantDisable is set
            // first.
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                instantDisable = true;
                if (PlayerInputHandler.OnCancel != null)
                    PlayerInputHandler.OnCancel();

                GameController.LocalPlayer.EquippedItem.Set(null);
                gameObject.SetActive(false);
                return;
            }
            instantDisable = false;
            barsMaterial = bars.material;
            use = true;
            // Camera type 0 is switched by changeCamera before flight.
            if (GameControllerSecond.cameraTypeToggler.cameraType == 0)
            {
                GameControllerSecond.cameraTypeToggler.changeCamera();
            }
            // stopJetParticle acts only if jetPlay is true, so jets left running from an earlier
            // enable are stopped.
            stopJetParticle();

            jetPackItem = GameController.LocalPlayer.EquippedItem.Get();

            ItemProperty.Float oxygenItemFloat = jetPackItem.GetPropertyValue("Oxygen").Float;
            ItemProperty.Float methaneItemFloat = jetPackItem.GetPropertyValue("Methane").Float;

            // Default is treated as the tank capacity and Current as the stored level.
            maxOxygen = oxygenItemFloat.Default;
            maxMethane = methaneItemFloat.Default;

            oxygen = oxygenItemFloat.Current;
            methane = methaneItemFloat.Current;

            wasAlertedLowFuel = false;
            wasAlertedVeryLowFuel = false;

            // The right bar shows oxygen and the left shows methane. For example, 1500 of 2000
            // oxygen sets _FillR to 0.75.
            barsMaterial.SetFloat("_FillR", oxygen / maxOxygen);
            barsMaterial.SetFloat("_FillL", methane / maxMethane);

            MovmentInfo.Instance.SetProperTip(InfoTyme.JETPACK);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Couldn't enable Jetpack properly! Check below lines for more details:\n{0}", e));
        }
    }

    void Update()
    {
        if (jetPlay)
        {
            // Oxygen drains 1 unit per second and methane 0.5. With the default tanks of 2000 and
            // 1000, both last 2000 seconds of firing.
            oxygen -= 1f*Time.deltaTime;
            methane -= 0.5f*Time.deltaTime;
            
            float fillR = oxygen / maxOxygen;
            float fillL = methane / maxMethane;

            // Either tank below 15% triggers the very-low alert once. Otherwise either tank below
            // 30% triggers the low alert once. For example, methane at 250 of 1000 gives 0.25, the
            // low alert, and at 140 it gives the very-low alert.
            if (fillL < 0.15f || fillR < 0.15f)
            {
                if (!wasAlertedVeryLowFuel)
                {
                    // Setting the low flag too stops the low alert from playing after a very-low
                    // alert.
                    wasAlertedLowFuel = true;
                    wasAlertedVeryLowFuel = true;
                    audioSource.PlayOneShot(veryLowFuelAlert);
                }
            }
            else if (fillL < 0.3f || fillR < 0.3f)
            {
                if (!wasAlertedLowFuel)
                {
                    wasAlertedLowFuel = true;
                    audioSource.PlayOneShot(lowFuelAlert);
                }
            }

            barsMaterial.SetFloat("_FillR", fillR);
            barsMaterial.SetFloat("_FillL", fillL);
        }
    }
    void OnDisable()
    {
        try
        {
            // Returns after the inside-base rejection, because the item's levels were never loaded
            // in that case.
            if (instantDisable)
            {
                return;
            }
            use = false;

            ItemProperty.Float oxygenItemFloat = jetPackItem.GetPropertyValue("Oxygen").Float;
            ItemProperty.Float methaneItemFloat = jetPackItem.GetPropertyValue("Methane").Float;

            // The levels drained in flight are stored back into the item's Oxygen and Methane
            // properties.
            oxygenItemFloat.Current = oxygen;
            methaneItemFloat.Current = methane;

            jetPackItem.GetPropertyValue("Oxygen").SetValue(ItemProperty.Type.Float, oxygenItemFloat);
            jetPackItem.GetPropertyValue("Methane").SetValue(ItemProperty.Type.Float, methaneItemFloat);

            // Any active flight is stopped when the jetpack goes away.
            if (GameController.LocalPlayer.Fly.Active)
            {
                GameController.LocalPlayer.Fly.TryStop();
            }

            MovmentInfo.Instance.SetProperTip(InfoTyme.MOVEMENT);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Couldn't disable Jetpack properly! Check below lines for more details:\n{0}", e));
        }
    }

    /// <summary>
    /// Acts only on the off-to-on change. Any running fade is replaced by a fade-in.
    /// </summary>
    public void playJetParticle()
    {
        if (!jetPlay)
        {
            jetPlay = true;
            leftJet.Play();
            rightJet.Play();

            if (audioCor != null)
                StopCoroutine(audioCor);
            audioCor = StartCoroutine(StartMusic());
        }
    }

    /// <summary>
    /// Acts only on the on-to-off change and starts the fade-out.
    /// </summary>
    public void stopJetParticle()
    {
        if(jetPlay)
        {
            jetPlay = false;
            leftJet.Stop();
            rightJet.Stop();
            if (audioCor != null)
                StopCoroutine(audioCor);
            audioCor = StartCoroutine(StopMusic());
        }
    }
    /// <summary>
    /// Volume starts at 0.2 and rises 0.05 per frame, reaching full in about 16 frames.
    /// </summary>
    public IEnumerator StartMusic()
    {
        audioSource.volume = 0.2f;
        audioSource.Play();
        while (audioSource.volume < 1f)
        {
            audioSource.volume += 0.05f;
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Volume falls 0.05 per frame, taking about 20 frames from full. Then playback stops and
    /// audioCor is cleared.
    /// </summary>
    public IEnumerator StopMusic()
    {
        while (audioSource.volume > 0f)
        {
            audioSource.volume -= 0.05f;
            yield return null;
        }
        audioSource.Stop();
        audioCor = null;
        yield break;
    }

    /// <summary>
    /// Oxygen and methane each start the charging coroutine with their own property, message keys
    /// and notification type. Any other substance starts nothing.
    /// </summary>
    public void StartChargingFromElecSubsSocketCoroutine<DragCableType, DeviceType, SectionType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device)
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
        where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
        where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {

        switch (subsType)
        {
            case SubstanceType.Oxygen:
                chargingCor = StartCoroutine(GetSubstanceFromElecSubsSocket(subsType, device, "Oxygen", KeyTranslation.NoOxygen, KeyTranslation.JetpackOxSuppliedTo, GroupMessage.MessageType.JETPACK_OXYGEN_CHARGED_TO));
                return;
            case SubstanceType.Methane:
                chargingCor = StartCoroutine(GetSubstanceFromElecSubsSocket(subsType, device, "Methane", KeyTranslation.NoMethane, KeyTranslation.JetpackMetSuppliedTo, GroupMessage.MessageType.JETPACK_METHANE_CHARGED_TO));
                return;
        }
    }

    /// <summary>
    /// Ends charging at once, skipping the final notifications the coroutine would push.
    /// </summary>
    public void StopChargingFromElecSubsSocketCoroutine()
    {
        if (chargingCor != null)
        {
            StopCoroutine(chargingCor);
            chargingCor = null;
        }
    }

    /// <summary>
    /// While the jetpack is equipped, interaction is allowed only with a WaterPlugSocket whose
    /// substance is oxygen or methane.
    /// </summary>
    public bool IsInteractionWhileHavingEquippedJetpackPossible(InteractableObject interactableObject)
    {
        WaterPlugSocket castedInteractableObject = interactableObject as WaterPlugSocket;
        if (castedInteractableObject == null)
        {
            return false;
        }

        if(castedInteractableObject.SubstanceType == SubstanceType.Oxygen)
        {
            return true;
        }

        if(castedInteractableObject.SubstanceType == SubstanceType.Methane)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any other substance reads as 0.
    /// </summary>
    private float GetActualValueForChargingCoroutine(SubstanceType subsType)
    {
        switch (subsType)
        {
            case SubstanceType.Oxygen:
                return oxygen;
            case SubstanceType.Methane:
                return methane;
        }
        return 0f;
    }
    /// <summary>
    /// Adds the amount, clamps the level to between 0 and capacity, and refreshes that tank's bar.
    /// </summary>
    private void AddActualValueForChargingCoroutine(SubstanceType subsType, float value)
    {
        switch (subsType)
        {
            case SubstanceType.Oxygen:
                oxygen = Mathf.Clamp(oxygen + value, 0f, maxOxygen);
                barsMaterial.SetFloat("_FillR", oxygen / maxOxygen);
                return;
            case SubstanceType.Methane:
                methane = Mathf.Clamp(methane + value, 0f, maxMethane);
                barsMaterial.SetFloat("_FillL", methane / maxMethane);
                return;
        }
    }

    private IEnumerator GetSubstanceFromElecSubsSocket<DragCableType, DeviceType, SectionType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device ,string propertyName, KeyTranslation noSubstanceKey, KeyTranslation chargedToSubstanceKey, GroupMessage.MessageType notificationMessageType)
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType>
        where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType>
        where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        //cache first values for loop
        Vector3 tempPosition = GameController.LocalPlayer.transform.position;
        // The player's position and the capacity are read once. Later steps compare against them.
        float maxValue = jetPackItem.GetPropertyValue(propertyName).Float.Default;
        PlayerVitals vitals = GameController.LocalPlayer.GetComponent<PlayerVitals>();

        while (true)
        {
            // Each step asks for the missing amount, capped at 100. For example, with 300 missing
            // the step targets 100 units.
            float temporary = maxValue - GetActualValueForChargingCoroutine(subsType);
            temporary = Mathf.Clamp(temporary, 0f, 100f);

            // The storage draw is 2% of the step target, so 100 units of tank cost 2 units from
            // storage.
            float actualCableValueToRemove = (temporary * 2f) / 100f;
            float maxRequiredValue = actualCableValueToRemove;
            // The value left in actualCableValueToRemove is treated below as the shortfall. 0
            // means fully supplied, and an unchanged value means nothing was supplied.
            device.RemoveStoreFromConnected(ref actualCableValueToRemove, subsType);
            wasAlertedLowFuel = false;
            wasAlertedVeryLowFuel = false;

            //play blocked alert sound
            if (Mathf.Approximately(actualCableValueToRemove, maxRequiredValue))
            {
                // Nothing supplied ends charging with the blocked alert and the no-substance
                // message.
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[89], 0f);
                NotificationController.Instance.PushConsoleMessage(Language.Get(noSubstanceKey), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
                break;
            }
            if (Mathf.Approximately(actualCableValueToRemove, 0f))
            {
                // A full supply adds the whole step target.
                AddActualValueForChargingCoroutine(subsType, temporary);
            }
            else
            {
                // A partial supply adds the supplied share. For example, with a request of 2 and a
                // shortfall of 0.5, 75% of 100 gives 75 units.
                AddActualValueForChargingCoroutine(subsType, temporary * ((maxRequiredValue - actualCableValueToRemove) / maxRequiredValue));
            }

            //play supplying element sound 
            if (subsType == SubstanceType.Oxygen)
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[74], 0f);
            }
            if (subsType == SubstanceType.Methane)
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[54], 0f);
            }

            //update charging state
            NotificationController.Instance.PushConsoleMessage(new GroupMessageFloatProcentage(notificationMessageType, chargedToSubstanceKey, (GetActualValueForChargingCoroutine(subsType) / maxValue) * 100f), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);

            // Stops once the tank reaches capacity.
            if (Mathf.Approximately(GetActualValueForChargingCoroutine(subsType), maxValue))
            {
                break;
            }

            // Any shortfall after a partial fill also ends charging with the no-substance alert.
            if (!Mathf.Approximately(actualCableValueToRemove, 0f))
            {
                //play blocked alert sound
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[89], 0f);
                NotificationController.Instance.PushConsoleMessage(Language.Get(noSubstanceKey), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
                break;
            }

            // Moving away from the starting position, or losing the equipped item, interrupts
            // charging.
            if(GameController.LocalPlayer.transform.position != tempPosition || GameController.LocalPlayer.EquippedItem == null)
            {
                NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.JetpackStopSupply), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
                break;
            }

            // A realtime wait keeps the half-second pace independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(0.5f);
        }
        // Cleared on every exit from the loop, so StopChargingFromElecSubsSocketCoroutine will not
        // stop a finished coroutine.
        chargingCor = null;
        yield break;
    }
}
