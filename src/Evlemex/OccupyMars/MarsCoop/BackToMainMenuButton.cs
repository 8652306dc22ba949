/*
 * Passes a button click to DataManager to return to the main menu.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class BackToMainMenuButton : MonoBehaviour
    {
        public void OnBTNClick()
        {
            DataManager.Instance.BackToMainManu();
        }
    }
}
