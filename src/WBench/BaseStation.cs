/*
 * Holds the on/off state shared by workbench stations. Start turns the sphere light red and locks
 * every rod against grabbing and interaction. TurnOnStation and TurnOffStation only stamp the
 * start time, raise procesTurnFirst and recolor the light. Subclasses set the switch angles before
 * calling them, run the animation themselves and flip isTurnedOn when it ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
public class BaseStation : MonoBehaviour
    {
        [SerializeField]
        private List<ToolInteractableWorkbench> stationRods;
        public List<ToolInteractableWorkbench> StationRods { get { return stationRods; } }
        public MeshRenderer sphereLight;

        protected bool procesTurnFirst;
        protected bool procesTurnSecond;
        public bool isTurnedOn;

        protected float startTime;
        /// <summary>
        /// This is the full length of a subclass's switch animation in seconds, which subclasses
        /// split into two halves.
        /// </summary>
        protected float turningOnDuration = 2f;
        protected float startSwithcRot;
        protected float targetSwitchRot;

        public virtual void OnInteraction()
        {

        }

        public virtual void Start()
        {
            procesTurnFirst = false;
            isTurnedOn = false;
            sphereLight.material.color = Color.red;
            foreach (ToolInteractableWorkbench rod in StationRods)
            {
                rod.canInteract = isTurnedOn;
                rod.canGrab = isTurnedOn;
            }
        }

        public virtual void TurnOnStation()
        {
            startTime = Time.time;
            procesTurnFirst = true;
            sphereLight.material.color = Color.green;
        }

        public virtual void TurnOffStation()
        {
            startTime = Time.time;
            procesTurnFirst = true;
            sphereLight.material.color = Color.red;
        }
    }
}
