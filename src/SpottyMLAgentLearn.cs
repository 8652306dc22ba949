/*
 * Training version of the robot agent, which learns to reach a fixed target on a plane using
 * discrete forward-force and turn actions. Each episode turns the agent and the plane by random
 * angles and resets the agent's position and velocity. Reaching within targetDistance gives +10,
 * touching anything tagged Fire gives -5, and every step costs 0.004, so longer episodes score
 * lower.
 */
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using UnityEngine;
using Unity.MLAgents.Actuators;

public class SpottyMLAgentLearn : Agent
{
    [SerializeField] private Transform target;
    [SerializeField] private Rigidbody rigidbody;
	public GameObject plane;

	[SerializeField] private Transform startingPos;

    private float minDistance;
    private float startingDistance;
	private float targetDistance = 1f;

	private Vector3 startingTarPos;

	private int  rewardgained;

	void Start(){
		startingTarPos = target.position;
	}

	public override void OnEpisodeBegin()
		{	
			rewardgained = 0;

			// Rotating the plane as well as the agent changes the layout between episodes, while
			// the agent always restarts at startingPos.
			transform.Rotate(transform.up, Random.Range(0, 360));
			plane.transform.Rotate(plane.transform.up, Random.Range(0, 360));

			transform.position = startingPos.position;
			rigidbody.velocity = Vector3.zero;
			minDistance = (target.transform.position - transform.position).sqrMagnitude;
			startingDistance = minDistance;

		}

		public override void CollectObservations(VectorSensor sensor)
		{	
			sensor.AddObservation((transform.position - target.transform.position).normalized);
			sensor.AddObservation(transform.forward);
		}

		public void MoveAgent(Unity.MLAgents.Actuators.ActionSegment<int> act)
		{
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

		
			transform.Rotate(rotation, Time.fixedDeltaTime * 50f);
			// Force is applied only while speed is below 5. act[0] of 0 gives 1.5 × 15 = 22.5
			// units of force along forward, 1 gives 15 and 2 gives none.
			if(rigidbody.velocity.magnitude < 5f)
				rigidbody.AddForce(movement * 15f);

		}

		public override void OnActionReceived(ActionBuffers actionBuffers)
		{
			MoveAgent(actionBuffers.DiscreteActions);

			float distToTarget = (target.transform.position - transform.position).sqrMagnitude;

			// Comparing squared values avoids a square root: with targetDistance 1, the episode
			// ends once the squared distance is at most 1. The step penalty still applies on that
			// step.
			if (distToTarget <= targetDistance * targetDistance)
			{
				AddReward(10f);
				EndEpisode();
				Debug.Log("EndEpisodeDistance" + targetDistance + " > " + distToTarget);
			}
			AddReward(-0.004f); 
		}

		private void OnTriggerEnter(Collider col)
		{
			if(col.tag == "Fire"){
				AddReward(-5f);
				EndEpisode();
			}
		}
		void OnCollisionEnter(Collision collision)
		{
			if(collision.gameObject.tag == "Fire"){
				AddReward(-5f);
				Debug.Log("HitRock");
				EndEpisode();
			}
		}

		public override void Heuristic(in ActionBuffers actionsOut)
		{
			var discreteactionsOut = actionsOut.DiscreteActions;
			// Only one key counts per step, checked in the order D, W, A, S. D and A set the turn
			// slot to 1 and 2, and W and S set the move slot to 1 and 2.
			if (Input.GetKey(KeyCode.D))
			{
				discreteactionsOut[1] = 1;
			}
			else if (Input.GetKey(KeyCode.W))
			{
				discreteactionsOut[0] = 1;
			}
			else if (Input.GetKey(KeyCode.A))
			{	
				
				discreteactionsOut[1] = 2;
			}
			else if (Input.GetKey(KeyCode.S))
			{
				discreteactionsOut[0] = 2;
			}
			
		}
    }
