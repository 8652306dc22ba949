/*
 * Shows a new-location pop-up with the given location name and hides it again after a delay.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class NewLocationMessageGUITPP : MessageDisplayGUITPP
    {
        bool conditionDiscoveredNewLocation = false;
        public bool ConditionDiscoveredNewLocation { 
            set 
            { 
                conditionDiscoveredNewLocation = value;
                Toggle(value);
            }
        }

        string locationText;

        /// <summary>
        /// The name is stored before the flag is set, because setting the flag runs Enable, which
        /// passes locationText to the animation.
        /// </summary>
        public void TriggerDiscoveredNewLocation(string location)
        {
            locationText = location;
            ConditionDiscoveredNewLocation = true;
        }

        protected override void Enable()
        {
            if (conditionDiscoveredNewLocation)
            {
                SetInfoMessage(locationText);
                base.Enable();
            }
            // Each trigger queues another reset, so a second trigger while shown updates the text,
            // but the earlier reset can still hide it.
            ExecuteAfter.Delay(12f, () => { ConditionDiscoveredNewLocation = false; });
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
