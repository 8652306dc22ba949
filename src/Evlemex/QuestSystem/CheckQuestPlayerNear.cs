/*
 * Ends a mission when the player enters a trigger sphere. Init sets the sphere's radius to the
 * mission's completion distance, and it must run before any trigger event because it supplies the
 * mission. The first qualifying entry ends the mission and removes this component.
 */
using UnityEngine;
using UltimateSurvivalMod;
using UltimateSurvival;

namespace Evlemex.QuestSystem
{
    [RequireComponent(typeof(SphereCollider))]
    public class CheckQuestPlayerNear : MonoBehaviour
    {
        private Mission meMission;
        public void Init(Mission mission)
        {
            SphereCollider sphereCollider = GetComponent<SphereCollider>();
            sphereCollider.isTrigger = true;
            sphereCollider.radius = mission.distanceToComplete;
            CrainManipulation.Instance.AddTriggerToIgnor(sphereCollider);
            meMission = mission;
        }
        private void OnTriggerEnter(Collider other)
        {
            if (other.transform.CompareTag("Player"))
            {
                // A player on foot always completes the mission. In the other cases, such as
                // driving, completion depends on the mission's roverIgnore flag.
                if (other.transform.GetComponent<PlayerEventHandler>() && GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle)
                {
                    SetEnd();
                    return;
                }

                if (!meMission.roverIgnore)
                {
                    SetEnd();

                }
            }
                
        }

        void SetEnd()
        {
            meMission.EndMission();
            // Only this component is destroyed; the SphereCollider stays on the GameObject.
            Destroy(this);
        }


        public void UpdateAchivement()
        {
            GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_SPOTTY_FRIEND);
        }
    }
}
