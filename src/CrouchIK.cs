/*
 * Tweens this object's local pose between a normal pose, a crouch pose and a tool-use pose for the
 * local player. Start caches the normal pose and subscribes to crouch start and stop, to
 * camera-type changes and to tool work status, and OnDestroy removes the camera and tool
 * subscriptions.
 */
using DG.Tweening;
using UltimateSurvival;
using UnityEngine;

public class CrouchIK : MonoBehaviour
{
	public Vector3 position;
	public Vector3 rotation;
	private Vector3 normalPosition;
	private Vector3 normalRotation;

	[Space(5f)] public Vector3 usingToolPosition;
	public Vector3 usingToolRotation;

	private CameraTypeToggler _CameraType;
	private bool isSetting;

	[Space(5f), SerializeField] bool hardSetter;
	[SerializeField] private bool usingToolStatus;

	void Start()
	{
		normalPosition = transform.localPosition;
		normalRotation = transform.localEulerAngles;
		GameController.LocalPlayer.Crouch.AddStartListener(StartCrouch);
		GameController.LocalPlayer.Crouch.AddStopListener(StopCrouch);

		_CameraType = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
		CameraTypeToggler.OnCameraChange += CameraChange;
		PlayerAnimatorController.Instance.OnToolWorkStatusChange += WorkStatusChanges;
	}

	void StartCrouch()
	{
		// The crouch tween is skipped in third person. CameraChange instead snaps to the crouch
		// pose on a switch back to first person while the player is still crouching.
		if (_CameraType.cameraType == CameraTypeToggler.CameraType.TPP) return;
		isSetting = true;
		transform.DOLocalMove(position, 1f).OnComplete(Done);
		transform.DOLocalRotate(rotation, 1f);
	}
	void StopCrouch()
	{
		if (_CameraType.cameraType == CameraTypeToggler.CameraType.TPP) return;
		isSetting = true;
		transform.DOLocalMove(normalPosition, 1f).OnComplete(Done);
		transform.DOLocalRotate(normalRotation, 1f);
	}

	void Done()
	{
		isSetting = false;
	}

	void WorkStatusChanges(bool status)
	{
		usingToolStatus = status;
		// The tool pose takes priority while a tool is in use. When use ends, the tween goes back
		// to the crouch pose or the normal pose, depending on whether the player is still
		// crouching.
		if (status) {
			transform.DOLocalMove(usingToolPosition, 1f);
			transform.DOLocalRotate(usingToolRotation, 1f);
		} else {
			if (GameController.LocalPlayer.Crouch.Active) {
				transform.DOLocalMove(position, 1f);
				transform.DOLocalRotate(rotation, 1f);
			} else {
				transform.DOLocalMove(normalPosition, 1f).OnComplete(Done);
				transform.DOLocalRotate(normalRotation, 1f);
			}
		}
	}

	void CameraChange(CameraTypeToggler.CameraType type)
	{
		if (GameController.LocalPlayer.Crouch.Active && type == CameraTypeToggler.CameraType.FPP) {
			transform.localPosition = position;
			transform.localEulerAngles = rotation;
		}
	}

	void OnDestroy()
	{
		CameraTypeToggler.OnCameraChange -= CameraChange;
		PlayerAnimatorController.Instance.OnToolWorkStatusChange -= WorkStatusChanges;
	}
}
