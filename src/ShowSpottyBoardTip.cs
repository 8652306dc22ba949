/*
 * Shows the SpottyBoardTip tip the first time a Player-tagged collider enters this trigger; the
 * wasShow flag stops it on later entries.
 */
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UnityEngine;

public class ShowSpottyBoardTip : MonoBehaviour
{

    bool wasShow = false;
    private void OnTriggerEnter(Collider other)

    {
        if (other.transform.CompareTag("Player") && !wasShow)
        {
            wasShow = true;
            NotificationController.Instance.ShowTip("SpottyBoardTip");
        }
    }
}
