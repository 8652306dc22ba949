/*
 * Runs the alcohol reaction. SpecifySpots selects input phials holding sugared water and empty
 * output phials, pairs them by index after trimming the longer list, and starts the timer.
 * UpdateReaction, which the station calls each frame, then drains the input fill and raises the
 * output fill over the station's processDuration. When it finishes, the inputs become empty, the
 * outputs hold AlcoholSemiProduct, interaction returns and the table is told. Init must run first
 * so the lists exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static WBench.WorkbenchEnums;

namespace WBench
{
	[Serializable]
	public class SabatierAlcoholProcess
	{
		/// <summary>
		/// Both lists are read with the same index in SpecifySpots, so outputSpots needs at least
		/// as many entries as inputSpots.
		/// </summary>
		public List<HolderSpot> inputSpots;
		public List<HolderSpot> outputSpots;
		/// <summary>
		/// Filled in the same order as the used spots, so renderer i of the inputs is paired with
		/// renderer i of the outputs.
		/// </summary>
		private List<Renderer> inputPhialsRenderers;
		private List<Renderer> outputPhialsRenderers;
		private List<HolderSpot> currentUsedInputSpot;
		private List<HolderSpot> currentUsedOutputSpot;
		private SabatierStationChemlab controller;
		// Whether the reaction has already been started.
		private bool duringProcess;
		private float startTime;
		
		public void Init(SabatierStationChemlab controller)
		{
			this.controller = controller;
			currentUsedInputSpot = new List<HolderSpot>();
			currentUsedOutputSpot = new List<HolderSpot>();
			inputPhialsRenderers = new List<Renderer>();
			outputPhialsRenderers = new List<Renderer>();
		}

		public void UpdateReaction()
		{
			if (duringProcess)
			{
				ProcessReaction();
			}
		}

		/// <summary>
		/// Returns false when either side has no eligible phial. In that case the lists are cleared
		/// but no reaction starts.
		/// </summary>
		public bool SpecifySpots()
		{
			// Cleaning up first.
			currentUsedInputSpot.Clear();
			currentUsedOutputSpot.Clear();
			inputPhialsRenderers.Clear();
			outputPhialsRenderers.Clear();
			
			// If phial exists and it is an input or an output means that it could be used.
			for (int i = 0; i < inputSpots.Count; i++)
			{
				if (inputSpots[i].currentPhial != null)
				{
					if (inputSpots[i].currentPhial.currentPhialData.SubstanceType ==
					    ChemlabEnums.TypeOfSubstance.SugaredWater &&
					    inputSpots[i].currentPhial.interactable.canInteract)
					{
						currentUsedInputSpot.Add(inputSpots[i]);
					}
				}

				if (outputSpots[i].currentPhial != null)
				{
					if (outputSpots[i].currentPhial.currentPhialData.SubstanceType ==
					    ChemlabEnums.TypeOfSubstance.Empty &&
					    outputSpots[i].currentPhial.interactable.canInteract)
					{
						currentUsedOutputSpot.Add(outputSpots[i]);
					}
				}
			}

			// At least one input and output must contain substances.
			if (currentUsedOutputSpot.Count == 0 || currentUsedInputSpot.Count == 0)
			{
				return false;
			}

			// Firstly, the number of inputs and outputs must coincide.
			if (currentUsedInputSpot.Count != currentUsedOutputSpot.Count)
			{
				// And the smallest quantity should be taken.
				if (currentUsedOutputSpot.Count > currentUsedInputSpot.Count)
				{
					currentUsedOutputSpot.RemoveRange(currentUsedInputSpot.Count,
						currentUsedOutputSpot.Count - currentUsedInputSpot.Count);
				}
				else
				{
					currentUsedInputSpot.RemoveRange(currentUsedOutputSpot.Count,
						currentUsedInputSpot.Count - currentUsedOutputSpot.Count);
				}
			}

			// To draw up the effect of the reaction we would put alcoholSemiProduct in outputs.
			foreach (var spot in currentUsedOutputSpot)
			{
				spot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
					c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.AlcoholSemiProduct), true);
			}

			for (int i = 0; i < currentUsedInputSpot.Count; i++)
			{
				inputPhialsRenderers.Add(currentUsedInputSpot[i].currentPhial.testRenderer);
				outputPhialsRenderers.Add(currentUsedOutputSpot[i].currentPhial.testRenderer);
			}
			
			// To start our functionality in the main controller class.
			startTime = Time.time;
			duringProcess = true;
			MakeInteractable(false);
			controller.UISabatier.ShowProgressView();
			
			return true;
		}

		public void ProcessReaction()
		{
			if (duringProcess)
			{
				// With processDuration 10 and 5 seconds elapsed, t is 0.5, and both fills are
				// eased between 0.8 and 0 by Sinerp.
				float timePassed = Time.time - startTime;
				float t = timePassed / controller.processDuration;
				
				foreach (var x in inputPhialsRenderers)
				{
					x.material.SetFloat("_Fill", Mathfx.Sinerp(0.8f, 0f, t));
				}

				foreach (var x in outputPhialsRenderers)
				{
					x.material.SetFloat("_Fill", Mathfx.Sinerp(0f, 0.8f, t));
				}

				controller.UISabatier.UpdateProgressView(t);
				// The block runs once, because duringProcess is cleared first.
				if (t >= 1f)
				{
					duringProcess = false;
					SetPhialsContent();
					MakeInteractable(true);
					controller.UISabatier.ShowInfo(Language.Get(KeyTranslation.Success), true);
					controller.controller.ReactionFinish(ChemlabTable.ReactionType.Alcohol);
				}
			}
		}

		/// <summary>
		/// Inputs are set to Empty, and outputs are set to AlcoholSemiProduct again in the same way
		/// as at the start.
		/// </summary>
		public void SetPhialsContent()
		{
			foreach (var spot in currentUsedInputSpot)
			{
				spot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
					c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Empty));
			}

			foreach (var spot in currentUsedOutputSpot)
			{
				spot.currentPhial.SetPhialContent(controller.controller.dataStorage.AvaliableProductsData.Find(
					c => c.SubstanceType == ChemlabEnums.TypeOfSubstance.AlcoholSemiProduct), true);
			}
		}
		
		/// <summary>
		/// Toggles every used phial and the station together, so nothing can be picked up
		/// mid-reaction.
		/// </summary>
		public void MakeInteractable(bool isActive)
		{
			foreach (var spot in currentUsedInputSpot)
			{
				spot.currentPhial.MakeInteractable(isActive);
			}
			
			foreach (var spot in currentUsedOutputSpot)
			{
				spot.currentPhial.MakeInteractable(isActive);
			}

			controller.interactable.canInteract = isActive;
		}
	}
}
