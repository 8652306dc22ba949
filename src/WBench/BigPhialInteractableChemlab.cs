/*
 * Interactable side of the big phial. Its fill levels are the _FillA and _FillB floats of the
 * renderer's second material. It passes interaction on to the BigPhialChemlab on the same object
 * and unlinks the phial from a shredder station or spot when it is taken. ContainsAlcoholSubstance
 * and ReduceSubstanceAmmount let other code test for the alcohol content and draw portions from
 * it, using up A before B.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class BigPhialInteractableChemlab : BaseInteractableWorkbench
    {
        #region Fields

        public Renderer bigPhialRenderer;

        [HideInInspector]
        public BigPhialChemlab bigPhial;

        [HideInInspector]
        public Material fillingMaterial 
        { 
            get 
            {
                // Each read goes through Renderer.materials, which in Unity returns this
                // renderer's own instanced materials.
                return bigPhialRenderer.materials[1];
            } 
        }

        public float fillAValue
        {
            get 
            {
                return fillingMaterial.GetFloat("_FillA");
            }
        }

        public float fillBValue
        {
            get
            {
                return fillingMaterial.GetFloat("_FillB");
            }
        }

        public BaseSpot currentTakenSpot;

        public ShredderStationChemlab shredderStation;

        private Transform rootPosition;

        private Vector3 rootStartPosition;

        public float reduceAmmount;

        #endregion

        #region Methods

        public override void Start()
        {
            base.Start();
            rootPosition = transform;
            rootStartPosition = transform.position;
            bigPhial = GetComponent<BigPhialChemlab>();
            // The portion size removed by each ReduceSubstanceAmmount call.
            reduceAmmount = Values.ChemlabValues.BIG_PHIAL_PORTION_SIZE;
        }

        /// <summary>
        /// interact
        /// </summary>
        /// <param name="controller"></param>
        public override void Interact(BaseTable controller)
        {
            // Whatever the hand holds is stopped before this phial handles the interaction.
            if ((this.controller as ChemlabTable).grabController.currentGrabbedObject != null)
                (controller as ChemlabTable).grabController.currentGrabbedObject.StopInteraction(controller);

            if (!canInteract)
                return;

            base.Interact(controller);

            // The shredder is notified and the link cleared before OnInteract, so
            // CheckPourWaterCondition then sees no shredder.
            if (shredderStation != null)
                shredderStation.OnBigPhialTaken();
            shredderStation = null;

            if (currentTakenSpot != null)
            {
                currentTakenSpot.currentHoldedItem = null;
                currentTakenSpot = null;
            }

            // Runs last, after the shredder and spot links are cleared.
            bigPhial.OnInteract(controller);
        }

        /// <summary>
        /// interaction ended
        /// </summary>
        /// <param name="controller"></param>
        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);

            (this.controller as ChemlabTable).grabController.LeftItem();
            // Snaps back to the position recorded in Start.
            transform.position = rootStartPosition;
        }

        public bool ContainsAlcoholSubstance()
        {
            // Needs water already poured, a potato among the ingredients and a combined fill of at
            // least 0.1. For example, _FillA 0.05 and _FillB 0.05 qualifies.
            return bigPhial.moistured && bigPhial.currentContent != null && bigPhial.currentContent.Contains(ChemlabEnums.CrushableType.Potato) && this.fillAValue + this.fillBValue >= 0.1f;
        }

        /// <summary>
        /// Takes one portion from A while A is above 0.1, then from B. Example: _FillA 0.5 with a
        /// portion of 0.2 becomes 0.3. Results are clamped to 0..1. Once both are 0.1 or less, the
        /// next call resets the description, moistured and the ingredient list instead.
        /// </summary>
        public void ReduceSubstanceAmmount()
        {
            if(fillAValue > 0.1f)
            {
                fillingMaterial.SetFloat("_FillA", Mathf.Clamp01(fillAValue - reduceAmmount));
            }
            else if (fillBValue > 0.1f)
            {
                fillingMaterial.SetFloat("_FillB", Mathf.Clamp01(fillBValue - reduceAmmount));
            }
            else
            {
                ChangeDescription("BigPhial");
                bigPhial.moistured = false;
                bigPhial.currentContent.Clear();
            }
        }

        public override void OnGrab()
        {
            base.OnGrab();
        }

        public override void OnRaycastHit()
        {
            base.OnRaycastHit();
        }

        public override void OnRaycastExit()
        {
            base.OnRaycastExit();
        }

        /// <summary>
        /// rejected
        /// </summary>
        /// <param name="controller"></param>
        public override void OnReject(BaseTable controller)
        {
            (controller as ChemlabTable).grabController.LeftItem();
            // Runs after the grab controller has already released the phial.
            base.OnReject(controller);
        }

        public override void OnPutOff(BaseTable controller)
        {
            base.OnPutOff(controller);
        }
        #endregion
    }
}
