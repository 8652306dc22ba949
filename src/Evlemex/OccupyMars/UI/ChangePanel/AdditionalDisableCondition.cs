/*
 * Abstract component whose subclasses decide whether disabling is allowed and handle exit
 * attempts.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.UI.ChangePanel
{
    public abstract class AdditionalDisableCondition : MonoBehaviour
    {
        public abstract bool CanDisable();

        public abstract void OnTryToExit();
    }
}
