/*
 * Records where a workbench part rests and how it reads to the player, giving each part kind
 * shared state and empty hooks to override. Start caches the resting pose and the repaired
 * material and names the part through its interactable. Subclasses replace Init, Interact,
 * StopInteraction, OnGrab, OnReject, BreakPart and OnRepairFinished, which do nothing here.
 */
using UnityEngine;




namespace WBench
{
	public class BasePart : MonoBehaviour
	{
		/// <summary>
		/// Set by Init; subclasses report repair results to it, and it stays null when Init
		/// receives null.
		/// </summary>
		public IVariantPart listener;
		
		[SerializeField] private WorkbenchEnums.PartType typeOfPart;
		public WorkbenchEnums.PartType TypeOfPart {  get{ return typeOfPart;} }
		[SerializeField] private Sprite itemSprite;
		public Sprite ItemSprite {  get{ return itemSprite;} }
		[SerializeField] private Material brokenMaterial;
		public Material BrokenMaterial{  get{ return brokenMaterial;} }
		
		/// <summary>
		/// Pose captured in Start and refreshed by UpdateRoot, kept so a part can be put back where
		/// it rested.
		/// </summary>
		[HideInInspector] public Vector3 rootPosition;
		[HideInInspector] public Quaternion rootRotation;
		[HideInInspector] public BaseInteractableWorkbench interactable;
		[HideInInspector] public Material repairedMaterial;
		[HideInInspector] public MeshRenderer partMesh;
		
		public bool isBroken = false;
		
		/// <summary>
		/// Needs a BaseInteractableWorkbench on the same GameObject, because its description is set
		/// right away from the translated enum name of the part type.
		/// </summary>
		public virtual void Start ()
		{

            interactable = gameObject.GetComponent<BaseInteractableWorkbench>();
			rootPosition = transform.position;
			rootRotation = transform.rotation;
			
			interactable.ChangeDescription(Language.Get(typeOfPart.ToString ()));
		
			// Path parts skip the MeshRenderer lookup, so for them partMesh and repairedMaterial
			// stay unset.
			if(typeOfPart != WorkbenchEnums.PartType.Path)
			{
				partMesh = GetComponent<MeshRenderer> ();
				repairedMaterial = partMesh.material;
			}
		}
		
		public virtual void UpdateRoot()
		{
			rootPosition = transform.position;
			rootRotation = transform.rotation;
		}
		
		public virtual void Init (IVariantPart list, WorkbenchTable controller)
		{
			listener = list;
		}
		
		public virtual void Interact (BaseTable controller)
		{
		
		}
		
		public virtual void StopInteraction (BaseTable controller)
		{
		
		}
		
		public virtual void OnGrab (BaseTable controller)
		{
		
		}

        public virtual void OnReject(BaseTable controller)
        {
        }
		
		public virtual void BreakPart ()
		{
		}
		
		public virtual void OnRepairFinished ()
		{
		}
	}
}
