/*
 * Technology cost paid in a stored substance (power, water or oxygen) drawn from the building
 * piece of the BaseTable that holds the technology node. IsAffordable compares the matching
 * device's section store with the required amount, and SpendForCost subtracts the amount from that
 * store.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "SubstanceCost", menuName = "TechTree/TechnologyCost/SubstanceCost", order = 2)]
    public class SubstanceCost : TechnologyCost
    {
        [SerializeField] private SubstanceType subsReqType;
        [SerializeField] private float subsReqValue;

        public void Init(SubstanceType subsType, float subsValue)
        {
            subsReqType = subsType;
            subsReqValue = subsValue;
            name = GetString();
        }

        public override bool IsAffordable(TechTreeTechnology technology)
        {
            // The technology must sit under a BaseTable in the hierarchy, since the store is read
            // from that table's building piece.
            PieceParameters piece = technology.GetComponentInParent<global::TechTree.BaseTable>().BuildingPiece.pieceParameters;
            // A type other than the three handled leaves this at 0, so the check then passes only
            // when the required value is 0 or less.
            float subsActualValue = 0;
            if (subsReqType == SubstanceType.Power)
            {
                subsActualValue = piece.powerDevice.getSection().getActualStore();

            }else if(subsReqType == SubstanceType.Water)
            {
                subsActualValue = piece.waterDevice.getSection().getActualStore();

            }else if (subsReqType == SubstanceType.Oxygen)
            {
                subsActualValue = piece.oxygenDevice.getSection().getActualStore();
            }
            return subsActualValue >= subsReqValue;
        }

        /// <summary>
        /// The store is lowered directly with no clamp, so IsAffordable should be checked first to
        /// keep it from going below zero; a store of 50 with a cost of 20 becomes 30.
        /// </summary>
        public override void SpendForCost(TechTreeTechnology technology)
        {
            PieceParameters piece = technology.GetComponentInParent<global::TechTree.BaseTable>().BuildingPiece.pieceParameters;
            if (subsReqType == SubstanceType.Power)
            {
                SingleSectionManager section = piece.powerDevice.getSection();
                section.setActualStore(section.getActualStore() - subsReqValue);

            }
            else if (subsReqType == SubstanceType.Water)
            {
                WaterSectionManager section = piece.waterDevice.getSection();
                section.setActualStore(section.getActualStore() - subsReqValue);

            }
            else if (subsReqType == SubstanceType.Oxygen)
            {
                // The oxygen device's section is held in the same WaterSectionManager type as
                // water.
                WaterSectionManager section = piece.oxygenDevice.getSection();
                section.setActualStore(section.getActualStore() - subsReqValue);
            }
        }

        public override string GetString()
        {
            return string.Format("Substance Type {0} Value {1}", subsReqType, subsReqValue);
        }

        public override bool IsTableRequired()
        {
            return true;
        }
    }
}
