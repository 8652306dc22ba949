/*
 * Runs the workbench's timed upgrade action on top of the generic slot controller, using
 * ToolUpgradePackage entries. Besides the view's progress bar, Update drives the shader _Progress
 * of the upgraded renderers from 0 towards 1. With doubleDissolve it also drives the base
 * renderers from 1 towards 0. At progress 1 the base class spawns the next level's pickup. The
 * duration is a fixed constant. Inspector fields and a context menu entry can start an action from
 * the editor.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvival;
using WBench;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class UpgraderController : WorkbenchItemSlotController<ToolUpgradePackage>
    {
        [Header("testOnly")]
        public PlayerTools to;
        public int level;
        public Sprite sprite;


        private void Update()
        {
            if (!duringAction || currentPackage == null)
                return;


            uiController.upgradeView.UpdateProgress(CalculateTimeProgress());
            foreach (var renderer in currentPackage.upgradeTool)
                renderer.material.SetFloat("_Progress", CalculateTimeProgress());

            if (currentPackage.doubleDissolve)
            {
                foreach (var renderer in currentPackage.baseTool)
                    renderer.material.SetFloat("_Progress", 1 - CalculateTimeProgress());
            }

            if (CalculateTimeProgress() >= 1)
            {
                StopAnimation();
            }
        }

        protected override void InstantiateTool()
        {

            // The pickup is the next level's, so pickables needs currentLevel + 2 entries.
            currentlySpawned = Instantiate(currentPackage.pickables[currentPackage.currentLevel + 1], transform.parent);
            currentlySpawned.ItemToAdd.CurrentInStack = 1;

            //Parent
            currentlySpawned.transform.parent = currentPackage.root.transform;
            currentlySpawned.transform.localPosition = Vector3.zero;

            //Rotation only
            currentlySpawned.transform.localRotation = Quaternion.Euler(currentPackage.useMesh ? Vector3.zero : new Vector3(90, 0, 0));

            currentlySpawned.transform.parent = null;

            //Disable physics
            currentlySpawned.GetComponent<Rigidbody>().isKinematic = true;
        }

        protected override void ShowView(PlayerTools tool, int showLevel, Sprite icon)
        {
            // The particle colour uses the target level. currentLevel is valid here because
            // PutToolOnTable calls ActivateTool before ShowView.
            animationController.robot.SetParticlesColor(currentPackage.currentLevel + 1);
            uiController.ShowUpgradeView();
            // The view shows the level the tool will have after the upgrade.
            uiController.upgradeView.Init(uiController.GetCurrentToolCorrectName(tool), showLevel + 1, icon);
        }


        protected override void ShowPanel()
        {
            uiController.upgradeView.ShowFinishPanel();
        }

        protected override void SetDuration()
        {
            duration = Values.WorkbenchValues.TOOL_UPGRADE_TIME;
        }



        [ContextMenu("Start anim)")]
        public void Anim()
        {
            // Starts an action with the inspector's tool, level and sprite, through the same path
            // used in play.
            PutToolOnTable(to, level, sprite);
        }
    }
}
