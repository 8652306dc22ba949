/*
 * Guides the player to set up a greenhouse status panel until every plant-container segment meets
 * its requirements. Init resolves the helper references, sets the target to the panel for the
 * configured kind, and starts yellow blinking on each requirement field that is not zero.
 * UpdateStep shows an interaction tip once and then polls the segments. On finishing, the blinking
 * stops, the colors fade back to white, the monitor changes state, and time is skipped so plants
 * in the matching containers grow and bear fruit before the base completion runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI.Notification;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenu(fileName = "ControlPanelStep", menuName = "NewTutorials/GrowingPlants/ControlPanelStep", order = 9)]
public class ControlPanelStep : TutorialBaseStep
{
	/// <summary>
	/// Holds the looping blink tweens added by SetChangeColorTween so UpdateStep can kill them when
	/// the finish condition holds.
	/// </summary>
	List<Tweener> changeColor = new List<Tweener>();	

	/// <summary>
	/// These panel kinds are also used by CollectPlantsStep; DOME here targets the helper's status
	/// panel and the dome's containers.
	/// </summary>
	public enum PanelType
	{
		INCUBATOR,
		FIELDS,
		SHELFS,
		DOME
	}

	[SerializeField] PanelType type;
	[SerializeField] string tipNameInit;
	[SerializeField] string tipNamePanelInteract;

	GreenHouse greenHouse;
	bool isPanelInteractTipDisplayed;

	StatusPanel incubatorsPanel;

	TutorialPlantsReferenceHelper tutorialPlantsReferenceHelper;

	public override void Init(GameObject tutorialObject,NewTutorialController listener)
	{
		tutorialPlantsReferenceHelper = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>();
		greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
		incubatorsPanel = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().StatusPanel;

		// Without a greenhouse, the helper object itself stays the target.
		if (greenHouse != null)
		{
			switch (type)
			{
				case PanelType.INCUBATOR:
					tutorialObject = greenHouse.GetComponent<PanelController>().IncubatorsPanel.gameObject;
					break;
				case PanelType.FIELDS:
					tutorialObject = greenHouse.GetComponent<PanelController>().FieldsPanel.gameObject;
					break;
				case PanelType.SHELFS:
					tutorialObject = greenHouse.GetComponent<PanelController>().ShelfsPanel.gameObject;
					break;
				case PanelType.DOME:
					tutorialObject = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().StatusPanel.gameObject;
					break;
				default:
					break;
			}
		}
		
		// Blinking is set up on the helper's StatusPanel segments, whichever panel kind became the
		// target.
		SetChangeColorTween();

		base.Init(tutorialObject, listener);

		if ( tipNameInit != "")
			NotificationController.Instance.ShowTip(tipNameInit);

		isPanelInteractTipDisplayed = false;
	}

	void SetChangeColorTween()
	{
		// A field whose text parses to zero stays still: "0" is skipped and "2.5" blinks. Text
		// that is not a number makes float.Parse throw.
		foreach (var segment in incubatorsPanel.plantsContainerUiSegment)
		{
			if (float.Parse(segment.RequiredElec.text) != 0f)
			{
				// Loops -1 with Yoyo swings the color to yellow and back, 0.75 s each way, with no
				// end.
				changeColor.Add(segment.RequiredElec.DOColor(Color.yellow, 0.75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo));
			}
			if (float.Parse(segment.RequiredNitro.text) != 0f)
			{
				changeColor.Add(segment.RequiredNitro.DOColor(Color.yellow, 0.75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo));
			}
			if (float.Parse(segment.RequiredWat.text) != 0f)
			{
				changeColor.Add(segment.RequiredWat.DOColor(Color.yellow, 0.75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo));
			}
		}
	}

	public override void UpdateStep()
	{
		// Shown once per Init, on the first frame the target's StatusPanel component is enabled;
		// the target must carry a StatusPanel.
		if(tipNamePanelInteract!=""&&!isPanelInteractTipDisplayed&& tutorialObject.GetComponent<StatusPanel>().enabled)
		{
			isPanelInteractTipDisplayed = true;
			NotificationController.Instance.ShowTip(tipNamePanelInteract);
		}

		base.UpdateStep();
		if (CheckFinishCondition())
		{
			foreach (var tween in changeColor)
			{
				tween.Kill();
			}

			// Killing the tweens leaves the colors part-way through a fade, so they are tweened
			// back to white here.
			ChangeToStartColor();
			OnStepFinished();
		}
	}

	void ChangeToStartColor()
	{
		foreach(var segment in incubatorsPanel.plantsContainerUiSegment)
		{
			segment.RequiredElec.DOColor(Color.white, 0.75f);
			segment.RequiredNitro.DOColor(Color.white, 0.75f);
			segment.RequiredWat.DOColor(Color.white, 0.75f);
		}
	}

	/// <summary>
	/// Returns true only when every segment reports its requirements met; an empty segment list
	/// counts as configured.
	/// </summary>
	bool IsPanelConfigured()
	{
		foreach (var plantsContainerSegment in incubatorsPanel.plantsContainerUiSegment)
		{
			if(!plantsContainerSegment.IsRequirementsMet())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Forces the day calculation and refreshes the helmet's day display, then grows every Plant
	/// found under the containers of the configured kind.
	/// </summary>
	private void TimeSkip()
	{
		CameraBlend.instance.Init(false);

		GameControllerSecond.unistorm.calculateDaysForce();
		FindObjectOfType<HelmetGUI>().OnChanged_Day();

		// The empty defaults make an unmatched kind loop over nothing.
		Plant[] plants = { };
		BasePlantsContainer[] plantsHolders = { };

		switch (type)
		{
			case PanelType.INCUBATOR:
				plantsHolders = greenHouse.incubators;
				break;
			case PanelType.SHELFS:
				plantsHolders = greenHouse.shelfs;
				break;
			case PanelType.FIELDS:
				plantsHolders = greenHouse.fields;
				break;
			case PanelType.DOME:
				plantsHolders = tutorialPlantsReferenceHelper.GetComponent<TutorialPlantsReferenceHelper>().Dome.incubatorsAndShelfs;
				break;
			default:
				break;
		}

		foreach ( var holder in plantsHolders)
		{
			foreach (var plant in holder.gameObject.transform.GetComponentsInChildren<Plant>())
			{
				CheatPlantGrow(plant);
			}
		}
	}

	void CheatPlantGrow(Plant plant)
	{
		// Passes the owning container's maxGrowStatus to grow and then switches the plant's fruits
		// on.
		plant.grow(plant.parentPlace.parentPlantsContainer.maxGrowStatus);
		plant.activateFruits(true);
	}

	public override bool CheckFinishCondition()
	{
		if (IsPanelConfigured())
		{
			return true;
		}

		return false;
	}

	public override void OnStepFinished()
	{
		// The monitor state and plant growth are handled before base.OnStepFinished, so the
		// greenhouse is already updated when the base completion runs.
		tutorialObject.transform.GetComponentInParent<Monitor2>().ChangeState();
		TimeSkip();

		base.OnStepFinished();
	}
}
