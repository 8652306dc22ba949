using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;

namespace WBench
{
    // Contains code for switch repair procedures
    [Serializable]
    public class RepairProcedure : IRepairProcedure
    {
        // Tools order (can be edited and used to re-order way of repairing parts)
        public List<WorkbenchEnums.ToolType> repairOrder;

        // Type of the part (for who this procedure is assigned)
        [SerializeField] WorkbenchEnums.PartType partType;
        /// <summary>
        /// Read-only outside the inspector.
        /// </summary>
        public WorkbenchEnums.PartType PartType { get => partType; }

        // Current part assigned to this procedure
        [HideInInspector] public VariantPart currentPart;

        // List of stages (recipes) to repar the row of tools
        private List<BaseRepairRecipe> repairSchedule;

        // Stages that remain to be completed
        public List<BaseRepairRecipe> currentSchedule;

        // Current stage recipe
        public BaseRepairRecipe currentRecipe;

        // Mark the part to whether its already been repaired at least once
        private bool repaired = false;
        
        /// <summary>
        /// Every call creates fresh recipe objects, so no progress carries over from an earlier
        /// break.
        /// </summary>
        public void Init(VariantPart part)
        {
            // Override for multiple schedules repairs
            CreateSchedule();

            // Clone for easy work
            currentSchedule = new List<BaseRepairRecipe>();
            // This is a copy: removing finished stages from currentSchedule leaves repairSchedule
            // whole.
            currentSchedule.AddRange(repairSchedule);

            // Save
            currentPart = part;

            // Init first stage of repairing parts
            if (repairSchedule != null && repairSchedule.Count > 0)
            {
                // With an empty repairOrder currentRecipe is not reset and keeps its previous
                // value.
                currentRecipe = repairSchedule[0];
                currentRecipe.Init(this, currentPart);
            }

            // Part not repaired (only false when repair completed)
            repaired = false;
        }

        // Is part is in InteractionZone (Logic goes to GRaph below)
        public void OnInteraction(BaseTool toolType)
        {
            // apply mechanics
            if (currentRecipe != null) currentRecipe.Interact(toolType, currentPart.spotController);
        }

        // If there is no tool and player just reloactes object
        public void OnFreeHandInteraction(Transform pos)
        {
            // Just perform validation
            currentRecipe.Interact(pos);
        }

        /// <summary>
        /// When no recipe is active, the next one is only fetched if the part has been marked
        /// repaired.
        /// </summary>
        public void OnInteractionStopped(BaseTool toolType)
        {
            if (currentRecipe != null)
            {
                currentRecipe.OnInteractionStopped();
            }
            else
            {
                // Initialize it 
                if (repaired)
                {
                    // Initialize new part
                    SetNewRecipe();
                    repaired = false;
                }
            }
        }

        // Part was placed at wrong position
        public void OnRepairFailed()
        {
        }

        // Part was at the right position
        public void OnRepairFinished(BaseRepairRecipe repairRecipe)
        {
            // For hand repair we just relocte the object back (it wont be integrated with the part mesh
            if (repairRecipe.requiredToolToRepair == WorkbenchEnums.ToolType.Hand)
            {
                // The hand stage reports the relocation before that stage is removed from the
                // schedule.
                currentPart.listener.OnPartRelocationFinished(currentPart);
            }

            // Remove from current schedule
            currentSchedule.Remove(currentRecipe);
            // currentRecipe is cleared, so OnInteraction does nothing until the next stage is set.
            currentRecipe = null;

            // Stage complete
            if (currentSchedule.Count == 0)
            {
                // trigger that part is complete
                currentPart.OnRepairFinished();
            }
            else
            {
                // Update recipe (for complection of later stage repair)
                currentRecipe = currentSchedule[0];
                currentRecipe.Init(this, currentPart);

                // Update internal spot data
                if (currentPart.spotController != null) currentPart.spotController.Init(currentRecipe.requiredToolToRepair);
            }
        }

        // This method will create repair schedule based on current settigns
        public void CreateSchedule()
        {
            repairSchedule = new List<BaseRepairRecipe>();

            // For each isntruction line add reacipe
            foreach(WorkbenchEnums.ToolType toolType in repairOrder)
            {
                // A tool type not listed here adds no stage. For example, [Soldering, Hand] gives
                // two stages, in that order.
                switch (toolType)
                {
                    case WorkbenchEnums.ToolType.HotAir:
                        repairSchedule.Add(new UseHotairRecipe());
                        break;
                    case WorkbenchEnums.ToolType.Multimeter:
                        repairSchedule.Add(new UseMultimeterRecipe());
                        break;
                    case WorkbenchEnums.ToolType.Soldering:
                        repairSchedule.Add(new UseSolderReceipe());
                        break;
                    case WorkbenchEnums.ToolType.Hand:
                        repairSchedule.Add(new UseHandRecipe());
                        break;

                }
            }
        }

        // Get new recipe from the procedure
        public void SetNewRecipe()
        {
            // Check if there is more sequence in the part
            if (currentSchedule != null && currentSchedule.Count > 0)
            {
                // Update recipe (for complection of later stage repair)
                currentRecipe = currentSchedule[0];
                // This only reads the head of the list. The stage stays in currentSchedule until
                // OnRepairFinished removes it.
                currentRecipe.Init(this, currentPart);
            }
        }
    }
}
