/*
 * Stands in for a relocated part of the same type so the player can swap it in. Interact looks up
 * the match in the current variant, copies its pose and scale, hands the real part to the grab
 * controller and shows the broken material. ResetPosition sends the dummy back to rootPos with its
 * repaired look.
 */
using UnityEngine;




namespace WBench
{
	public class DummyPart : BasePart
	{
		public Transform rootPos;
		public bool isSwitched = false;
		
		public override void Init (IVariantPart list, WorkbenchTable controller)
		{
			base.Init (list, controller);
		}
		
		public override void Start ()
		{
			base.Start ();
			// Passes null for both arguments, so listener stays null for a dummy.
			Init (null, null);
		}
		
		public override void Interact (BaseTable controller)
		{
			WorkbenchTable _controller = controller as WorkbenchTable;
			// Without an active variant there is nothing to swap with.
			if(_controller.currentVariant == null)
				return;
			
			var cachedPart = _controller.currentVariant.relocatedParts.Find (c => c.TypeOfPart == this.TypeOfPart);
			//assigning dummy position to the brokenPart's position
			if(cachedPart != null)
			{
				transform.position = cachedPart.transform.position;
				transform.rotation = cachedPart.transform.rotation;
				
				// The player ends up holding the real part while the dummy takes its place.
				_controller.grabController.GrabItem (cachedPart.interactable);
				
				_controller.currentVariant.HideShadows ();
				cachedPart.switchedPart = this;
				cachedPart.OnSwitchWithDummy ();
				cachedPart.StartIndication ();
				
				// Takes the world scale of the real part and sets it as this local scale, so the
				// two look the same size only when the dummy has no scaled parent.
				Vector3 scaleVector = cachedPart.transform.lossyScale;
				transform.localScale = new Vector3 (scaleVector.x, scaleVector.y, scaleVector.z);
				isSwitched = true;
				
				partMesh.material = BrokenMaterial;
			}
			
		}
		
		public void ResetPosition()
		{
			transform.position = rootPos.position;
			transform.rotation = rootPos.rotation;
			
			partMesh.material = repairedMaterial;
		}
		
	}
}
