/*
 * Runs the workbench's timed repair action on top of the generic slot controller, using
 * ToolRepairPackage entries. While an action runs, Update sends progress to the repair view and
 * stops at progress 1. The base class then spawns the same-level tool as a pickup. The duration is
 * a fixed constant. ToolRepairPackage dresses the displayed tool with the material, and optionally
 * the mesh, that belongs to its level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using WBench;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class RepairController : WorkbenchItemSlotController<ToolRepairPackage>
    {
        private void Update()
        {
            if (!duringAction || currentPackage == null)
                return;

            uiController.toolRepairView.UpdateProgress(CalculateTimeProgress());

            if (CalculateTimeProgress() >= 1)
            {
                StopAnimation();
            }
        }

        protected override void InstantiateTool()
        {

            // currentLevel was stored by ActivateTool when the action began, so repair hands back
            // the tool at the level it came in with, as a stack of 1.
            currentlySpawned = Instantiate(currentPackage.pickables[currentPackage.currentLevel], transform.parent);
            currentlySpawned.ItemToAdd.CurrentInStack = 1;

            //Parent
            currentlySpawned.transform.parent = currentPackage.root.transform;
            currentlySpawned.transform.localPosition = Vector3.zero;

            //Rotation only
            currentlySpawned.transform.localRotation = Quaternion.Euler(currentPackage.useMesh ? Vector3.zero : new Vector3(90, 0, 0));

            // The rotation was set while the pickup was still under root, and unparenting keeps
            // the world pose. The result is root's orientation plus 90 degrees about X when
            // useMesh is false.
            currentlySpawned.transform.parent = null;

            //Disable physics
            currentlySpawned.GetComponent<Rigidbody>().isKinematic = true;
        }

        protected override void ShowView(PlayerTools tool, int level, Sprite icon)
        {
            animationController.robot.SetParticlesColor(level);
            uiController.ShowToolRepairView();
            uiController.toolRepairView.Init(uiController.GetCurrentToolCorrectName(tool), icon);
        }

        protected override void ShowPanel()
        {
            uiController.toolRepairView.ShowRepairToolFinishPanel();
        }

        protected override void SetDuration()
        {
            // Repair time does not depend on the tool or its level.
            duration = Values.WorkbenchValues.TOOL_REPAIR_TIME;
        }
    }

    [Serializable]
    public class ToolRepairPackage : ToolPackage
    {
        [Header("Materials and positions")]
        public List<MeshRenderer> tool;
        public List<Material> materials;

        public List<Mesh> toolMeshes;
        public MeshFilter toolFilter;

        [HideInInspector]
        public int currentLevel = 0;



        /// <summary>
        /// level is used as an index into materials and, when useMesh is set, into toolMeshes; both
        /// lists need an entry for it.
        /// </summary>
        public override void ActivateTool(int level)
        {
            root.SetActive(true);

            foreach (var renderer in tool)
                renderer.material = materials[level];
            if (useMesh)
                toolFilter.mesh = toolMeshes[level];

            // Stored so that InstantiateTool can later pick the matching pickable.
            currentLevel = level;
        }
    }
}
