/*
 * Handles one mount spot that must be worked with a specific tool before its part counts as freed.
 * Interact checks the equipped tool against the needed tool of the owning SpotControllerWorkbench
 * and starts the shared spot minigame, or shows a wrong-tool warning. TimeCounter plays the timed
 * melt, driving sounds, particles and a progress circle, and while soldering on an unflipped board
 * it can overheat a nearby part. FinishMeltingSpot reports success to the spot controller and
 * resets the timer. Init must run before hover or activation calls, since it caches the collider
 * and renderer.
 */
using DG.Tweening;
using WBench;
using System.Collections;
using UnityEngine;

namespace WBench
{
    public class MountSpotWorkbench : BaseInteractableWorkbench
    {
        public SpotControllerWorkbench spotController;

        /// <summary>
        /// Counts down from 1 in TimeCounter and is set back to 1 by FinishMeltingSpot.
        /// </summary>
        private float meltingTime = 1f;

        private Collider currentCollider;
        private MeshRenderer currentRendere;
        private Color startColor;

        private WorkbenchTable currController;

        private bool melting;



        /// <summary>
        /// Starts the spot hidden and unclickable, tinted red until hovered.
        /// </summary>
        public void Init(SpotControllerWorkbench spotController)
        {
            this.spotController = spotController;
            currentCollider = GetComponent<Collider>();
            currentRendere = GetComponent<MeshRenderer>();
            currentCollider.enabled = false;
            currentRendere.enabled = false;
            currentRendere.material.color = Color.red;
        }

        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);
            currController = controller as WorkbenchTable;

            // While the minigame is running, further interactions are ignored so it is not
            // restarted.
            if(currController.spotMinigame.IsActive())
            {
                return;
            }

            if (currController.currentToolInUse != null && spotController.neededTool == currController.currentToolInUse.typeOfTool)
            {
                if (!melting)
                {
                    // Marks this spot on the variant so the minigame result can be sent to it.
                    currController.currentVariant.currentSpot = this;
                    currController.spotMinigame.StartMinigame();
                }
            }
            else
            {
                RespawnNotification(transform, Language.Get(KeyTranslation.WrongToolExclamation),1f, WorkbenchEnums.NotificationType.Warning);
            }
                        
        }

        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);
        }

        /// <summary>
        /// Each 0.05 s step lowers meltingTime by 0.05, so starting from 1 the loop runs about 60
        /// steps, roughly 3 s, before meltingTime drops to -2. The melting flag is set on the first
        /// step and is not cleared here.
        /// </summary>
        IEnumerator TimeCounter(BaseTable controller)
        {
            currController = controller as WorkbenchTable;

            while (meltingTime > -2f)
            {
                melting = true;
                yield return new WaitForSeconds(0.05f);
                meltingTime -= 0.05f;
                // Called before the tool null check below, so it assumes a tool is still in use.
                currController.currentToolInUse.tool.PlaySpotParticle();
                if (currController.currentToolInUse != null && spotController.neededTool == currController.currentToolInUse.typeOfTool)
                {
                    if (currController.currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.HotAir)
                    {
                        var soundManager = UltimateSurvival.MonoSingleton<SoundManager>.Instance;
                        soundManager.PlayClip(soundManager.toolsSounds, soundManager.toolsClips, 30, false);
                    }

                    // Gets meltingTime divided by 1, so the circle drains from 1 toward 0 and then
                    // below 0 as the timer goes negative.
                    UltimateSurvival.MonoSingleton<HPCirclePanel>.Instance.fillImage(meltingTime / 1f);
                    UltimateSurvival.MonoSingleton<HPCirclePanel>.Instance.show(null);
                }

                if (currController.currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.Soldering)
                {
                    var soundManager = UltimateSurvival.MonoSingleton<SoundManager>.Instance;
                    soundManager.PlayClip(soundManager.toolsSounds, soundManager.toolsClips, 34, false);
                    // Each window is one or two countdown steps wide, catching roughly the moment
                    // meltingTime passes -1 and later -2. Soldering that long on the unflipped
                    // side overheats a neighbouring part each time.
                    if (meltingTime < -1f && meltingTime > -1.05f && !currController.boardRotation.isfliped)
                    {
                        DestroyNearestPart();
                    }
                    if (meltingTime < -1.95 && meltingTime > -2.05f && !currController.boardRotation.isfliped)
                    {
                        DestroyNearestPart();
                    }
                }
            }
        }

        /// <summary>
        /// Searches a 0.05-radius sphere at the spot using a shared, preallocated buffer and breaks
        /// only the first unbroken VariantPart it finds. It skips the transform two levels above
        /// this spot, which is taken to be the part the spot belongs to.
        /// </summary>
        private void DestroyNearestPart()
        {
            Debug.Log("PartDestroyed");
            VariantPart part;

            // count is how many entries of the shared buffer were filled on this call; entries
            // beyond it come from earlier calls.
            var count = Physics.OverlapSphereNonAlloc(transform.position, 0.05f, UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.OverlapCast);
            for (int i = 0; i < count; i++)
            {
                // Assigns and tests in one step; Unity's overloaded bool is false when
                // GetComponent finds nothing.
                if (part = UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.OverlapCast[i].transform.GetComponent<VariantPart>())
                {
                    Debug.Log(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.OverlapCast[i].gameObject);
                    if (!part.isBroken && part.transform != transform.parent.parent)
                    {
                        Debug.Log("destroy part" + UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.OverlapCast[i].gameObject);
                        part.BreakByOverheat();
                        return;
                    }
                }

            }
        }

        public override void OnRaycastHit()
        {
            base.OnRaycastHit();
            // Green while hovered; OnRaycastExit sets it back to red.
            currentRendere.material.color = Color.green;
            

            if (currController != null && currController.currentToolInUse != null)
            {
                var needed = spotController.neededTool;
                var current = currController.currentToolInUse.typeOfTool;
            }

            
        }

        public override void OnRaycastExit()
        {
            base.OnRaycastExit();

            // Leaving the spot cancels any running minigame, so the player must stay on the spot
            // for it to finish.
            if(currController && currController.spotMinigame.IsActive())
            {
                currController.spotMinigame.ResetAndHide();
            }       

            currentRendere.material.color = Color.red;
            
        }

        /// <summary>
        /// Can be called before Init, so it fetches the components if they have not been cached
        /// yet.
        /// </summary>
        public void SpotActivation(bool isActive)
        {
            if(currentCollider == null)
            {
                currentCollider = GetComponent<Collider>();
                currentRendere = GetComponent<MeshRenderer>();
            }
            currentCollider.enabled = isActive;
            currentRendere.enabled = isActive;
        }

        /// <summary>
        /// Reports first so the controller can remove this spot and notify its listener, then
        /// resets the timer for another run. Uses the inherited controller field, not
        /// currController.
        /// </summary>
        public void FinishMeltingSpot()
        {
            spotController.OnProperSpotAction(this);
            meltingTime = 1f;
            if ((controller as WorkbenchTable).currentToolInUse != null
                    && (controller as WorkbenchTable).currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.Soldering)
            {
                (controller as WorkbenchTable).currentToolInUse.tool.ActivateUsingEffects(false);
            }
        }

        /// <summary>
        /// Only soldering effects are turned off here. It reads currentToolInUse without a null
        /// check, so a tool must be in use when a reject happens.
        /// </summary>
        public override void OnReject(BaseTable controller)
        {
            if ((controller as WorkbenchTable).currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.Soldering)
            {
                (controller as WorkbenchTable).currentToolInUse.tool.ActivateUsingEffects(false);
            }
        }


    }
}
