/*
 * Runs a burner that turns an AlcoholSemiProduct phial into Alcohol in an empty phial. Interacting
 * toggles burning, but it only turns on when both phials are correct. While burning, Update
 * derives a temperature from the ArmRegulationChemlab arm, shows it, and waits for the temperature
 * to match the target for 2 seconds. Then it sets the result phial to Alcohol and animates the
 * fill moving from the burn phial over duration × 40 seconds. After that it empties the burn phial
 * and turns burning off. Init must run before Update, because it caches the particle module and
 * the target temperature.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class PhialBurnerChemlab : BaseStationFunctionality
    {
        public HolderSpot burnPhialSpot;
        public HolderSpot resultPhialSpot;

        Renderer burnPhialRenderer;
        Renderer resultPhialRenderer;

        public ParticleSystem burningParticles;
        public ArmRegulationChemlab burnerArm;

        public UIBurnerChemlab uiBurner;

        public Transform armIdlePos;
        public Transform armBurningPos;

        ParticleSystem.MainModule burningParticlesMain;


        public ChemlabTable currentController;

        enum BurningStage { Idle, Burning}        
        float targetTemperature;

        /// <summary>
        /// Seconds spent at the target temperature while waiting to start production.
        /// </summary>
        float properTemperatureCounter;
        float startTime;
        public float duration;

        float armPosition => burnerArm.transform.localPosition.z;

        bool proceedBurn;
        /// <summary>
        /// The postpone flag means the temperature is at target and the 2-second wait is running.
        /// The alcohol flag means the transfer has started.
        /// </summary>
        bool proceedAlcoholProduction;
        bool proceedPosponeProduction;

        public override void Init(BaseInteractableWorkbench interactable)
        {
            base.Init(interactable);
            burningParticlesMain = burningParticles.main;
            targetTemperature = Values.ChemlabValues.BURNER_TARGET_TEMPERATURE;
        }
    
        public override void OnInteraction(ChemlabTable controller)
        {
            if (interactable.canInteract == false) return;
            base.OnInteraction(controller);
            TryBurn();
        }

        public void TryBurn()
        {
            // A second interaction while burning goes to the else branch, so the same action both
            // starts and stops the burner.
            if (ProperPhialsAtSpots() && !proceedBurn)
            {
                TurnBurningOn();
            }
            else
            {
                TurnBurningOff();
            }
        }

        public bool ProperPhialsAtSpots()
        {
            return (burnPhialSpot.currentPhial != null) &&
                (burnPhialSpot.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.AlcoholSemiProduct) &&
                (resultPhialSpot.currentPhial != null) &&
                (resultPhialSpot.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty);
        }

        public void TurnBurningOff()
        {
            burningParticles.Stop();
            proceedBurn = false;
            MakeInteractable(true);
            uiBurner.gameObject.SetActive(false);            
        }

        public void TurnBurningOn()
        {
            burningParticles.Play();
            proceedBurn = true;
            startTime = Time.time;
            // The phials are locked, but the station itself stays interactable and outlined so the
            // player can still turn it off.
            MakeInteractable(false);
            interactable.canInteract = true;
            interactable.createOutlineAtHit = true;
            uiBurner.gameObject.SetActive(true);
            burnPhialRenderer = burnPhialSpot.currentPhial.testRenderer;
            resultPhialRenderer = resultPhialSpot.currentPhial.testRenderer;
            
        }

        

        private void Update()
        {            
            if (proceedBurn == false) { return; }

            uiBurner.UpdateTemperature(CalculateTemperature());
            uiBurner.DetermineIndicators(CalculateTemperature(), targetTemperature);
            CheckPostponeCondition(CalculateTemperature());
            if (proceedAlcoholProduction)
            {
                ProceedCreateAlcohol();
            }
        }

        public void CheckPostponeCondition(int currentTemperature)
        {
            if (proceedAlcoholProduction) return;
            // The temperature is an integer, so this is effectively an exact match with the
            // target.
            if(Mathf.Approximately(currentTemperature,targetTemperature) && proceedPosponeProduction == false)
            {
                proceedPosponeProduction = true;
                uiBurner.ShowPostponeView();
                properTemperatureCounter = 0;
            }
            else if (!Mathf.Approximately(currentTemperature, targetTemperature) && proceedPosponeProduction)
            {
                proceedPosponeProduction = false;
                uiBurner.HideViews();
                properTemperatureCounter = 0;
            }

            // The counter grows on every frame, but it is reset to zero whenever waiting starts or
            // stops, so only time spent waiting at target counts.
            properTemperatureCounter += Time.deltaTime;
            if (properTemperatureCounter >= 2f && proceedPosponeProduction)
            {
                proceedPosponeProduction = false;
                // Resets the start time so that the transfer animation is timed from this point.
                startTime = Time.time;
                proceedAlcoholProduction = true;

                // The content is set with filled false, so the fill starts at 0 and
                // ProceedCreateAlcohol animates it.
                resultPhialSpot.currentPhial.SetPhialContent(currentController.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Alcohol), false);
                uiBurner.ShowProgressView();
                properTemperatureCounter = 0;
                MakeInteractable(false);                
            }
        }        

        public int CalculateTemperature()
        {
            // The arm at minZ gives 100 and at maxZ gives 40. For example, z = 0.3785 is halfway,
            // which gives 70. Lerp clamps outside this range.
            float newTemperature = Mathf.Lerp(100f, 40f, (armPosition - burnerArm.GetMinZ()) / (burnerArm.GetMaxZ() - burnerArm.GetMinZ()));

            // The cast truncates, so 69.9 becomes 69.
            return (int)newTemperature;
        }

        public void ProceedBurning()
        {
            if (proceedBurn)
            {
                float timeValue = (Time.time - startTime) / duration;                
                // The flame's start size follows the elapsed fraction but is capped at 0.15.
                burningParticlesMain.startSize = Mathf.Clamp(timeValue,0f,0.15f);

                if (timeValue >= 1)
                {
                    proceedBurn = false;
                }
            }
        }

        public void ProceedCreateAlcohol()
        {
            if (proceedAlcoholProduction)
            {
                // The transfer takes 40 times duration. For example, a duration of 0.5 s gives 20
                // s.
                float timeValue = (Time.time - startTime) / (duration * 40f);
                resultPhialRenderer.material.SetFloat("_Fill", Mathfx.Sinerp(0f, 0.8f, timeValue));
                burnPhialRenderer.material.SetFloat("_Fill", Mathfx.Sinerp(0.8f, 0f, timeValue));
                uiBurner.UpdateProgressBar(timeValue);
                if (timeValue >= 1)
                {
                    proceedAlcoholProduction = false;
                    // Only once the transfer is complete is the burn phial emptied.
                    burnPhialSpot.currentPhial.SetPhialContent(currentController.dataStorage.AvaliableProductsData.Find(c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty), false);
                    MakeInteractable(true);
                    uiBurner.HideViews();
                    TurnBurningOff();        
                }
            }
        }

        public void MakeInteractable(bool isActive)
        { 
            if(burnPhialSpot.currentPhial != null)
                burnPhialSpot.currentPhial.MakeInteractable(isActive);
            if (resultPhialSpot.currentPhial != null)
                resultPhialSpot.currentPhial.MakeInteractable(isActive);
            // Turns the station's interaction and outline on or off together with both phials.
            interactable.canInteract = isActive;
            interactable.createOutlineAtHit = isActive;
        }
    }
}
