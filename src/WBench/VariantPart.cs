using System;
using System.Linq;
using TypeP = WBench.WorkbenchEnums.PartType;
using ToolType = WBench.WorkbenchEnums.ToolType;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    /// <summary>
    /// A workbench part that can break, go missing and be repaired in stages. It acts as the
    /// listener for its own spot controller, which reports back through OnSpotFinished.
    /// </summary>
    public class VariantPart : BasePart, ISpot
    {
        // Related to repair gameplay
        public RepairProcedure repairProfile;
        public bool isAtRootPos;

        // Shadow (Both missing and misaligned components use shadow to indicate their position)
        public VariantShadow objectShadow;

        // Notification system
        public NotificationWorkbench currentNotification;

        // We use dummy objects to initial position of broken parts
        [Space]
        [SerializeField] private GameObject dummyObject;
        public DummyPart switchedPart;
        public GameObject DummyObject { get => dummyObject; }

        // Spot controler
        public SpotControllerWorkbench spotController;

        // Variant reference
        public BaseVariant variant;

        // flag to mark the part as exessive (not for the current variant)
        public bool partPutAway;

        // Marker above the parts
        private GameObject sphereMarker; 

        // In which controller part was constructed
        private Transform previousParent;
        private WorkbenchTable currentController;

        // Timings
        private float hotairStartTime;

        // Note - if the missing part, then user will find it in worn on the table
        private bool isMissing;

        // Scale
        private Vector3 baselocalScale;

        /// <summary>
        /// This only captures the scale. The base setup runs from Init instead, so a part is only
        /// usable after Init.
        /// </summary>
        public override void Start() 
        {
            // Clone initial scale
            baselocalScale = transform.localScale;
        }

        /// <summary>
        /// The repair profile is initialised before the spots, and before BreakPart reads the
        /// profile's first recipe. Without a shadow, Init stops early and the shadow back-reference
        /// stays unset.
        /// </summary>
        public override void Init(IVariantPart list, WorkbenchTable controller)
        {
            base.Start();
            base.Init(list, controller);
            currentController = controller;
            repairProfile.Init(this);

            // Cache info about current parent
            previousParent = transform.parent;

            // Extract spot controler (if exists)
            spotController = GetComponentInChildren<SpotControllerWorkbench>();

            // Set the save nullables
            partPutAway = false;
            isAtRootPos = true;

            // Bind current controller (so that spot will know with object trigger it)
            if (spotController != null)
            {
                spotController.listener = this;
                // This runs 0.2 s later and only turns spots on if the part is broken by then.
                Invoke("ActivateSpots", 0.2f);
            }
            
            // Initial position of the part is assigned by the Unity Editor
            rootPosition = transform.position;

            // Extract shadow for current part
            objectShadow = GetComponentInChildren<VariantShadow>(true);

            // Check if the object shadow is properly assigned (if not there is a serious build error)
            if (objectShadow == null)
            {
                // The renamed object flags the missing shadow. The back-reference below is
                // skipped.
                name = "error";
                return;
            }

            // Bind both ways
            objectShadow.part = this;
        }

        public void ActivateSpots()
        {
            // spotController is set here, because this is only scheduled when one was found.
            if (isBroken) spotController.SpotActivation(true);
        }

        /// <summary>
        /// Re-initialising the profile rebuilds every stage, so a part broken again starts from the
        /// first stage. repairOrder must be non-empty, because currentRecipe is read below.
        /// </summary>
        public override void BreakPart()
        {
            // Trigger component that the part just broke
            isBroken = true;
            repairProfile.Init(this);

            // Reset spots before reactivation
            if (spotController != null)
            {
                spotController.SpotActivation(true);
                spotController.neededTool = repairProfile.currentRecipe.requiredToolToRepair;
            }

            // Cache component mesh material
            if (partMesh == null)
            {
                // Only the first break stores the material. Later breaks keep that first look, so
                // the broken material is never saved as the repaired one.
                partMesh = GetComponent<MeshRenderer>();
                repairedMaterial = partMesh.material;
            }

            // The integer Range excludes its maximum, so this returns 0 or 1: a 50% chance the
            // part goes missing.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                // This object is missing
                isMissing = true;

                // Deactive spots for this part
                if (spotController != null) spotController.SpotActivation(false);

                // Set fast target
                repairProfile.currentSchedule[0].OnStageCompleted();

                // Not at root position (we use it to know where relocated)
                isAtRootPos = false;

                //  Activate the shadow object
                currentController.AddPartToRelocated(this);
                interactable.canInteract = false;
                objectShadow.SetActive(true);
                // The shadow moves to the grandparent before the part is detached, so it stays in
                // the slot as the placement target.
                objectShadow.transform.parent = transform.parent.transform.parent;

                // Disconnect real object
                transform.parent = null;

                // Place the part in its assigned place (for the variant)
                PutPartAway();
            }

            // Asssign broken material
            partMesh.material = BrokenMaterial;

            // Update bad components list
            currentController.uIController.UpdateBadComponentsList();
        }

        /// <summary>
        /// The part is added to the variant's broken list before BreakPart refreshes the
        /// bad-components list, so the list already includes it.
        /// </summary>
        public void BreakByOverheat()
        {
            currentController.currentVariant.AddToBroken(this);
            BreakPart();
        }

        public override void OnRepairFinished()
        {
            // Trigger part finished repair
            isBroken = false;
            if (spotController != null) spotController.SpotActivation(false);

            // Notify listener
            listener.OnPartRepairFinished(this);

            // Enable repaired material
            partMesh.material = repairedMaterial;
        }

        public void ResetPosition()
        {
            // Force y to be zero (so no levitiation will happen)
            rootPosition.y = 0f;
            // The zeroed y is also written back into rootPosition, so it persists for later
            // resets.
            transform.position = rootPosition;
        }

        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);

            // Fix controller if missing 
            if (currentController == null) currentController = controller as WorkbenchTable;

            // Hotair will be special. Any other mechanics could be also too
            if (currentController.currentToolInUse != null && currentController.currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.HotAir && TypeOfPart == WBench.WorkbenchEnums.PartType.Resistor1 && !isBroken)
            {
                // After this the part is broken, so the same call goes on into the broken branch
                // below and passes the hot-air tool to the repair profile.
                BreakByOverheat();

                currentController.currentToolInUse.tool.ActivateUsingEffects(true);
            }

            // Ignore working if its not broken
            if (!isBroken) return;

            // Free hand mechnics
            if (currentController.currentToolInUse == null && 
                (repairProfile.currentRecipe.requiredToolToRepair == WorkbenchEnums.ToolType.Hand) && interactable.canInteract == true)
            {
                // Follow hand automatically and remove particle spot
                currentController.grabController.GrabItem(interactable);
                // The grabbed part is recorded before it is detached, so a later reject or fit can
                // find it.
                currentController.currentVariant.GrabbedPart = this;

                // Play sound of grabbing the part
                SoundManager.Instance.PlayClip(SoundManager.Instance.toolsSounds, SoundManager.Instance.toolsClips[36]);

                // The part is not at project's root position
                isAtRootPos = false;

                //  Activate the shadow object
                currentController.AddPartToRelocated(this);
                // The part stays non-interactable until it is fitted back or put away as a healthy
                // part.
                interactable.canInteract = false;
                objectShadow.SetActive(true);
                objectShadow.transform.parent = transform.parent.transform.parent;

                // Disconnect real object
                transform.parent = null;

                // Place the part in its assigned place (for the variant)
                PutPartAway();
            }
            else if (currentController.currentToolInUse != null)
            {
                // Perform interaction logic
                repairProfile.OnInteraction(currentController.currentToolInUse.tool);
            }
        }

        /// <summary>
        /// Tool effects are switched off when contact ends: hot air only on Resistor1, soldering on
        /// any part.
        /// </summary>
        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);

            // Apply break logic
            if (currentController != null && currentController.currentToolInUse != null)
            {
                // Perform stopping procedure
                repairProfile.OnInteractionStopped(currentController.currentToolInUse.tool);

                // How special when its hotair (because we assume that resistors are only parts damanged by it)
                if ((controller as WorkbenchTable).currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.HotAir && TypeOfPart == WorkbenchEnums.PartType.Resistor1 && currentController.currentToolInUse != null)
                {
                    currentController.currentToolInUse.tool.ActivateUsingEffects(false);
                }

                // Now current controller might be null, so we going to use the controller instead
                if ((controller as WorkbenchTable).currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.Soldering)
                {
                    currentController.currentToolInUse.tool.ActivateUsingEffects(false);
                }
            }
        }

        /// <summary>
        /// GrabbedPart is set before the base grab runs.
        /// </summary>
        public override void OnGrab(BaseTable controller)
        {
            // Save current controller and cache all required things
            currentController.currentVariant.GrabbedPart = this;

            base.OnGrab(controller);
        }

        public void OnSwitchWithDummy()
        {
            objectShadow.SetActive(true);
            partMesh.material = repairedMaterial;
        }


        /// <summary>
        /// A part holding a dummy returns to the dummy's place. Any other part goes through
        /// PutPartAway.
        /// </summary>
        public override void OnReject(BaseTable controller)
        {
            base.OnReject(controller);

            // Missing part required that (since it uses shadow mechnaic)
            if (switchedPart != null)
            {
                ReturnPartToPutAwayState();
            }
            else
            {
                // Reject by placing it back to the workbench
                PutPartAway();
            }

            // Checkup if opened by accident
            if (currentController.currentVariant != null) currentController.currentVariant.GrabbedPart = null;
        }

        public override void UpdateRoot()
        {
            base.UpdateRoot();
        }

        /// <summary>
        /// A part with a dummy snaps into place only when dropped within 0.03 units of its shadow.
        /// The free-hand check runs first, with the position where it was dropped.
        /// </summary>
        public void FitPartInProperSpot(WorkbenchTable controller)
        {
            // This part requires dummy object
            if (switchedPart != null && Vector3.Distance(transform.position, objectShadow.transform.position) < 0.03f)
            {
                // Apply position dependend logic for repair
                repairProfile.OnFreeHandInteraction(transform);

                // Restore vanxctriable
                transform.position = objectShadow.transform.position;
                // The part takes its final pose from the shadow, which stayed at the original
                // slot.
                transform.rotation = objectShadow.transform.rotation;

                // Deactive shadow
                objectShadow.SetActive(false);
                objectShadow.StopIndication();

                // Restore it to its parent
                transform.parent = previousParent;
                interactable.canInteract = true;

                // Return dummy to its initial position (because it might be broken)
                switchedPart.ResetPosition();
                // The dummy is reset before the reference is cleared, because afterwards it can no
                // longer be reached.
                switchedPart = null;

                // Inform variant that the part is removed
                currentController.currentVariant.ShowShadows();

                // Remove grabbed item from the scene
                controller.grabController.currentGrabbedObject = null;
                // The grab state is released here directly, not through GrabItem's counterpart.
                controller.grabController.isGrabbed = false;

                // Restore default layer
                gameObject.layer = Values.LayerValue.DEFAULT;
                // partPutAway is cleared only on a successful fit.
                partPutAway = false;
            }
        }

        /// <summary>
        /// Callers must ensure switchedPart is non-null. It is read and then cleared here.
        /// </summary>
        public void ReturnPartToPutAwayState()
        {
            // Return to its original position (before it was grabbed)
            transform.position = switchedPart.transform.position;

            // Deactive shadow
            objectShadow.StopIndication();

            // Reset for now the dummy part (later we can make them follow a path to indicate that it belong to another broken part)
            // For now we just reset it
            switchedPart.ResetPosition();
            switchedPart = null;

            // Make shadows for missing part appear again
            if (currentController.currentVariant != null) currentController.currentVariant.ShowShadows();

            // Restore broken mesh material
            partMesh.material = BrokenMaterial;

            // Signal that the part is now wrong
            partPutAway = true;
        }

        /// <summary>
        /// Healthy parts snap back to the shadow's pose and the saved scale. Broken parts go to the
        /// world origin and are flagged. BreakPart sets isBroken first, so a missing part always
        /// takes the broken path.
        /// </summary>
        public void PutPartAway()
        {
            // For normal parts just activate their shadows
            if (!isBroken)
            {
                // Mark that controller is currently reciving some part put away event
                currentController.StartCoroutine(currentController.WrongPlace());

                // Mark part as at root position(assuming it was misplaced)
                isAtRootPos = true;

                // Place the part in its assigned place (for the variant)
                currentController.RemovePartFromRelocated(this);
                interactable.canInteract = true;

                // Reactivate this object and its shadow
                // Activate the shadow object
                objectShadow.SetActive(false);
                objectShadow.StopIndication();
                // This undoes the reparenting done when the part was removed: shadow under the
                // grandparent, part under its original parent.
                objectShadow.transform.parent = previousParent.parent;
                transform.parent = previousParent;

                // Extract saved transfrom from the shadow and assign to object
                transform.position = objectShadow.transform.position;
                transform.rotation = objectShadow.transform.rotation;
                // This restores the scale captured in Start.
                transform.localScale = baselocalScale;
            }
            else
            {
                // Check how we have been put away
                partPutAway = true;

                transform.position = Vector3.zero;
            }
        }

        /// <summary>
        /// currentRecipe is null between stages, so spot reports arriving then are ignored.
        /// </summary>
        public void OnSpotFinished()
        {
            // Check if its now can pass the current stage of repairing
            if (repairProfile.currentRecipe != null && spotController != null)
            {
                // The recipe gets the spot controller's IsFinished result; the part does not
                // decide completion itself.
                repairProfile.currentRecipe.UpdateTool(spotController.IsFinished());
            }
        }


        public void StartIndication()
        {
            if (objectShadow == null) return;

            objectShadow.StartIndication();
        }
    }
}
