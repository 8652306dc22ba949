/*
 * Sets up the co-op menu button each time it is enabled. When MarsCoopManager.CoopButtonActive is
 * true, the button is clickable, uses the enabled colour and hides the wip image; otherwise it is
 * disabled, tinted and shows the wip image. Because this runs in OnEnable, a change to the flag
 * shows only the next time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsCoopMainMenuButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image buttonImage;
        [SerializeField] private GameObject wipImage;

        [Space]
        [SerializeField] private Color enabledColor;
        [SerializeField] private Color disabledColor;
        
        private void OnEnable()
        {
            if (Evlemex.OccupyMars.MarsCoop.MarsCoopManager.CoopButtonActive)
            {
                wipImage.gameObject.SetActive(false);
                button.enabled = true;
                buttonImage.color = enabledColor;
            }
            else
            {
                wipImage.gameObject.SetActive(true);
                button.enabled = false;
                buttonImage.color = disabledColor;
            }
        }
    }
}
