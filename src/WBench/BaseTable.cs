/*
 * Holds the scene references that a workbench table shares with its tools, such as camera, input,
 * interaction receiver, minigame and follow cube. The only built-in behaviour switches the table's
 * lights object on or off. Every other hook is an empty virtual method for subclasses.
 */
using UnityEngine;
using UnityEngine.Events;

namespace WBench
{
	public class BaseTable : MonoBehaviour
	{
		[SerializeField]
		private GameObject lights;

		public GameObject cubeToFollow;

		public Camera cam;

		public BaseInputController inputController;

		public BaseInteractionReceiver interactionReceiver;

		public SpotMinigame spotMinigame;

		public GameObject Lights => lights;

		public virtual void Start()
		{
		}

		public virtual void Update()
		{
		}

		/// <summary>
		/// Both this and DeactivateTable expect the serialized lights object to be assigned in the
		/// inspector.
		/// </summary>
		public virtual void ActivateTable()
		{
			lights.SetActive(value: true);
		}

		public virtual void DeactivateTable()
		{
			lights.SetActive(value: false);
		}

		public virtual void OnTutorialFinished()
		{
		}

		public virtual void DragUiElem(DragableUIWorkbench uiDrag)
		{
		}

		public virtual void DropUiElem(DragableUIWorkbench uiDrag)
		{
		}
	}
}
