/*
 * Drives the chemistry lab tap station, which fills a phial with water or with carbon dioxide over
 * time. An interaction starts a fill when a spot holds an interactable phial containing water. The
 * station then locks its controls and animates shader values from Update until the fill completes.
 * The water fill steps through three timed stages tracked by progress. The CO2 fill runs as one
 * longer timed ramp. Both fills can run together, and each turns the station's controls back on
 * when it ends.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;
namespace WBench
{
	public class TapStationChemlab : BaseStationFunctionality, IHolder
	{
		/// <summary>
		/// The water fill goes Idle, PouringWater, FillingPhial, PhialAlmostFilled and back to
		/// Idle.
		/// </summary>
		public enum TapStationProgress
		{
			Idle,
			PouringWater,
			FillingPhial,
			PhialAlmostFilled
		}

		[SerializeField]
		private HolderSpot waterSpot;

		[SerializeField]
		private Renderer waterTapLight;

		/// <summary>
		/// Length in seconds of each water stage; the CO2 fill lasts twice this.
		/// </summary>
		private float duration = Values.ChemlabValues.TAP_REFILL_TIME;

		[SerializeField]
		private Renderer waterRenderer;

		[SerializeField]
		private HolderSpot dioxideSpot;

		[SerializeField]
		private Renderer dioxideTapLight;

		public TapStationProgress progress;

		private ChemlabTable controller;

		/// <summary>
		/// Cached from the phial's bubble particles when a CO2 fill starts, and read only while
		/// processFillDioxide is set.
		/// </summary>
		private ParticleSystem.EmissionModule dioxideEmission;

		/// <summary>
		/// Both flags are set by the Initialize methods and cleared when their fill completes;
		/// Update does nothing for a fill whose flag is false.
		/// </summary>
		public bool processFillWater;

		public bool processFillDioxide;

		/// <summary>
		/// Start time of the current water stage.
		/// </summary>
		private float startTime;

		/// <summary>
		/// Time.time at which the CO2 fill started; the whole CO2 ramp is measured from it.
		/// </summary>
		private float dioxideStartTime;

		public HolderSpot WaterSpot => waterSpot;

		public Renderer WaterTapLight => waterTapLight;

		public HolderSpot DioxideSpot => dioxideSpot;

		public Renderer DioxideTapLight => dioxideTapLight;

		public Renderer WaterRenderer => waterRenderer;

		public override void Init(BaseInteractableWorkbench interactable)
		{
			base.Init(interactable);
			waterSpot.listener = this;
			dioxideSpot.listener = this;
			progress = TapStationProgress.Idle;
		}

		/// <summary>
		/// Advances both fills each frame, so a water fill and a CO2 fill can progress at the same
		/// time.
		/// </summary>
		private void Update()
		{
			ProcessFillWithWater();
			ProcessFillWithCO2();
		}

		public void ProcessFillWithWater()
		{
			if (!processFillWater)
			{
				return;
			}
			// Idle falls to default and does nothing even when the flag is set.
			switch (progress)
			{
			default:
				return;
			case TapStationProgress.PouringWater:
				PouringWaterStage();
				return;
			case TapStationProgress.FillingPhial:
				FillingPhialStage();
				return;
			case TapStationProgress.PhialAlmostFilled:
				PhialAlmostFilledStage();
				return;
			}
		}

		public void ProcessFillWithCO2()
		{
			if (!processFillDioxide)
			{
				return;
			}
			// Mathf.Lerp clamps to the 0-1 range; for example, with a duration of 5 s, 4 s in
			// gives 0.4, so 12 particles per second and emission 0.2.
			float elapsedFraction = (Time.time - dioxideStartTime) / (duration * 2f);
			dioxideEmission.rateOverTime =Mathf.Lerp(0f, 30f, elapsedFraction);
			dioxideTapLight.material.SetFloat("_Emission", Mathf.Lerp(0f, 0.5f, elapsedFraction));
			if (elapsedFraction >= 1)
			{
				processFillDioxide = false;
				dioxideSpot.currentPhial.MakeInteractable(controller: true);
				dioxideTapLight.material.SetFloat("_Emission", 0f);
				// Controls come back only if no water fill is running, since the water fill turns
				// them on itself when it finishes.
				if (!processFillWater)
				{
					InteractableElementsActivation(activate: true);
				}
			}
		}

		public void InitializeWaterFill()
		{
			InteractableElementsActivation(activate: false);
			// Returns the phial to its base parent before filling.
			waterSpot.currentPhial.transform.parent = waterSpot.currentPhial.baseParent;
			// Looks up the water entry in the available products; the phial gets that data when
			// the fill starts, not at the end.
			waterSpot.currentPhial.SetPhialContent(controller.dataStorage.AvaliableProductsData.Find((PhialData c) => c.SubstanceType == ChemlabEnums.TypeOfSubstance.Water), false);
			waterSpot.currentPhial.MakeInteractable(controller: false);
			// The flag, start time and stage must all be set here, because Update reads them
			// starting with the next frame.
			processFillWater = true;
			startTime = Time.time;
			progress = TapStationProgress.PouringWater;
		}

		public void InitializeDioxideFill()
		{
			InteractableElementsActivation(activate: false);
			dioxideSpot.currentPhial.transform.parent = dioxideSpot.currentPhial.baseParent;
			dioxideSpot.currentPhial.SetPhialContent(controller.dataStorage.AvaliableProductsData.Find((PhialData c) => c.SubstanceType == ChemlabEnums.TypeOfSubstance.CarboneDioxide), false);
			dioxideSpot.currentPhial.MakeInteractable(controller: false);
			// Must be cached before processFillDioxide is set, because ProcessFillWithCO2 writes
			// the rate from the next frame on.
			dioxideEmission = dioxideSpot.currentPhial.BubbleParticles.emission;
			processFillDioxide = true;
			dioxideStartTime = Time.time;
		}

		public void InteractableElementsActivation(bool activate)
		{
			interactable.canInteract = activate;
			waterSpot.holderController.gameObject.SetActive(activate);
			dioxideSpot.holderController.gameObject.SetActive(activate);
			// Clears any hover state on the station after the controls change.
			interactable.OnRaycastExit();
		}

		public override void OnInteraction(ChemlabTable controller)
		{
			base.OnInteraction(controller);
			// Keeps the first table passed in; the Initialize methods need it to read the product
			// data.
			if (this.controller == null)
			{
				this.controller = controller;
			}
			// Each spot is checked on its own, so one interaction can start both fills.
			if (waterSpot.currentPhial != null && waterSpot.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Water && waterSpot.currentPhial.interactable.canInteract)
			{
				InitializeWaterFill();
			}
			// The dioxide spot also needs a phial that currently holds water.
			if (dioxideSpot.currentPhial != null && dioxideSpot.currentPhial.currentPhialData.SubstanceType == ChemlabEnums.TypeOfSubstance.Water && dioxideSpot.currentPhial.interactable.canInteract)
			{
				InitializeDioxideFill();
			}
		}

		public void PouringWaterStage()
		{
			float elapsedFraction = (Time.time - startTime) / duration;
			waterRenderer.material.SetFloat("_FillBottom", Mathf.Lerp(0f, 0.643f, elapsedFraction));
			// The tap light reaches its full 0.5 after a fifth of the stage and holds there.
			waterTapLight.material.SetFloat("_Emission", Mathf.Lerp(0f, 0.5f, elapsedFraction * 5f));
			if (elapsedFraction >= 1)
			{
				progress = TapStationProgress.FillingPhial;
				// Resets the timer so the next stage measures its own full duration.
				startTime = Time.time;
			}
		}

		public void FillingPhialStage()
		{
			float elapsedFraction = (Time.time - startTime) / duration;
			waterSpot.currentPhial.testRenderer.material.SetFloat("_Fill", Mathfx.Lerp(0f, 0.7f, elapsedFraction));
			if (elapsedFraction >= 1)
			{
				progress = TapStationProgress.PhialAlmostFilled;
				startTime = Time.time;
			}
		}

		public void PhialAlmostFilledStage()
		{
			float elapsedFraction = (Time.time - startTime) / duration;
			// The tank's level falls from 1 to 0.538 while the phial's fill rises from 0.7 to
			// 0.91.
			waterRenderer.material.SetFloat("_Fill", Mathf.Lerp(1f, 0.538f, elapsedFraction));
			waterSpot.currentPhial.testRenderer.material.SetFloat("_Fill", Mathfx.Sinerp(0.7f, 0.91f, elapsedFraction));
			if (elapsedFraction >= 1)
			{
				// Resets the tank and tap light shader values so the next fill starts from an
				// empty pour.
				progress = TapStationProgress.Idle;
				waterRenderer.material.SetFloat("_Fill", 1f);
				waterRenderer.material.SetFloat("_FillBottom", 0f);
				waterTapLight.material.SetFloat("_Emission", 0f);
				waterSpot.currentPhial.MakeInteractable(controller: true);
				InteractableElementsActivation(activate: true);
				processFillWater = false;
			}
		}

		/// <summary>
		/// Both IHolder callbacks are left empty; spot changes need no reaction here.
		/// </summary>
		public void OnSpotReleased(HolderSpot p)
		{
		}

		public void OnSpotTaken(HolderSpot p)
		{
		}
	}
}
