/*
 * Waits until the chosen field's soil level reaches 10, blinking the soil icon of the fields panel
 * meanwhile. Init saves the icon's color so it can be restored, then sets the target to the fields
 * panel. UpdateStep shows an interaction tip once and checks the level every frame.
 */
using System.Linq;
using DG.Tweening;
using Evlemex.OccupyMars.PlantSystem;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ControlSoilStep", menuName = "NewTutorials/GrowingPlants/ControlSoilStep", order = 9)]
public class ControlSoilStep : TutorialBaseStep
{
	[SerializeField] int fieldIndex;
	[SerializeField] string tipNamePanelInteract;

	GreenHouse greenHouse;
	Field field;
	StatusPanel incubatorsPanel;
	bool isPanelInteractTipDisplayed;

	TMP_InputField firstSoilField;
	Tweener changeColor;

	Image soilImage;
	Color startColor; 

	public override void Init(GameObject tutorialObject,NewTutorialController listener)
	{
		greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
		field = greenHouse.fields[fieldIndex];

		incubatorsPanel = greenHouse.GetComponent<PanelController>().FieldsPanel.GetComponent<StatusPanel>();
		// The blink always uses the first segment's supplied-soil input, whatever fieldIndex is
		// set; the icon is the first child of that input's parent.
		firstSoilField = incubatorsPanel.plantsContainerUiSegment.FirstOrDefault().SuppliedSoil;
		soilImage = firstSoilField.transform.parent.GetChild(0).GetComponent<Image>();
		// Saved so that finishing fades the icon back to this color rather than to a fixed one.
		startColor = soilImage.color;
		changeColor = soilImage.DOColor(Color.yellow, 0.75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

		tutorialObject = greenHouse.panelController.FieldsPanel.gameObject;
		base.Init(tutorialObject, listener);

		isPanelInteractTipDisplayed = false;
	}

	public override void UpdateStep()
	{
		if (tipNamePanelInteract != "" && !isPanelInteractTipDisplayed && tutorialObject.GetComponent<StatusPanel>().enabled)
		{
			isPanelInteractTipDisplayed = true;
			Evlemex.OccupyMars.UI.Notification.NotificationController.Instance.ShowTip(tipNamePanelInteract);
		}

		base.UpdateStep();
		if (CheckFinishCondition())
		{
			changeColor.Kill();
			changeColor = soilImage.DOColor(startColor, 0.75f);
			OnStepFinished();
		}
	}

	public override bool CheckFinishCondition()
	{
		// The threshold is inclusive: a soil level of exactly 10 already finishes the step.
		if (field.GetActualSoilLevel() >= 10)
		{
			return true;
		}

		return false;
	}
}
