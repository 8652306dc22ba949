/*
 * A grabbable workbench tool that remembers its starting pose, hands itself to the table's grab
 * controller, and returns home when rejected or reset. While duringMeasurment is true after a
 * put-off, a coroutine keeps the first two cable nodes on the two anchor transforms every frame.
 * Multimeters store and restore the local pose of both the tool and its parent. Other tools store
 * only the world pose of the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static WBench.WorkbenchEnums;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
public class ToolInteractableWorkbench : BaseInteractableWorkbench
	{
		[SerializeField]
		private Vector3 grabRotation;
		public ToolType typeOfTool;
		public BaseTool tool;
		public Vector3 GrabRotation { get { return grabRotation; } }
		Vector3 startPosition;
		Quaternion startRotation;
		Vector3 startPositionParent;
		Quaternion startRotationParent;
		Transform Parent;
		[HideInInspector]
		public PathEndingPoint pathEnding;
		bool firstInteract = true;
		public bool duringMeasurment;
		public CableSystem cable;
		public Transform positionForCable, positionForCableSecond;
		Coroutine cableCor;

		public override void Start()
		{
			base.Start();
			tool = GetComponent<BaseTool>();
			typeOfTool = tool.TypeOfTool;
			duringMeasurment = false;
			Parent = transform.parent;
		}

		private void Awake()
		{
            // Awake runs before Start, so this reads the serialized typeOfTool rather than the
            // value Start copies from the BaseTool.
            if (typeOfTool == ToolType.Multimeter)
            {
				startPosition = transform.localPosition;
				startRotation = transform.localRotation;
				startPositionParent = transform.parent.localPosition;
				startRotationParent = transform.parent.localRotation;
			} else
            {
				startPosition = transform.parent.position;
				startRotation = transform.parent.rotation;
            }
		}

		public override void Interact(BaseTable controller)
		{
			// The table is cast to WorkbenchTable. A grab and a measurement restore can both
			// happen in the same call.
			WorkbenchTable tableController = (controller as WorkbenchTable);
			
			if (canGrab)
			{
				// Grab item
				tableController.grabController.GrabItem(this);
				tableController.currentToolInUse = this;
				SoundManager.Instance.PlayClip(SoundManager.Instance.toolsSounds, SoundManager.Instance.toolsClips[35]);
			}
			if (duringMeasurment && pathEnding != null && canInteract)
			{
                pathEnding.RestoreTool(false);
			}
		}

		public override void OnGrab()
		{
			base.OnGrab();
			gameObject.layer = Values.LayerValue.IGNORE_RAYCAST;
			// While held, the tool moves to the IGNORE_RAYCAST layer and its parent takes the
			// configured grab rotation.
			transform.parent.localRotation = Quaternion.Euler(grabRotation);
		}

        public void LeaveOnTheSpot()
        {
			gameObject.layer = 14;
		}

        public override void OnPutOff(BaseTable controller)
        {
            base.OnPutOff(controller);

			setCablePosition();
			if (cable)
			{
                // Any earlier follower is stopped so that only one coroutine drives the cable. If
                // duringMeasurment is already false, the new one ends on its first run.
                if(cableCor != null)
                {
                    StopCoroutine(cableCor);
                }
				cableCor = StartCoroutine(cableEnumerator());
			}
        }

        public override void OnReject(BaseTable controller)
        {
            base.OnReject(controller);
            StartCoroutine(ReturnToStartPosition());
        }

        public void setCablePosition()
        {
            if (cable != null)
            {
				cable.GetStartNode().Position = positionForCable.position;
				cable.CableNodes[1].Position = positionForCableSecond.position;
			}
        }

        IEnumerator cableEnumerator()
        {
			while (duringMeasurment)
			{
				cable.GetStartNode().Position = positionForCable.position;
				cable.CableNodes[1].Position = positionForCableSecond.position;
				yield return null;
			}
			cableCor = null;
        }

		public void onStartWorkbench()
        {
			setCablePosition();

			// The cable's timed stop starts only when the cable is not already stopping, its
			// center node is free and no measurement is under way.
			if(cable && !cable.isStoping && cable.GetCenterNode().IsFree && !duringMeasurment)
            {
				cable.changeStopAfterTime(3f);
            }
        }

		public void ResetPosition()
        {
			// The tool is reparented to the parent captured in Start before its pose is restored.
			transform.SetParent(Parent);
            StartCoroutine(ReturnToStartPosition());
        }

        IEnumerator ReturnToStartPosition()
		{
			// Waiting here applies the restore after the next physics step and one further frame.
			yield return new WaitForFixedUpdate();
			yield return null;
			if(typeOfTool == ToolType.Multimeter)
            {
                transform.localPosition = startPosition;
                transform.localRotation = startRotation;
                transform.parent.localPosition = startPositionParent;
                transform.parent.localRotation = startRotationParent;
            }
			else
            {
				transform.parent.position = startPosition;
				transform.parent.rotation = startRotation;
			}

			setCablePosition();
			if (cable)
			{
				cable.changeStopAfterTime(3f);
			}
			// This is the same layer number that LeaveOnTheSpot sets.
			gameObject.layer = 14;
		}
	}
}
