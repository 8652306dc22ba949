/*
 * Holds one Sabatier set of four holder spots: water and carbon dioxide inputs, plus two empty
 * outputs for methane and oxygen. TryReaction checks that all four phials are present, settled and
 * hold the right substances, and reports failure to the station through OnPairFailed. On success
 * it caches the renderer and particle emission modules, writes the output contents at once, locks
 * the phials and records the start time. ProcessReaction, called each frame by the station,
 * animates fill and bubbles and empties both inputs when it completes.
 */
using System;
using UnityEngine;

namespace WBench
{
	[Serializable]
	public class SabatierReactionPairs
	{
		public HolderSpot inputWaterSpot;
		public HolderSpot inputDioxideSpot;
		public HolderSpot outputMethaneSpot;
		public HolderSpot outputOxygenSpot;
		/// <summary>
		/// Assigned at runtime in InitializeBeforeProcess from the water phial.
		/// </summary>
		[HideInInspector] public Renderer waterFluidRenderer;
		/// <summary>
		/// Unity emission modules are struct handles onto the particle system, so setting
		/// rateOverTime through a stored copy changes the live emission.
		/// </summary>
		public ParticleSystem.EmissionModule dioxideParticles;
		public ParticleSystem.EmissionModule methaneParticles;
		public ParticleSystem.EmissionModule oxideParticles;

		private SabatierStationChemlab controller;
		private bool duringProcess;
		private float startTime;
		
		public void Init(SabatierStationChemlab controller)
		{
			this.controller = controller;
			duringProcess = false;
		}

		/// <summary>
		/// A phial still in motion has interaction switched off, so it fails this check.
		/// </summary>
		private bool PhialsAtSpot()
		{
			return inputWaterSpot.currentPhial != null && inputDioxideSpot.currentPhial != null &&
			       outputMethaneSpot.currentPhial != null &&
			       outputOxygenSpot.currentPhial != null &&
			       inputWaterSpot.currentPhial.interactable.canInteract &&
			       inputDioxideSpot.currentPhial.interactable.canInteract &&
			       outputMethaneSpot.currentPhial.interactable.canInteract &&
			       outputOxygenSpot.currentPhial.interactable.canInteract;
		}

		private bool CorrectSubstances()
		{
			return PhialsAtSpot() && (
				inputWaterSpot.currentPhial.currentPhialData.SubstanceType ==
				ChemlabEnums.TypeOfSubstance.Water && inputDioxideSpot.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.CarboneDioxide &&
				outputMethaneSpot.currentPhial.currentPhialData.SubstanceType ==
				ChemlabEnums.TypeOfSubstance.Empty && outputOxygenSpot.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty
				);
		}

		public bool ReadyToReact()
		{
			return PhialsAtSpot() && CorrectSubstances();
		}

		/// <summary>
		/// InitializeBeforeProcess must run before ProcessReaction, which uses the cached renderer
		/// and emission modules.
		/// </summary>
		public void TryReaction()
		{
			if (!ReadyToReact())
			{
				controller.OnPairFailed();
				return;
			}
			
			duringProcess = true;
			InitializeBeforeProcess();
			ChangePhialsContent();
			MakeInteractable(false);
			startTime = Time.time;
		}

		public void ProcessReaction()
		{
			if (duringProcess)
			{
				float timePassed = Time.time - startTime;
				float t = timePassed / controller.processDuration;
				
				// At t 0.5 the water fill is Sinerp(0.8, 0, 0.5), carbon dioxide emits 15
				// particles per second, and methane and oxygen each emit 15.
				waterFluidRenderer.material.SetFloat("_Fill", Mathfx.Sinerp(0.8f, 0f, t));
				dioxideParticles.rateOverTime = Mathf.Lerp(30f, 0f, t);
				methaneParticles.rateOverTime = Mathf.Lerp(0f, 30f, t);
				oxideParticles.rateOverTime = Mathf.Lerp(0f, 30f, t);

				// Only the inputs change here; the outputs were given methane and oxygen when the
				// reaction started.
				if (t >= 1f)
				{
					inputWaterSpot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
						c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty));
					inputDioxideSpot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
						c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty));
					MakeInteractable(true);
					duringProcess = false;
				}
			}
		}

		private void ChangePhialsContent()
		{
			outputMethaneSpot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
				c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Methane));
			outputOxygenSpot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
				c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Oxygen));
		}
		
		private void MakeInteractable(bool isActive)
		{
			inputWaterSpot.currentPhial.MakeInteractable(isActive);
			inputDioxideSpot.currentPhial.MakeInteractable(isActive);
			outputMethaneSpot.currentPhial.MakeInteractable(isActive);
			outputOxygenSpot.currentPhial.MakeInteractable(isActive);

			controller.interactable.canInteract = isActive;
			controller.interactable.createOutlineAtHit = isActive;
		}

		private void InitializeBeforeProcess()
		{
			waterFluidRenderer = inputWaterSpot.currentPhial.testRenderer;
			dioxideParticles = inputDioxideSpot.currentPhial.BubbleParticles.emission;
			methaneParticles = outputMethaneSpot.currentPhial.BubbleParticles.emission;
			oxideParticles = outputOxygenSpot.currentPhial.BubbleParticles.emission;
		}
	}
}
