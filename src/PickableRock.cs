/*
 * A pickup rock that, while dragged, turns off its colliders, locks the camera in first person,
 * and either clamps an oversized rock to unit scale or moves a small one toward PickupPoint. When
 * the drag ends, it restores the colliders, the camera and the cached scale.
 */
using UltimateSurvival;
using UnityEngine;

public class PickableRock : ItemPickup
{
	private Vector3 cachedScale = Vector3.zero;

	public Transform PickupPoint;

	private void UpdateDragPosition(float addOffset)
	{
		dragPosition = new Vector3(0f, 0f, base.transform.localScale.z + addOffset);
	}

	public override bool baseMethodsOnIteract()
	{
		if (rigid == null)
		{
			rigid = GetComponent<Rigidbody>();
		}
		return base.baseMethodsOnIteract();
	}

	public override bool doOnTimeEnd(PlayerEventHandler player)
	{
		return false;
	}

	/// <summary>
	/// The scale is cached before any change so that endDragFunc can restore it; a cachedScale of
	/// zero means there is nothing to restore.
	/// </summary>
	protected override void Rescale()
	{
		ToggleColliders(false);
		var cameraTypeToggler = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler;
		PlayerAnimatorController.Instance.CacheAndBlockCamera(cameraTypeToggler.cameraType);
		if (cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
		{
            cameraTypeToggler.ChangeCameraForce();
		}
		
		cachedScale = base.transform.localScale;
		// If any axis is above 1, the rock snaps to unit scale; for example, (2, 0.5, 0.5) becomes
		// (1, 1, 1), while (0.5, 0.5, 0.5) keeps its scale and is repositioned instead.
		if (base.transform.localScale.x > 1f || base.transform.localScale.y > 1f ||
		    base.transform.localScale.z > 1f)
		{
			base.transform.localScale = Vector3.one;
		}
		else
		{
			Reposition();
		}
	}

	protected override bool endDragFunc()
	{
		ToggleColliders(true);
		PlayerAnimatorController.Instance.LoadAndUnlockCamera();
		// Restores the scale only when one was cached and some axis is at least 1, as after
		// clamping; a small rock that was only moved keeps its current scale.
		if (cachedScale != Vector3.zero && (base.transform.localScale.x >= 1f ||
		    base.transform.localScale.y >= 1f || base.transform.localScale.z >= 1f))
		{
			base.transform.localScale = cachedScale;
			cachedScale = Vector3.zero;
		}

		return base.endDragFunc();
	}

	private void Reposition()
	{
		// Without a pickup point, a small rock stays where it is.
		if (PickupPoint == null)
		{
			return;
		}

		var itemToPickupPointPosition = PickupPoint.position - base.transform.position;
		// via is the geometric mean of the scale. For scale (0.5, 0.5, 0.5), via = 0.5 and inverseMeanScale = 2.
		var via = Mathf.Pow(
			base.transform.localScale.x * base.transform.localScale.y * base.transform.localScale.z,
			1.0f / 3.0f);
		var inverseMeanScale = 1f / via;
		// This equals offset * (inverseMeanScale - 1): with inverseMeanScale = 2 the rock moves the full offset, onto the pickup
		// point.
		var positionShift = (PickupPoint.transform.position + itemToPickupPointPosition * inverseMeanScale -
		            itemToPickupPointPosition) - PickupPoint.position;
		base.transform.position += positionShift;
	}

	public override void initSave()
	{
	}
}
