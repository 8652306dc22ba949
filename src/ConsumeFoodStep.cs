/*
 * Finishes once the player eats the food named by foodName. It learns this from the
 * GameEvents.OnConsumed event rather than by polling, and it passes no target object to the base
 * step.
 */
using UnityEngine;
using UltimateSurvival;

[CreateAssetMenu(fileName = "ConsumeFoodStep", menuName = "NewTutorials/GrowingPlants/ConsumeFoodStep", order = 9)]
public class ConsumeFoodStep : TutorialBaseStep
{

	bool consumed;
	[SerializeField] string foodName;
	[SerializeField] ulong count;

	public override void Init(GameObject tutorialObject, NewTutorialController listener)
	{
		base.Init(null, listener);
		GameEvents.Instance.OnConsumed += OnEat;
	}

	public override void UpdateStep()
	{
		base.UpdateStep();
		if (CheckFinishCondition())
		{
			OnStepFinished();
		}
	}

	void OnEat(string name, ulong count)
	{
		if (name == foodName)
		{
			consumed = true;
			// Unsubscribes on the first match, so later consumption events no longer reach this
			// step.
			GameEvents.Instance.OnConsumed -= OnEat;
		}
	}

	public override bool CheckFinishCondition()
	{
		if (consumed)
		{
			return true;
		}

		return false;
	}
}
