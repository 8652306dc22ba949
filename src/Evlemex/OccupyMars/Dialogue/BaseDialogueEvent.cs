/*
 * Dialogue event base whose RunDialogueEvent does nothing unless overridden.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Dialogue
{
    public class BaseDialogueEvent : MonoBehaviour
    {
        public virtual void RunDialogueEvent()
        {
            
        }
    }
}
