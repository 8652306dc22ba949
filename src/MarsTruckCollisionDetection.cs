/*
 * Shows a temporary "cannot park" warning when anything containing a LightVehicleEnabler collides
 * with this object, both as a helmet GUI message and as a red console notification. The
 * canShowNotification flag limits repeats to one every timeBetweenNotifications seconds (2 by
 * default), and the coroutine hides the helmet message again when that time is up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UIElements;
using NotificationController = Evlemex.OccupyMars.UI.Notification.NotificationController;
using UnityStandardAssets.Vehicles.Car;
using UltimateSurvivalMod;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;
public class MarsTruckCollisionDetection : MonoBehaviour
{
    [SerializeField] private float timeBetweenNotifications = 2f;
    private bool canShowNotification = true;

    private void OnCollisionEnter(Collision collision)
    {
        if (!canShowNotification)
        {
            return;
        }

        if (collision.transform.GetComponentInChildren<LightVehicleEnabler>() != null)
        {
            StartCoroutine(ShowMessage());
        }
    }

    IEnumerator ShowMessage()
    {
        canShowNotification = false;

        GameControllerSecond.helmetGUI.HelmetTPP.CantParkOnTruckMessageGUITPP.Toggle(true);
        NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.YouCanNotPark), Values.NotificationValue.LOW_PRIORITY, false, Color.red);


        yield return new WaitForSeconds(timeBetweenNotifications);
        canShowNotification = true;
        GameControllerSecond.helmetGUI.HelmetTPP.CantParkOnTruckMessageGUITPP.Toggle(false);
    }

    void OnDestroy()
    {
        // Ends a ShowMessage wait that is still pending when the object is destroyed.
        StopAllCoroutines();
    }
}
