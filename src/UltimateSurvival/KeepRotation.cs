/*
 * Also runs in edit mode. In each LateUpdate, Helper is aimed at Target, and this object copies
 * Helper's world Euler angles. Any axis whose flag is off is set to 0 rather than kept.
 */
using UnityEngine;
namespace UltimateSurvival {

	[ExecuteInEditMode()]
	public class KeepRotation : MonoBehaviour 
	{
		public Transform Helper;
		public Transform Target;

		public bool X = true;
		public bool Y = true;
		public bool Z = true;

		private Transform m_Transform;
		
		void Start()
		{
			// The transform is cached here. In edit mode, LateUpdate can run before Start has set
			// it.
			m_Transform = transform;
		}
		void LateUpdate()
		{
			Helper.LookAt(this.Target);
			m_Transform.rotation = Quaternion.Euler(X ? Helper.rotation.eulerAngles.x : 0, Y ? Helper.rotation.eulerAngles.y : 0, Z ? Helper.rotation.eulerAngles.z : 0);
		}
	}




}
