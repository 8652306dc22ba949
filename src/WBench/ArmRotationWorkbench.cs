/*
 * Each frame while active, with a look target set and the controller enabled, this turns the arm
 * along the direction from the target to the arm. It then optionally eases into that rotation and
 * pins the arm's position to rootPosition when one is given. SetLookAt replaces the target, and
 * setting it to null stops the tracking.
 */
using UnityEngine;

namespace WBench
{
public class ArmRotationWorkbench : MonoBehaviour
	{
		public Transform lookAtPosition, rootPosition;

		[Header("Axis multipliers")]
		[Range(0.0f, 1.0f)]
		public int xAxisMultiplier;
		[Range(0.0f, 1.0f)]
		public int yAxisMultiplier;
		[Range(0.0f, 1.0f)]
		public int zAxisMultiplier;
		
		[Space]
		[Header("Additional parameters")]
		public float blendSpeed;

		private bool isActive;
		Transform previousParent;
		public WorkbenchTable controller;

		private void Start()
		{
			isActive = true;
		}

		void Update()
		{
			if (isActive && lookAtPosition != null && controller.enabled)
			{	
				Vector3 lookPos = transform.position - lookAtPosition.position;
				// LookRotation needs a non-zero direction, so a target at the arm's own position
				// skips the frame.
				if(lookPos == Vector3.zero)
                {
					return;
                }

				Quaternion rotation = Quaternion.LookRotation(lookPos);
				rotation.x *= xAxisMultiplier;
				rotation.y = rotation.y * yAxisMultiplier - transform.root.rotation.y;
				rotation.z *= zAxisMultiplier;
				
				Quaternion normalRot = transform.localRotation;

                // A value of zero snaps straight to the rotation. Otherwise Lerp covers deltaTime
                // × blendSpeed of the gap each frame; at 60 fps with 10, that is about a sixth.
                if (blendSpeed == 0)
					transform.localRotation = rotation;
				else
					transform.localRotation = Quaternion.Lerp(normalRot, rotation, Time.deltaTime * blendSpeed);

				if(rootPosition != null)
					transform.position = rootPosition.position;
			}
		}

		public void SetLookAt(Transform pos)
		{
			lookAtPosition = pos;
		}
	}
}
