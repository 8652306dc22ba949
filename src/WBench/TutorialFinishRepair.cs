/*
 * A tutorial step asset that finishes once a board repair is reported through GameEvents. When the
 * tutorial does not hold its last step, it also finishes on its own after a short delay. Init
 * subscribes a stored handler, and OnStepFinished removes that same handler. The delay runs as a
 * coroutine on the table, because a step asset cannot run coroutines itself.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.QuestSystem;
using UltimateSurvival;
namespace WBench
{
    [CreateAssetMenuAttribute(fileName = "FinishRepair", menuName = "WorkbenchTutorial/FinishRepair", order = 12)]
    public class TutorialFinishRepair : WorkbenchTutorialBaseStep
    {
        private WorkbenchTable currentTable;
        public Mission mission;

        private bool isRepaired;

        private UnityAction<string> boardRepair;

        public override void Init(BaseTable controller, TextMeshPro infoCanvas, TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            currentTable = controller as WorkbenchTable;
            // The lambda is kept in a field so that the same delegate instance can be removed
            // later; the board id it receives is ignored.
            boardRepair = (id) => { isRepaired = true; };

            var events = MonoSingleton<GameEvents>.Instance;
            events.OnBoardRepaired += boardRepair;

            // Unless the last step is held, the step marks itself repaired 2 seconds after Init,
            // without a real repair.
            if (!currentTable.tutorialController.IsHoldLastStep)
                currentTable.StartCoroutine(SkipStep(2f));
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
                OnStepFinished();
        }

        private IEnumerator SkipStep(float delay)
        {
            yield return new WaitForSeconds(delay);
            isRepaired = true;
        }
        public override bool CheckFinishCondition()
        {
            return isRepaired;
        }

        public override void OnStepFinished()
        {
            var events = MonoSingleton<GameEvents>.Instance;
            // Unsubscribing before the base call keeps later repair events from reaching this step
            // once it has finished.
            events.OnBoardRepaired -= boardRepair;

            base.OnStepFinished();
        }
    }

}
