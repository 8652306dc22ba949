/*
 * Tutorial step that finishes when the player picks up or connects a cable. Init takes the cable
 * from the TutorialPickupCableSupporter on the tutorial object. It ends the step early when the
 * optional area check finds no drag cable or when no cable is set. Otherwise it collects the
 * cable's PowerDragCable parts and moves the mission marker from the tutorial object to the cable,
 * and UpdateStep then polls CheckFinishCondition over those parts.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.Tutorial.TutorialSteps
{
    [CreateAssetMenu(
        fileName = "InHandPickupCableStep",
        menuName = "NewTutorials/InHandPickupCableStep",
        order = 9)]
    public class InHandPickupCableStep : TutorialBaseStep
    {
        #region PRIVATE USAGE

        /// <summary>
        /// Drag-cable parts under cable, filled in Init and checked on each update.
        /// </summary>
        private List<PowerDragCable> powerDragCables = new List<PowerDragCable>();
        /// <summary>
        /// When set, Init asks the supporter to look for a cable within 1 unit before reading
        /// cableTransform.
        /// </summary>
        [SerializeField] private bool isDynamicFindCable;

        #endregion
        #region PUBLIC VARIABLES
        public GameObject cable;

        #endregion
        /// <summary>
        /// <para>
        /// Optional.
        /// </para>
        /// <para> If set - searches for a cable near the tutorial object.
        /// Finishes the step if none is found.
        /// </para>
        /// </summary>
        [SerializeField] private bool searchCableInSupporter;

        public override void Init(GameObject tutorialObject, NewTutorialController listener)
        {
            TutorialPickupCableSupporter tutorialSupporter = tutorialObject.GetComponent<TutorialPickupCableSupporter>();

            if (isDynamicFindCable)
            {
                tutorialSupporter.FindCable(1f);
            }

            // A supporter without a cableTransform leaves cable unchanged.
            if (tutorialSupporter.cableTransform)
            {
                cable = tutorialSupporter.cableTransform.gameObject;
            }
            base.Init(tutorialObject, listener);

            // The area check uses a 2-unit radius and runs after base.Init; finding no collider
            // with a PowerDragCable ends the step at once.
            if (searchCableInSupporter && !FindCable(2f))
            {
                OnStepFinished();
                return;
            }
            
            if (cable == null) 
            {
                OnStepFinished();
                return;
            }

            foreach (var item in cable.GetComponentsInChildren<PowerDragCable>())
            {
                powerDragCables.Add(item);
            }

            // The marker swap removes the tutorial object's transform target and adds the cable as
            // a Mission target.
            TargetManager.RemoveTransformTarget(tutorialObject.transform);
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(cable.transform, TargetType.Mission);
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
            {
                OnStepFinished();
            }
        }

        /// <summary>
        /// Returns true at once when the player's selected draggable is one of the parts. Otherwise
        /// it returns true if any part reports IsConnectedToPlayer or cable is null. With three
        /// parts and only the second connected, the loop runs to the end and returns true; with no
        /// parts and a cable set, it stays false.
        /// </summary>
        public override bool CheckFinishCondition()
        {
            var anyConnected = false;
            foreach (var item in powerDragCables)
            {
                if (item.IsConnectedToPlayer)
                {
                    anyConnected = true;
                }
                if (GameController.LocalPlayer.SelectedDragableObject.Get() != null &&
                    GameController.LocalPlayer.SelectedDragableObject.Get().gameObject == item.gameObject)
                {
                    return true;
                }
            }
            return cable == null || anyConnected;
        }

        /// <summary>
        /// Checks for any collider within searchRadius of tutorialObject whose own object has a
        /// PowerDragCable; it only answers yes or no and stores nothing.
        /// </summary>
        public bool FindCable(float searchRadius)
        {
            return Physics.OverlapSphere(tutorialObject.transform.position, searchRadius).Any(
            foundCollider => foundCollider.GetComponent<PowerDragCable>() != null);
        }
    }
}
