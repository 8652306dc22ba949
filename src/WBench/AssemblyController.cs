/*
 * Runs the workbench's timed assembly action on top of the generic slot controller, using
 * ToolAssemblyPackage entries. While an action runs, Update sends elapsed-time progress to the
 * assembly view. Once progress reaches 1 it calls the base StopAnimation, which uses the overrides
 * here to spawn the finished pickup and open the finish panel. The duration is not a constant: it
 * is read from a float property on the database item whose name the package carries.
 */
using System;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Sirenix.OdinInspector;
using UltimateSurvivalLevelObjects;
using WBench;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{


    public class AssemblyController : WorkbenchItemSlotController<ToolAssemblyPackage>
    {
        /// <summary>
        /// Name of the item property whose current float value SetDuration uses as the assembly
        /// time.
        /// </summary>
        private string assemblyTag = "Assembled";


        private void Update()
        {
            if (!duringAction || currentPackage == null)
                return;

            uiController.toolAssemblyView.UpdateProgress(CalculateTimeProgress());

            // Progress can pass 1 on the frame the time runs out, so the test is >= rather than
            // equality.
            if (CalculateTimeProgress() >= 1)
            {
                StopAnimation();
            }
        }

        protected override void InstantiateTool()
        {
            Debug.Log("Instantiated");
            // Assembly always spawns the first pickable, whatever level was passed in, and its
            // stack count becomes the package's Stack.
            currentlySpawned = Instantiate(currentPackage.pickables[0], transform.parent);
            currentlySpawned.ItemToAdd.CurrentInStack = currentPackage.Stack;

            //Parent
            currentlySpawned.transform.parent = currentPackage.root.transform;
            // Zeroing the local position under root and then unparenting leaves the pickup at
            // root's world position but not attached to it.
            currentlySpawned.transform.localPosition = Vector3.zero;
            currentlySpawned.transform.parent = null;

            //Rotation only
            currentlySpawned.transform.localRotation = Quaternion.Euler(currentPackage.useMesh ? Vector3.zero : new Vector3(-90, 0, 0));

            //Disable physics
            currentlySpawned.GetComponent<Rigidbody>().isKinematic = true;

            // Low-priority info message confirming the assembly; the text comes from the
            // translation table.
            MonoSingleton<NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.ItemAssembled),
                Values.NotificationValue.LOW_PRIORITY, true, Color.blue, InfoPanelManager.MType.Info, true);
        }

        protected override void ShowView(PlayerTools tool, int level, Sprite icon)
        {
            animationController.robot.SetParticlesColor(level);
            uiController.ShowToolAssemblyView();
            uiController.toolAssemblyView.Init(uiController.GetCurrentToolCorrectName(tool), icon);
        }

        protected override void ShowPanel()
        {
            uiController.toolAssemblyView.ShowAssemblyToolFinishPanel();
        }

        protected override void SetDuration()
        {
            if (currentPackage == null)
                return;

            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(currentPackage.Name, out var package);
            // The value is compared against Time.time in seconds by CalculateTimeProgress, which
            // divides by it.
            duration = package.GetPropertyByName(assemblyTag).Float.Current;
        }
    }



    [Serializable]
    public class ToolAssemblyPackage : ToolPackage
    {
        public string Name;
        public int Stack;

        /// <summary>
        /// The level is not used here; assembly only shows the root, and there are no per-level
        /// materials.
        /// </summary>
        public override void ActivateTool(int level)
        {
            root.SetActive(true);
        }
    }
}
