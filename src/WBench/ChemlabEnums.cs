/*
 * Groups the enums shared by the chemlab code: knob kinds, crushable ingredients, physical states,
 * grab readiness, substance types and phial movement stages.
 */
using UnityEngine;

namespace WBench
{
    public class ChemlabEnums
    {
        #region Enums

        public enum KnobType
        {
            Temperature,
            Pressure
        }

        public enum CrushableType
        {
            Potato,
            Sulfur,
            Rock
        }

        public enum PhysicalState
        {
            Gas,
            Liquid,
            Solid,
            None
        }

        /// <summary>
        /// ChemlabGrabController.GrabItem accepts an item only while Free, and UpdatePosition moves
        /// an item only while Grabbed.
        /// </summary>
        public enum GrabReadinessStatus
        {
            Grabbed,
            Free,
            WaitingForPhial
        }

        /// <summary>
        /// BigPhialChemlab tests for Water to start pouring and looks up Empty to clear the water
        /// phial afterwards.
        /// </summary>
        public enum TypeOfSubstance
        {
            Empty,
            Water,
            Methane,
            CarboneDioxide,
            Hydrogen,
            Oxygen,
            Alcohol,
            Any,
            AlcoholSemiProduct,
            SugaredWater
        }

        public enum PhialMovementStage
        {
            Idle,
            FromHandToCheckpoint,
            FromCheckpointToFinal,
            FromFinalToCheckpoint,
            FromCheckpointToHand
        }

        #endregion
    }

}
