/*
 * Also runs in edit mode. In each LateUpdate, Helper is aimed at Target, and Helper's local Euler
 * angles are written into this object's local rotation. Any axis whose flag is off keeps the angle
 * this object had in Awake, instead of being zeroed.
 */
using UnityEngine;
namespace UltimateSurvival {

	[ExecuteInEditMode()]
	public class KeepRotationLocal : MonoBehaviour 
	{
		public Transform Helper;
		public Transform Target;

		public bool X = true;
		public bool Y = true;
		public bool Z = true;

		Vector3 startLocalRotation;


		void Awake()
		{
			startLocalRotation = transform.localRotation.eulerAngles;
		}
		void LateUpdate()
		{
			Helper.LookAt(this.Target);
			// The local angles of Helper are relative to Helper's own parent, so they match this
			// object only when both share an equivalent parent frame.
			transform.localRotation = Quaternion.Euler(X ? Helper.localRotation.eulerAngles.x : startLocalRotation.x, Y ? Helper.localRotation.eulerAngles.y : startLocalRotation.y, Z ? Helper.localRotation.eulerAngles.z : startLocalRotation.z);
		}
	}




}
