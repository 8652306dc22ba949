/*
 * Switches every MonoBehaviour on each listed GameObject on or off together, so their tween
 * components start or stop as a group.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.UI
{
    public class TweenComponentMnager : MonoBehaviour
    {
        [SerializeField]private List<GameObject>  objectWithTweens= new List<GameObject>();
        public void Enable()
        {
            foreach (GameObject item in objectWithTweens)
            {
                // GetComponents returns all MonoBehaviours on the object, so any non-tween scripts
                // on these objects are switched as well.
                foreach (MonoBehaviour mono in item.GetComponents<MonoBehaviour>())
                {
                    mono.enabled = true;
                }
            }
        }
        public void Disable()
        {
           foreach (GameObject item in objectWithTweens)
            {
                foreach (MonoBehaviour mono in item.GetComponents<MonoBehaviour>())
                {
                    mono.enabled = false;
                }
            }
        }
    }
}
