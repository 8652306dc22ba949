/*
 * Helper that also runs in edit mode: flipping isActive switches a list of objects on or off, and
 * context-menu tools count scene Transforms and collect child MeshRenderers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IntroBase {
	[ExecuteInEditMode]
	public class BaseOptymalizer : MonoBehaviour {
		public List<GameObject> objectsToDeactivate;
		public List<MeshRenderer> meshes;
		[Header("Test")] 
		public GameObject testObject;
		public int objectsOnScene;
		public int objectsInObject;
		public bool isActive;
		
		private bool lastActive;

		/// <summary>
		/// Acts only when isActive differs from the last applied value. Because lastActive starts
		/// false, an initial true is applied on the first Update and an initial false does nothing.
		/// </summary>
		public void Update() {
			if (isActive != lastActive) {
				lastActive = isActive;
				ProcessActivate(isActive);
			}
		}

		[ContextMenu("Activate")]
		public void ProcessActivate(bool activate) {
			foreach (GameObject o in objectsToDeactivate) {
				o.SetActive(activate);
			}
		}

		[ContextMenu("Obj")]
		public void FindAllObjects() {
			Transform[] trans = FindObjectsOfType<Transform>();
			objectsOnScene = trans.Length;
			
			if (testObject != null) {
				// The count includes testObject's own Transform as well as its descendants.
				Transform[] trans2 = testObject.GetComponentsInChildren<Transform>();
				objectsInObject = trans2.Length;
			}
			
		}

		[ContextMenu("FindMeshes")]
		public void FindAllMeshes() {
			meshes.Clear();
			GetComponentsInChildren(meshes);
		}
	}
}
