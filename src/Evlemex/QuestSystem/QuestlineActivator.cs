using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestSystem;

namespace Evlemex.QuestSystem
{
    /// <summary>
    /// Starts a quest line when something enters the sphere. Start forces the collider into a
    /// trigger so that OnTriggerEnter fires.
    /// </summary>
    [RequireComponent(typeof(SphereCollider))]
    public class QuestlineActivator : MonoBehaviour
    {
        [HideInInspector]
        public Evlemex.QuestSystem.Mission firstMissionFromLine;

        [HideInInspector]
        public int misionChoice;

        QuestController questSystem;

        void Start()
        {
            questSystem = QuestController.Instance;

            SphereCollider col = GetComponent<SphereCollider>();

            if (!col.isTrigger)
                col.isTrigger = true;

        }

        void OnTriggerEnter(Collider other)
        {
            // Both branches start the line, so any object tagged Player triggers it, in a vehicle
            // or not. The first mission is added to activeMissions only if it is not already there.
            if (other.transform.tag == "Player")
            {
                if (other.transform.GetComponent<PlayerEventHandler>() && UltimateSurvivalMod.GameControllerSecond.Instance.PlayerState1
                    != UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
                {

                    StartQuestLine();
                }
                else if (other.transform.CompareTag("Player")){
                    StartQuestLine();
                }
            }
        }

        void StartQuestLine()
        {
            if (!questSystem.activeMissions.Contains(firstMissionFromLine))
                questSystem.activeMissions.Add(firstMissionFromLine);
        }
    }
}
