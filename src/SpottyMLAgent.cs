/*
 * Steers a robot with ML-Agents decisions toward the target held by its SpottyAI target
 * controller. On each academy step it requests an action, and on every fifth step a new decision.
 * Each action first checks whether the robot has arrived, then pushes it forward through its
 * rigidbody and turns it by the chosen discrete rotation. Follow switches following on, and
 * IsAtTarget switches it off once the robot is close enough in its lowest gear.
 */
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using UnityEngine;
using Unity.MLAgents.Actuators;

public class SpottyMLAgent : Agent
{
    [SerializeField] private SpottyAI spottyAI;

    private float minDistance;
    private float startingDistance;
	private float targetDistance = 1f;

	private Vector3 startingPos;

	private bool atTarget;
	private bool isFollowing;

	private bool isStucked;
	private float speed;
	public bool IsFollowing { get {return isFollowing; } }
	public bool IsStucked { get {return isStucked; } set {isStucked = value; } }
	public float Speed { get {return speed; } set {speed = value; } }

	private void Start(){
		
		startingPos = transform.position;
		 Academy.Instance.AgentPreStep += MakeRequests;
	}

	void OnDestroy(){
		if (Academy.IsInitialized)
        {
            Academy.Instance.AgentPreStep -= MakeRequests;
        }
	}

	public override void OnEpisodeBegin()
		{	
			if(spottyAI.STC.Target == null)
				return;

			transform.position = startingPos;
			minDistance = (spottyAI.STC.Target.transform.position - transform.position).sqrMagnitude;
			startingDistance = minDistance;

		}

		/// <summary>
		/// Steps that call RequestAction without a new decision repeat the last action. With steps
		/// 0, 5 and 10 deciding, steps 1 to 4 reuse the choice made at step 0. The this != null
		/// checks stop the handler from acting on a destroyed agent.
		/// </summary>
		void MakeRequests(int academyStepCount)
		{
			if (academyStepCount % 5 == 0 && this != null)
            RequestDecision();

        if (this != null)
            RequestAction();
		}

		public override void CollectObservations(VectorSensor sensor)
		{
			if(spottyAI.STC.Target == null)
				return;

			// Adds six floats: the unit direction from the target to the robot, and the robot's
			// forward vector. Nothing is added when there is no target.
			sensor.AddObservation((transform.position - spottyAI.STC.Target.transform.position).normalized);
			sensor.AddObservation(transform.forward);
		}

		public void MoveAgent(Unity.MLAgents.Actuators.ActionSegment<int> act)
		{	

			if(!spottyAI.SSC.IsGrounded || !spottyAI.SpottyRigidbody)
				return;

			// The forward push runs before the following check, so it applies even when the robot
			// is not following or is already at the target. With fixedDeltaTime 0.02 and speed 1,
			// each step adds 0.8 to the velocity until the velocity reaches 5.
			if(spottyAI.SpottyRigidbody.velocity.magnitude < 5f)
				spottyAI.SpottyRigidbody.AddForce(spottyAI.SpottyRigidbody.transform.forward * Time.fixedDeltaTime * speed * 40f, ForceMode.VelocityChange);

			if(!isFollowing || atTarget || spottyAI.STC.Target == null || !spottyAI.IsSpottyAvailable()) 
				return;

			Vector3 movement = Vector3.zero;
			Vector3 rotation = Vector3.zero;

			switch (act[0])
			{
				case 0:
					movement = transform.forward * 1.5f;
					break;
				case 1:
					movement = transform.forward * 1;
					break;
				case 2:
					movement = transform.forward * 0;
					break;
			}
			movement.y = 0;
			
			switch (act[1])
			{
				case 1:
					rotation = Vector3.up * -1f;
					break;
				case 2:
					rotation = Vector3.up * 1f;
					break;
			}

		
			// Rotate takes degrees, so with fixedDeltaTime 0.02 the robot turns 1 degree per step.
			// The sign of the axis set from act[1] chooses the direction, and 0 means no turn.
			transform.Rotate(rotation, Time.fixedDeltaTime * 50f);
		}

		public override void OnActionReceived(ActionBuffers actionBuffers)
		{
			if(spottyAI.STC.Target == null)
				return;

			IsAtTarget();
			MoveAgent(actionBuffers.DiscreteActions);
		}

		public void Follow(GameObject target, float targetDistance = 1f)
		{
			isFollowing = true;
			this.targetDistance = targetDistance;
		}

		public bool IsAtTarget()
		{
			// Arrival needs both the distance limit and the lowest available gear. Reaching it
			// clears isFollowing, so Follow must be called again before the agent steers again.
			if(spottyAI.STC.DistanceToTarget <= targetDistance && spottyAI.STC.CurrentGear == SpottyTargetController.SpeedGear.GetMinGear(spottyAI.STC.AvailableGears))
			{
				atTarget = true;
				EnableMovement(false);
			}
			else
				atTarget = false;

			return atTarget;
		}

		public void EnableMovement(bool active)
		{
			isFollowing = active;
		}


    }
