/*
 * Tutorial step that ends when the player interacts with the Monitor2 under the scene object named
 * gameObjectName; finishing is driven by the event, not by polling.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.Tutorial.PowerManagment
{
    [CreateAssetMenu(
        fileName = "MonitorEnterStep",
        menuName = "NewTutorials/PowerManagment/MonitorEnterStep",
        order = 9)]
    public class MonitorEnterStep : TutorialBaseStep
    {
        [SerializeField] private string gameObjectName;
        private Monitor2 monitor2;

        public override void Init(GameObject tutorialObject, NewTutorialController listener)
        {
            // GameObject.Find only returns an active object with that name, so it must exist when
            // Init runs; the first Monitor2 in it or its children is used.
            monitor2 = GameObject.Find(gameObjectName).GetComponentInChildren<Monitor2>();
            monitor2.DoOnInteract.AddListener(OnPlayerEntered);
            base.Init(tutorialObject, listener);
            UpdateQuestDisplayerText();
        }

        /// <summary>
        /// Unsubscribes before finishing, so a second interaction cannot finish the step again.
        /// </summary>
        private void OnPlayerEntered()
        {
            monitor2.DoOnInteract.RemoveListener(OnPlayerEntered);
            OnStepFinished();
        }

        /// <summary>
        /// Always true; completion comes from OnPlayerEntered instead.
        /// </summary>
        public override bool CheckFinishCondition()
        {
            return true;
        }
    }
}
