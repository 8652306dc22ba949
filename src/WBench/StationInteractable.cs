/*
 * Passes use of a station object on to the BaseStation on the same GameObject, after playing a
 * tool sound through the SoundManager singleton.
 */
using UnityEngine;
using UltimateSurvival;

namespace WBench
{
    public class StationInteractable : BaseInteractableWorkbench
    {        
        [HideInInspector] public BaseStation station;

        public override void Start()
        {
            base.Start();
            // Fetched in Start, so Interact relies on Start having run.
            station = gameObject.GetComponent<BaseStation>();
        }

        public override void Interact(BaseTable controller)
        {
           MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.toolsSounds, MonoSingleton<SoundManager>.Instance.toolsClips[31]);
            base.Interact(controller);
            
            station.OnInteraction();
        }
    }
}
