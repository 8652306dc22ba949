/*
 * Base state for the robot riding in a vehicle. Entering marks the rover occupied, links the
 * robot, clears its target, labels the task button, stops movement and inventory monitoring,
 * forces charging and sets power use to zero. Each logic update defers to the base state, then to
 * the subclass's OutOfVehicle exit check, and otherwise keeps the rigidbody kinematic and the
 * monitor off. Exiting keeps movement off and starts the subclass's TryGetOutFromRover coroutine
 * with a 0.4 s delay.
 */
using FSM.Spotty;
using System;
using System.Collections;
using TMPro;

public abstract class InVehicleStateAbstract : SpottyState
{
	protected TextMeshProUGUI taskText;

	protected IVehicleEnablerSpottySupport rover;

	public IVehicleEnablerSpottySupport Rover
	{
		get
		{
			return rover;
		}
		set
		{
			rover = value;
		}
	}

	public InVehicleStateAbstract(SpottyAI spottyAI)
		: base(spottyAI)
	{
	}

	public override void OnStateEnter()
	{
		base.OnStateEnter();
		// Rover must be assigned through the Rover property before this state is entered.
		rover.IsRobotIn = true;
		rover.Spotty = spottyAI;
		spottyAI.STC.SetTarget(null);
		taskText = taskButton.GetComponentInChildren<TextMeshProUGUI>();
		if (taskText != null)
		{
			taskText.text = taskDisplayName;
			(spottyAI.RobotType as RobotTask.SpottyType).SetButtonName(this, taskDisplayName);
		}
		spottyAI.SSC.enabled = false;
		spottyAI.AgentML.EnableMovement(false);
		spottyAI.InventoryMonitor.enabled = false;
		spottyAI.IsForceCharging = true;
		powerConsumption = 0f;
	}

	protected abstract Type OutOfVehicle();

	public override Type LogicUpdate()
	{
		Type result = base.LogicUpdate();
		if (result != null)
		{
			return result;
		}
		Type outOfVehicleState = OutOfVehicle();
		if (outOfVehicleState != null)
		{
			return outOfVehicleState;
		}
		// Only one correction is made per update: the rigidbody is made kinematic first, and the
		// monitor is switched off on a later update.
		if ((bool)spottyAI.SpottyRigidbody && !spottyAI.SpottyRigidbody.isKinematic)
		{
			spottyAI.SpottyRigidbody.isKinematic = true;
		}
		else if (spottyAI.InventoryMonitor.enabled)
		{
			spottyAI.InventoryMonitor.enabled = false;
		}
		return null;
	}

	public override void OnStateExit()
	{
		UnityEngine.Debug.LogError($"=== {GetType()}.OnStateExit()");
		spottyAI.AgentML.EnableMovement(false);
		spottyAI.StartCoroutine(TryGetOutFromRover(0.4f));
		base.OnStateExit();
	}

	/// <summary>
	/// Subclasses can use this to return the follow-player state's type after leaving the rover.
	/// </summary>
	protected Type StateAfterOutOfRover()
	{
		return spottyAI.FollowPlayer.GetType();
	}

	protected abstract void GetOutFromVehicle();

	protected abstract void PlayGetOutAnimation();

	protected abstract IEnumerator TryGetOutFromRover(float delay);
}
