/*
 * Controls a station's temperature and pressure and starts whichever reaction the settings match.
 * ChangeSetting moves the targets, and Update eases the current values toward them, refreshes the
 * display, ticks the alcohol process and the Sabatier pairs, and checks for an explosion.
 * OnInteraction calls TryToStartReaction, which compares rounded current values with fixed
 * requirements to choose between the Sabatier pairs and the alcohol process. failedCounter counts
 * pairs that could not start, so that the whole attempt is cancelled at two.
 */
using System.Collections.Generic;
using UnityEngine;
using static WBench.WorkbenchEnums;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
	// This class functionality full controls SabatierStation canvases. From here there is a switch to and from all possible
	// displayed information.
	public class SabatierStationChemlab : BaseStationFunctionality
	{
		////////////////
		// VARIABLES. //
		////////////////

		[SerializeField] 
		private List<SabatierReactionPairs> pairs;
		public List<SabatierReactionPairs> Pairs { get { return pairs; } }
		
		[SerializeField] 
		private SabatierAlcoholProcess alcoholProcess;
		public SabatierAlcoholProcess AlcoholProcess { get { return alcoholProcess; } }

		[Space, SerializeField] private UISabatierChemlab uiSabatier;
		public UISabatierChemlab UISabatier { get { return uiSabatier; } }

		[SerializeField] private ParticleSystem explosionParticles;
		[SerializeField] private ParticleSystem fireParticles;
		public ParticleSystem ExplosionParticles { get { return explosionParticles; } }
		public ParticleSystem FireParticles { get { return fireParticles; } }
		
		public ChemlabTable controller;
		public float processDuration;
		private float startTime;
		private bool duringProcess;
		
		/// <summary>
		/// These are compared with rounded current values, so a reaction starts only when both
		/// readings round to exactly these numbers.
		/// </summary>
		private const float requiredTemperatureSabatier = Values.ChemlabValues.SABATIER_REQUIRED_TEMPERATURE, requiredPressureSabatier = Values.ChemlabValues.SABATIER_REQUIRED_PRESSURE;
		private const float requiredTemperatureAlcohol = Values.ChemlabValues.ALCOHOL_REQUIRED_TEMPERATURE, requiredPressureAlcohol = Values.ChemlabValues.ALCOHOL_REQUIRED_PRESSURE;
		private bool exploded;
		private float targetTemperature, targetPressure;
		private float currentTemperature, currentPressure;

		// To check when fail to start the sabatier reaction.
		private int failedCounter;
		
		////////////////
		// FUNCTIONS. //
		////////////////

		public override void Init(BaseInteractableWorkbench interactable)
		{
			base.Init(interactable);
			
			exploded = false;
			// Starts already settled at 350 and 1000, so Update does no easing until a knob moves.
			currentTemperature = targetTemperature = 350;
			currentPressure = targetPressure = 1000;
			uiSabatier.UpdateSettingView(currentTemperature, currentPressure);
			
			// Initializing all spots.
			foreach (var x in pairs)
			{
				x.Init(this);
			}
			alcoholProcess.Init(this);
		}

		public override void OnInteraction(ChemlabTable controller)
		{
			if (!interactable.canInteract)
			{
				return;
			}
			
			base.OnInteraction(controller);
			TryToStartReaction();
		}
		
		public void Update()
		{
			// Easing continues until both rounded readings equal their targets. Each frame moves a
			// fraction of the gap set by Time.deltaTime times 2.
			if (!Mathf.Approximately(targetTemperature, Mathf.RoundToInt(currentTemperature)) || !Mathf.Approximately(targetPressure, Mathf.RoundToInt(currentPressure)))
			{
				currentTemperature = Mathfx.Sinerp(currentTemperature, targetTemperature, Time.deltaTime * 2f);
				currentPressure = Mathfx.Sinerp(currentPressure, targetPressure, Time.deltaTime * 2f);
				uiSabatier.UpdateSettingView(currentTemperature, currentPressure);
			}

			alcoholProcess.UpdateReaction();
			UpdateSabatierReaction();
			CheckExplosionCondition();
		}

		public void TryToStartReaction()
		{
			// The Sabatier settings are checked first, so they win if both requirement pairs are
			// the same.
			if (requiredTemperatureSabatier == Mathf.RoundToInt(currentTemperature) && requiredPressureSabatier == Mathf.RoundToInt(currentPressure))
			{
				BeginSabatierReaction();
				return;
			}

			// If the alcohol reaction is triggered.
			if (requiredTemperatureAlcohol == Mathf.RoundToInt(currentTemperature) &&
			    requiredPressureAlcohol == Mathf.RoundToInt(currentPressure))
			{
				// The result of SpecifySpots is not used here.
				alcoholProcess.SpecifySpots();
				return;
			}
			
			uiSabatier.ShowInfo(Language.Get(KeyTranslation.WrongSetting), false);
		}

		/// <summary>
		/// Adds value to the matching target with no limit; pushing pressure above 3500 leads to
		/// the explosion check.
		/// </summary>
		public void ChangeSetting(float value, ChemlabEnums.KnobType knobType)
		{
			switch (knobType)
			{
				case ChemlabEnums.KnobType.Temperature:
				{
					targetTemperature += value;
					break;
				}

				case ChemlabEnums.KnobType.Pressure:
				{
					targetPressure += value;
					break;
				}
			}
		}

		/// <summary>
		/// Should always be called after all phials has been specified.
		/// </summary>
		public void BeginSabatierReaction()
		{
			// Each failing pair calls OnPairFailed during the loop. The final decrement followed
			// by OnPairFailed leaves the count unchanged and re-evaluates it. When two pairs fail,
			// the count is 2 after the loop, then 1, then 2 again, so the attempt is cancelled.
			// With one failure it goes 1, 0, 1, and progress is shown.
			failedCounter = 0;
			foreach (var x in pairs)
			{
				x.TryReaction();
			}
			startTime = Time.time;
			duringProcess = true;
			failedCounter--;
			OnPairFailed();
		}

		public void UpdateSabatierReaction()
		{
			// During this process all variables and bubbling effect would be changed.
			if (duringProcess)
			{
				foreach (var x in pairs)
				{
					x.ProcessReaction();
				}
				
				float timePassed = Time.time - startTime;
				float t = timePassed / processDuration;
				uiSabatier.UpdateProgressView(t);
				
				// The station unlocks only here, after the shared timer finishes.
				if (t >= 1f)
				{
					duringProcess = false;
					uiSabatier.ShowInfo(Language.Get(KeyTranslation.Success), true);
					interactable.canInteract = true;
					interactable.createOutlineAtHit = true;

					controller.ReactionFinish(ChemlabTable.ReactionType.Sabatier);
				}
			}
		}

		public void OnPairFailed()
		{
			failedCounter++;
			
			// Exactly two failures cancel the attempt and unlock the station. Any other count
			// shows progress and keeps the station locked.
			if (failedCounter == 2)
			{
				duringProcess = false;
				uiSabatier.ShowInfo(Language.Get(KeyTranslation.PhialsNotPlacedProperly), false);
				interactable.canInteract = true;
				interactable.createOutlineAtHit = true;
				return;
			}
			
			uiSabatier.ShowProgressView();
			interactable.canInteract = false;
			interactable.createOutlineAtHit = false;
		}

		public void CheckExplosionCondition()
		{
			// exploded keeps this from firing more than once until Init runs again.
			if (!exploded && currentPressure > 3500)
			{
				exploded = true;
				controller.chemlabEnabler.ExitTableWithExplosion();
				fireParticles.Play();
				explosionParticles.Play();
			}
		}

		/// <summary>
		/// Lets the alcohol pairing run from the inspector context menu.
		/// </summary>
		[ContextMenu("Specify")]
		public void SpecifySpots()
		{
			alcoholProcess.SpecifySpots();
		}
	}
}
