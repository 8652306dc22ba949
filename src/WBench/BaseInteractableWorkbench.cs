/*
 * Base behaviour for workbench objects the player can look at, grab or use. Start resolves the
 * table controller, falling back to a WorkbenchTable found in the scene. It also finds an Outline
 * on this object or a child and switches it off. Raycast hit and exit then toggle that outline
 * when createOutlineAtHit is set, and hit also requires canInteract. The interaction hooks are
 * empty, so subclasses override only what they need, and RespawnNotification passes messages on to
 * the controller as a WorkbenchTable.
 */
using UnityEngine;
using cakeslice;

namespace WBench
{
    public class BaseInteractableWorkbench : MonoBehaviour
    {
		[SerializeField] private WorkbenchEnums.InteractableType typeOfInteractable;
		[SerializeField] private Sprite itemIcon;
		[TextArea]
		[SerializeField] private string itemDescription;
		public KeyTranslation translationName;		
		[SerializeField] private Transform defaultInfoPosition;
		[SerializeField] private float grabAdditionalHeight;
		public NotificationWorkbench notification;
		/// <summary>
		/// Both flags are set together by MakeInteractable; only canInteract gates the outline in
		/// OnRaycastHit.
		/// </summary>
		public bool canGrab, canInteract;
		public int id;
		[HideInInspector]public bool shownNotification;
		[HideInInspector] public Outline outline;
		public BaseTable controller;
		public bool createOutlineAtHit;

		public WorkbenchEnums.InteractableType TypeOfInteractable { get => typeOfInteractable; }

		public Sprite ItemIcon { get => itemIcon; }

		public string ItemDescription { get => itemDescription; }

		public Transform DefaultInfoPosition { get => defaultInfoPosition; }

		public float GrabAdditionalHeight { get => grabAdditionalHeight; }

		public virtual void Start()
		{
			if(controller == null)
			{
				// An Inspector-assigned controller is kept; otherwise the first active
				// WorkbenchTable in the scene is used, or null if there is none.
				controller = FindObjectOfType<WorkbenchTable>();
			}

			outline = GetComponent<Outline>();

			if (outline != null)
			{
				outline.enabled = false;
			}
			else
			{
				// Searched only when this object has no Outline of its own, so in practice it
				// picks up a child's outline.
				outline = GetComponentInChildren<Outline>();

				if (outline != null)
				{
					outline.enabled = false;
				}
			}			
		}

		public virtual void OnRaycastHit()
		{
			if (createOutlineAtHit && outline != null && canInteract)
			{				
				outline.enabled = true;
			}
		}

		public virtual void OnRaycastExit()
		{
			// Unlike hit, exit ignores canInteract, so an outline switched on before interaction
			// was disabled can still be cleared.
			if(createOutlineAtHit && outline != null)
			{				
				outline.enabled = false;
			}
		}

		public virtual void Interact(BaseTable controller)
		{
		}

		public virtual void StopInteraction(BaseTable controller)
		{
		}

		public virtual void OnGrab()
		{
		}

		public virtual void OnPutOff(BaseTable controller)
		{
		}

		public virtual void OnReject(BaseTable controller)
        {

        }

		public virtual void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
        {
			// Without a controller the notification is silently dropped.
			if (controller != null)
			{
				(controller as WorkbenchTable).ShowNotification(pos, message, duration, notificationType);
			}
		}

		public virtual void ChangeDescription(string newDescription)
        {
			itemDescription = newDescription;			
        }

		/// <summary>
		/// Metoda odpowiedzialna za wlaczenie/wylaczenie mozliwosci interakcji z obiektami
		/// </summary>
		public virtual void MakeInteractable(bool activate)
        {
			canGrab = activate;
			canInteract = activate;
        }

	}
}
