/*
 * Runs a water electrolysis station in two timed stages, both advanced by Update. First
 * TryToRefill drains water phials into a tank, and ProceedRefill animates this over
 * refillDuration. Then StartReaction needs exactly two empty phials in place and a full tank. It
 * turns those two phials into oxygen and hydrogen and locks them. ProceedElectrolysis ramps their
 * bubble emission over the UI's duration and then hands the result to ChemlabTable. Init must run
 * first, because it creates the list of phials being drained.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UltimateSurvival;
using UnityEngine.UI;
using DG.Tweening;

namespace WBench
{
    public class ElectrolysisStationChemlab : BaseStationFunctionality
    {
        [SerializeField]        
        UIElectrolysisChemlab uIElectrolysis;
        [SerializeField]
        List<HolderSpot> waterSpots;
        [SerializeField]
        List<HolderSpot> emptyPhialsSpots;
        [SerializeField]
        List<ParticleSystem> bubblesParticles;

        public UIElectrolysisChemlab UIElectrolysis=> uIElectrolysis;
        List<HolderSpot> WaterSpots => waterSpots;
        public List<HolderSpot> EmptyPhialsSpots => emptyPhialsSpots;
        public List<ParticleSystem> BubbleParticles => bubblesParticles;

        public ChemlabTable controller;

        PhialChemlab oxygenPhial;
        PhialChemlab hydrogenPhial;

        ParticleSystem.EmissionModule oxygenEmission;
        ParticleSystem.EmissionModule hydrogenEmission;

        [SerializeField]
        GameObject waterLevel;
        public GameObject WaterLevel => waterLevel;

        /// <summary>
        /// Holds the phials being drained in the current refill. The list is cleared when the
        /// refill ends.
        /// </summary>
        List<PhialChemlab> phialsWithWater;

        public float refillDuration = 10f;
        /// <summary>
        /// currentWaterScale is the tank's z scale when a refill starts. targetWaterScale is where
        /// that refill ends.
        /// </summary>
        public float currentWaterScale;
        public float targetWaterScale;

        float startRefillTime;

        public float waterScaleLimit = 0.7f;
        /// <summary>
        /// The tank counts as full only when currentPhialsReplenished equals this number exactly.
        /// </summary>
        public int requiredPhialsOfWater;
        public int currentPhialsReplenished;
                

        bool duringRefill;
        bool duringReaction;

        float startTime;
        int gasRatesOverTime;
        
        public override void Init(BaseInteractableWorkbench interactable)
        {
            base.Init(interactable);
            uIElectrolysis.Init(this);
            currentPhialsReplenished = 0;
            targetWaterScale = 0;
            // The tank starts visually almost empty.
            waterLevel.transform.localScale = new Vector3(1, 1, 0.001f);
            phialsWithWater = new List<PhialChemlab>();
        }

        public override void OnInteraction(ChemlabTable controller)
        {            
            base.OnInteraction(controller);
        }

        private void Update()
        {
            ProceedElectrolysis();
            ProceedRefill();
        }

        public void StartReaction()
        {
            if(ArePhialsAtPlace() == false || IsTankFilled() == false)
            {
                Debug.Log("Not good");
                uIElectrolysis.ShowErrorView(Language.Get(KeyTranslation.WrongPhialsSetting));
                return;
            }
            uIElectrolysis.ShowProgressView();
            PlayBubbleParticles();
            duringReaction = true;
            // The station stays locked until OnElectrolysisProcessEnded unlocks it.
            interactable.canInteract = false;            
            startTime = Time.time;
            // FillEmptyPhials always reads spots 0 and 1 of emptyPhialsSpots.
            FillEmptyPhials();
        }


        public void ProceedElectrolysis()
        {
            if (duringReaction)
            {
                // Gives the fraction of the reaction elapsed. For example, with a duration of 5 s
                // and 2.5 s gone it is 0.5, so both emission rates are Lerp(0, 30, 0.5) = 15. Lerp
                // clamps, so the rates stop at 30.
                float timeValue = (Time.time - startTime) / uIElectrolysis.duration;
                uIElectrolysis.UpdateProgressUI(timeValue);
                oxygenEmission.rateOverTime = Mathf.Lerp(0f, 30f, timeValue);
                hydrogenEmission.rateOverTime = Mathf.Lerp(0f, 30f, timeValue);
                if (timeValue >= 1)
                {
                    duringReaction = false;
                    uIElectrolysis.ShowInfoView();
                    StopBubbleParticles();
                    OnElectrolysisProcessEnded();                    
                }
            }
        }

        public void ProceedRefill()
        {
            if (duringRefill)
            {
                // The drained phials' shader fill falls from 0.7 to 0 while the tank's z scale
                // moves from currentWaterScale toward targetWaterScale.
                float timeValue = (Time.time - startRefillTime) / refillDuration;
                uIElectrolysis.UpdateProgressUI(timeValue);

                foreach (PhialChemlab p in phialsWithWater)
                {
                    p.testRenderer.material.SetFloat("_Fill", Mathf.Lerp(0.7f, 0, timeValue));
                }

                Vector3 tempWaterScale = waterLevel.transform.localScale;
                tempWaterScale.z = Mathfx.Sinerp(currentWaterScale, targetWaterScale, timeValue);
                waterLevel.transform.localScale = tempWaterScale;

                if (timeValue >= 1)
                {
                    duringRefill = false;
                    uIElectrolysis.ShowMenuView();
                    // When the refill finishes, each drained phial becomes Empty content and can
                    // be grabbed again.
                    foreach (PhialChemlab p in phialsWithWater)
                    {
                        p.SetPhialContent(controller.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty), false);
                        p.MakeInteractable(true);
                    }
                    // Stores the final scale so the next refill starts from the current water
                    // level.
                    currentWaterScale = waterLevel.transform.localScale.z;
                    phialsWithWater.Clear();
                }
            }
        }
        

        public bool IsTankFilled()
        {
            if(currentPhialsReplenished != requiredPhialsOfWater)
            {
                return false;
            }
            return true;
        }

        public bool ArePhialsAtPlace()
        {
            int phialsCount = 0;
            // A spot counts only if it is occupied, its phial is Empty and that phial can be
            // interacted with. A phial locked by another process does not count.
            foreach (HolderSpot h in emptyPhialsSpots)
            {
                if (h.isOccupied == false || h.currentPhial.currentPhialData.SubstanceType != ChemlabEnums.TypeOfSubstance.Empty || h.currentPhial.interactable.canInteract == false)
                    continue;
                phialsCount++;
            }

            // Exactly two qualifying spots are required, so one or three both fail.
            if(phialsCount != 2)
            {
                return false;
            }
            return true;
        }

        public void PlayBubbleParticles()
        {
            foreach(ParticleSystem p in bubblesParticles)
            {
                p.Play();
            }
        }

        public void StopBubbleParticles()
        {
            foreach (ParticleSystem p in bubblesParticles)
            {
                p.Stop();
            }
        }

        public void FillEmptyPhials()
        {
            // Spot 0 always becomes oxygen and spot 1 always becomes hydrogen.
            oxygenPhial = emptyPhialsSpots[0].currentPhial;
            hydrogenPhial = emptyPhialsSpots[1].currentPhial;

            oxygenPhial.SetPhialContent(controller.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Oxygen), false);
            hydrogenPhial.SetPhialContent(controller.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Hydrogen), false);

            // Unity emission modules act on the particle system itself, so the copies stored here
            // still drive each phial's bubbles.
            hydrogenEmission = hydrogenPhial.BubbleParticles.emission;
            oxygenEmission = oxygenPhial.BubbleParticles.emission;

            // The rates start at zero so that ProceedElectrolysis can ramp them up.
            hydrogenEmission.rateOverTime = 0f;
            oxygenEmission.rateOverTime = 0f;

            // SetPhialContent makes the phials interactable, so they are locked again after it
            // runs. This keeps them from being taken during the reaction.
            oxygenPhial.MakeInteractable(false);
            hydrogenPhial.MakeInteractable(false);            
        }

        public void OnElectrolysisProcessEnded()
        {
            oxygenPhial.MakeInteractable(true);
            hydrogenPhial.MakeInteractable(true);
            interactable.canInteract = true;
            controller.ReactionFinish(ChemlabTable.ReactionType.Electrolysis);
        }
        
        public void TryToRefill()
        {
            if (currentPhialsReplenished == requiredPhialsOfWater)
            {
                uIElectrolysis.ShowErrorView(Language.Get(KeyTranslation.WaterTankIsFull));
                return;
            }

            int phialCheck = 0;
            foreach(HolderSpot h in waterSpots)
            {
                // Each occupied spot holding Water adds one phial until the required count is
                // reached. For example, with 3 required, 1 already done and three water phials
                // present, only two are taken.
                if(h.isOccupied == true && h.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Water && currentPhialsReplenished < requiredPhialsOfWater)
                {
                    phialCheck++;
                    phialsWithWater.Add(h.currentPhial);
                    h.currentPhial.MakeInteractable(false);
                    currentPhialsReplenished++;
                }
            }
            
            
            if(phialCheck > 0)
            {
                duringRefill = true;
                startRefillTime = Time.time;
                uIElectrolysis.StartRefill();
                // The tank scale is in proportion to the phials poured so far. For example, with
                // waterScaleLimit 0.7, 4 required and 2 replenished, the target is 0.35.
                targetWaterScale = (waterScaleLimit/requiredPhialsOfWater) * currentPhialsReplenished;
            }
            else
            {
                uIElectrolysis.ShowErrorView(Language.Get(KeyTranslation.ThereAreNoPhialsToRefill));
            }
        }
    }

}
