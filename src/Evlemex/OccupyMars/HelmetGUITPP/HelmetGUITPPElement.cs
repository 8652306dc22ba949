/*
 * Base for helmet overlay elements: Toggle routes to Enable or Disable, which switch every listed
 * GameObject on or off and track the shown state in actived.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    public abstract class HelmetGUITPPElement
    {
        [SerializeField]
        List<GameObject> gameobjectsToEnable = new List<GameObject>();

        protected bool actived;
        public bool Actived { get => actived; }

        public abstract void Update();

        protected virtual void Enable()
        {
            // Repeated enables are ignored, so Update runs only on the first one; subclasses clear
            // actived to force a refresh.
            if (actived == true) return;
            actived = true;

            foreach (GameObject go in gameobjectsToEnable)
            {
                go.SetActive(true);
            }
            Update();
        }

        protected virtual void Disable()
        {            
            actived = false;
            foreach (GameObject go in gameobjectsToEnable)
            {
                go.SetActive(false);
            }
        }

        public virtual void Toggle(bool value)
        {
            if (value == true) Enable();
            else Disable();
        }
    }
}
