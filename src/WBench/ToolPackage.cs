/*
 * Holds inspector-serialized data that describes how one tool appears on the workbench: the root
 * object shown during an action, the pickup prefabs, the spots the robot visits, and whether
 * per-level meshes are swapped. Controllers find a package by toolType and call ActivateTool to
 * dress it for a level; ToolActivation only shows or hides root. ToolUpgradePackage prepares two
 * renderer layers whose shader _Progress values UpgraderController animates in opposite
 * directions.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Serialization;

namespace WBench
{

    [Serializable]
    public abstract class ToolPackage
    {

        public PlayerTools toolType;
        public GameObject root;

        /// <summary>
        /// Repair and upgrade index this list by level, and assembly uses its first entry.
        /// CheckForItem also matches nearby pickups against every entry by item name.
        /// </summary>
        public List<ItemPickup> pickables;
        /// <summary>
        /// Passed to UpgradeAnimation.StartRobotAnimation as the pool of places the robot moves
        /// between.
        /// </summary>
        public List<Transform> animationSpots;

        public bool useMesh;
        public abstract void ActivateTool(int level);

        public void ToolActivation(bool activate)
        {
            root.SetActive(activate);
        }
    }

    [Serializable]
    public class ToolUpgradePackage : ToolPackage
    {
        [Header("Lists of materials and positions")]
        public List<MeshRenderer> upgradeTool;
        public List<MeshRenderer> baseTool;

        public List<Material> materials;
        public List<Material> upgradeMaterials;

        public bool doubleDissolve;

        public List<Mesh> upgradeMeshes;
        public MeshFilter upgradeToolFilter;
        public MeshFilter baseToolFilter;

        [HideInInspector]
        public int currentLevel = 0;


        public override void ActivateTool(int level)
        {
            root.SetActive(true);
            // The upgraded layer starts fully at _Progress 0, and UpgraderController raises it
            // towards 1 as time passes.
            foreach (var renderer in upgradeTool)
            {
                renderer.material = upgradeMaterials[level];
                renderer.material.SetFloat("_Progress", 0);
            }

            foreach (var renderer in baseTool)
            {
                renderer.material = materials[level];
                // With doubleDissolve the base layer starts at 1 so it can be lowered as the
                // upgraded layer rises.
                if (doubleDissolve)
                    renderer.material.SetFloat("_Progress", 1);
            }

            if (useMesh)
            {
                baseToolFilter.mesh = upgradeMeshes[level];
                // The upgraded mesh is the next level's, so upgradeMeshes needs level + 2 entries;
                // level 1, for example, uses meshes 1 and 2.
                upgradeToolFilter.mesh = upgradeMeshes[level + 1];
            }

            currentLevel = level;
        }
    }
}
