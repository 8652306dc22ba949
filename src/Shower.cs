/*
 * Runs a shower. Turning it on plays the water particles and sound, and subscribes a water recheck
 * to the time controller's ten-minute and force-end events. Turning it off stops both effects and
 * removes those subscriptions. Water counts as available only when the piece is built, its water
 * section holds at least one device, and that section can supply at least one unit per hour. A
 * failed check only pushes a low-priority no-water notification and leaves the shower running.
 */
using Evlemex.OccupyMars.Utils;
using Evlemex.OccupyMars.UI.Notification;
using System;
using UnityEngine;
using UltimateSurvival;
using Object = UnityEngine.Object;
using Evlemex.OccupyMars.Utils.Keys;

public class Shower : MonoBehaviour
{
    public ParticleSystem waterParticle;
    public PieceParameters pieceParameters;
    public DoOnInteract showerInteract;

    [SerializeField]
    private AudioSource waterSound;

    public void enableShower()
    {
        if (checkWater())
        {
            waterParticle.Play();
            // Both handlers are removed again in disableShower and OnDestroy, so the static events
            // do not keep calling this component after it is gone.
            MainTimeControler.after10MinuteUpdateEvent += checkWaterOnEvent;
            MainTimeControler.forceOnEndEvent += checkWaterOnEvent;
            waterSound.Play();
        }
        else
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY);
        }
    }

    public void disableShower()
    {
        waterParticle.Stop();
        showerInteract.isUsing = false;
        waterSound.Stop();
        MainTimeControler.after10MinuteUpdateEvent -= checkWaterOnEvent;
        MainTimeControler.forceOnEndEvent -= checkWaterOnEvent;
    }

    private void OnDestroy()
    {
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
            return false;


        float howManyGetPerHour = 0;
        float howManyCanGetPerHour = 0;
        // Only the second out value, the supply the section can give per hour, decides the result.
        pieceParameters.WaterSection.GeHowManyCanGetPerHourNow(out howManyGetPerHour, out howManyCanGetPerHour);

        // A capacity below 1 counts as no water, for example 0.5 per hour.
        if (howManyCanGetPerHour < 1)
            return false;

        return true;
    }

    private void checkWaterOnEvent()
    {
        if (!checkWater())
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY);
        }
    }

    public void startChargingSuit()
    {
        if (!checkWater())
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY);
        }
    }
}
