/*
 * Handles the big phial: taking it off a stand, keeping the list of crushed ingredients in it, and
 * running a timed water-pouring sequence. OnInteract grabs the phial through the table's grab
 * controller and then calls CheckPourWaterCondition. That check starts TryPourWater only if the
 * held object is a water phial, the big phial has some fill and no shredder station is linked.
 * TryPourWater drops the water phial from the hand, blocks new grabs and starts a position blend.
 * Update then steps through the RelocatePhial, PourWater and FinishingPouring stages, and
 * OnBlendFinished moves RelocatePhial on to PourWater. The last stage restores interaction, gives
 * the emptied water phial back to the hand and sets moistured.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
    public class BigPhialChemlab : BaseLeftable, Utils.IMKBlend
    {
        #region Fields

        public BigPhialInteractableChemlab interactable;

        public List<ChemlabEnums.CrushableType> currentContent;

        private ChemlabTable controller;

        #endregion

        #region Methods

        public void OnInteract(BaseTable controller)
        {
            if (!interactable.canInteract)
                return;

            // The table is cached only on the first call, so later calls keep using the first
            // ChemlabTable.
            if (this.controller == null)
                this.controller = controller as ChemlabTable;

            // The grab happens only when the hand is empty and grabbing is allowed.
            if (!this.controller.grabController.isGrabbed && this.controller.grabController.canGrab)
            {
                this.controller.grabController.GrabItem(interactable);

                // A non-null spotHolder means the phial is still sitting on a stand.
                if (spotHolder != null)
                    OnTakenFromStand();
            }

            // Runs whether or not the grab above happened.
            CheckPourWaterCondition();
        }

        /// <summary>
        /// Frees the stand spot and clears spotHolder so later grabs skip this step. It then
        /// re-enables grabbing and calls GrabItem again. GrabItem returns early if status is not
        /// Free or something is already held.
        /// </summary>
        public override void OnTakenFromStand()
        {
            base.OnTakenFromStand();

            spotHolder.TakeItemFromSpot();
            spotHolder = null;
            controller.grabController.canGrab = true;
            controller.grabController.GrabItem(interactable);
        }

        /// <summary>
        /// Creates the list on first use. Duplicates are kept, so crushing the same ingredient
        /// twice adds two entries.
        /// </summary>
        public void AddIngredient(ChemlabEnums.CrushableType substance)
        {
            if (currentContent == null)
                currentContent = new List<ChemlabEnums.CrushableType>();
            currentContent.Add(substance);
        }

        #region Pouring water methods

        public Transform pourWaterPosition;

        private PhialChemlab waterPhial;

        private Utils.MKPositionBlender posBlender;

        public Renderer waterStreamRenderer;

        public bool moistured, isMixed;

        /// <summary>
        /// Used as the length of the relocation blend and of each of the two stream stages.
        /// </summary>
        private float pouringDuration = 1f;

        /// <summary>
        /// Toggles interaction and hover outlines. The current outline is always switched off and
        /// the water phial is always blocked. OnRaycastExit then drops any hover state.
        /// </summary>
        public void MakeInteractable(bool isActive)
        {
            interactable.canInteract = isActive;
            interactable.createOutlineAtHit = isActive;
            interactable.outline.enabled = false;

            if (waterPhial != null)
                waterPhial.interactable.canInteract = false;

            interactable.OnRaycastExit();
        }

        public void CheckPourWaterCondition()
        {
            if(controller.grabController.currentGrabbedObject != null)
            {
                var ph = controller.grabController.currentGrabbedObject as PhialInteractableChemlab;

                // The combined fill must be above zero. For example, _FillA 0 and _FillB 0.2
                // passes.
                if( ph != null && interactable.fillAValue + interactable.fillBValue > 0f
                    && ph.CurrentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Water
                    && interactable.shredderStation == null)
                {
                    TryPourWater(ph.CurrentPhial);
                }
            }
        }

        public void TryPourWater(PhialChemlab phial)
        {
            // Created once and reused for every pour. Init receives this object, which implements
            // IMKBlend.
            if (posBlender == null)
            {
                posBlender = new Utils.MKPositionBlender();
                posBlender.Init(this);
            }

            // Pouring only happens once. A moistured phial ignores further water.
            if (!moistured)
            {
                waterPhial = phial;
                // LeftItem sets status to Free. Status is then forced to Grabbed, so GrabItem,
                // which needs Free, refuses new grabs during the animation. UpdatePosition moves
                // nothing, because nothing is held.
                controller.grabController.LeftItem();
                controller.grabController.status = ChemlabEnums.GrabReadinessStatus.Grabbed;
                MakeInteractable(false);
                currentStage = WaterStage.RelocatePhial;
                processAnimation = true;
                // Blends the water phial's transform from its current position and rotation to
                // pourWaterPosition over pouringDuration.
                posBlender.InitializeProcess(waterPhial.transform.position,
                                             pourWaterPosition.position,
                                             waterPhial.transform.rotation,
                                             pourWaterPosition.transform.rotation,
                                             pouringDuration,
                                             waterPhial.transform);
            }
        }

        #endregion

        #region Animation handling

        public enum WaterStage
        {
            RelocatePhial,
            PourWater,
            FinishingPouring
        }

        private WaterStage currentStage;

        private bool processAnimation;

        private float waterStartTime;

        /// <summary>
        /// Processing animation
        /// </summary>
        private void Update()
        {
            // Idle until TryPourWater sets processAnimation.
            if (!processAnimation)
                return;

            switch (currentStage)
            {
                case WaterStage.PourWater:

                    AnimateWaterStream();

                    break;
                case WaterStage.RelocatePhial:

                    // During RelocatePhial the blender advances the water phial's move each frame.
                    posBlender.RotateAndMoveSinerp();

                    break;
                case WaterStage.FinishingPouring:

                    AnimateFinishPouring();

                    break;
            }

        }

        /// <summary>
        /// move fluid out of phial and phial icon
        /// </summary>
        public void AnimateWaterStream()
        {
            // Time since the stage started, in pouring durations. With a duration of 1, half a
            // second gives 0.5, and the liquid colour is then halfway between yellow and the
            // darkened yellow.
            float normalizedTime = (Time.time - waterStartTime) / pouringDuration;

            waterStreamRenderer.material.SetFloat("_FillBottom", Mathfx.Lerp(0.3f, 1f, normalizedTime));
            waterPhial.testRenderer.material.SetFloat("_Fill", Mathfx.Lerp(0.8f, 0f, normalizedTime));
            interactable.fillingMaterial.SetColor("_ColorA", Color.Lerp(Color.yellow, Color.Lerp(Color.yellow, Color.black, 0.35f), normalizedTime));

            // The clock is restarted so the finishing stage also measures from zero.
            if (normalizedTime >= 1f)
            {
                currentStage = WaterStage.FinishingPouring;
                waterStartTime = Time.time;
            }
        }

        /// <summary>
        /// finishing water pouring low the water out
        /// </summary>
        public void AnimateFinishPouring()
        {
            float normalizedTime = (Time.time - waterStartTime) / pouringDuration;
            waterStreamRenderer.material.SetFloat("_Fill", Mathfx.Lerp(0.7f, 0.3f, normalizedTime));
            if (normalizedTime >= 1f)
            {
                // Status must be Free before GrabItem, which rejects any other status, so the
                // water phial can return to the hand.
                MakeInteractable(true);
                controller.grabController.status = ChemlabEnums.GrabReadinessStatus.Free;
                controller.grabController.GrabItem(waterPhial.interactable);
                // The water phial gets the Empty entry from the stored product list. List.Find
                // yields null if no entry has that type.
                waterPhial.SetPhialContent(controller.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty), false);
                interactable.ChangeDescription("Alcohol semi-product");
                processAnimation = false;
                // Setting moistured blocks another pour and lets ContainsAlcoholSubstance pass.
                moistured = true;
            }
        }

        /// <summary>
        /// from milestone to milestone
        /// </summary>
        public void OnBlendFinished()
        {
            // Only a blend that ends during RelocatePhial starts the stream. Calls at other stages
            // do nothing.
            if (currentStage == WaterStage.RelocatePhial)
            {
                waterStartTime = Time.time;
                currentStage = WaterStage.PourWater;
            }
        }

        #endregion

        #endregion
    }
}
