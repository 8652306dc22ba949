/*
 * Rotates a profile avatar by mouse drag or the gamepad horizontal axis, and zooms a camera
 * between two anchor transforms by scroll wheel, gamepad vertical axis or the zoom buttons. Input
 * only changes a target zoom level. A coroutine started in OnEnable moves a smoothed copy of that
 * level toward the target each frame. From the smoothed level it places the camera and resizes the
 * rotation collider. OnDisable zeroes the target, stops the coroutine and snaps the camera back to
 * the zoom-out anchor, so each enable starts fully zoomed out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerProfileAvatarViewControl : MonoBehaviour, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float rotationSpeedModifier = 5;
    [SerializeField] private float zoomPadSpeedModifier = 1;
    [SerializeField] private float rotationPadSpeedModifier = 5;
    [SerializeField] private Transform playerAvatar;
    [SerializeField] private AnimationCurve transitionAnimationCurve;
    [SerializeField] private AnimationCurve colliderShrinkCurve;
    [SerializeField] private Transform cameraZoomOutPos;
    [SerializeField] private Transform cameraZoomInPos;
    [SerializeField] private GameObject movedCamera;
    [SerializeField] private BoxCollider rotationCollider;
    [SerializeField] private Vector3 startingRot;
    /// <summary>
    /// Zoom levels run from 0 at the zoom-out anchor to 1 at the zoom-in anchor.
    /// </summary>
    private const float maxZoom = 1;
    private const float minZoom = 0;

    /// <summary>
    /// Target level, kept in 0..1 and cut to hundredths by ClampScrollValues after every change.
    /// </summary>
    private float currentZoomLevel;
    [SerializeField] private bool isPointerOver;

    [SerializeField] private PlayerProfileNavigation playerProfileNav;
    public void OnDrag(PointerEventData eventData)
    {
        RotatePlayer(eventData);
    }

    private void OnEnable()
    {
        // Resets this object's own local rotation, not the avatar's, so the view starts from the
        // same angle on each enable.
        transform.localRotation = Quaternion.Euler(startingRot);
        currentZoomLevel = 0;

        StartCoroutine(ZoomOverTime());
    }

    private void OnDisable()
    {
        currentZoomLevel = 0;
        ResetZooming();
    }

    private void ResetZooming()
    {
        // Stopping ZoomOverTime first keeps it from moving the camera off the anchor after the
        // snap; OnEnable restarts it with the smoothed level at 0, which matches this pose.
        StopAllCoroutines();
        movedCamera.transform.position = cameraZoomOutPos.position;
        movedCamera.transform.rotation = cameraZoomOutPos.rotation;
    }

    /// <summary>
    /// Jumps the target straight to full zoom; the camera still eases there through the coroutine.
    /// </summary>
    public void zoomUp()
    {
        currentZoomLevel = 1;
        ClampScrollValues();
    }

    public void zoomDown()
    {
        currentZoomLevel = 0;
        ClampScrollValues();
    }

    private void Update()
    {
        // The mouse wheel counts only while the pointer is over this element and the last used
        // device is not a joystick.
        if (isPointerOver && PadDetector.Instance.GetLastUsedDevice().type != Rewired.ControllerType.Joystick)
        {
            PollScrollInput();
        }

        // Values within 0.15 of zero are treated as stick noise and ignored.
        if (Mathf.Abs(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical) > .15f)
        {
            GamePadScrollInput();
        }

        if (Mathf.Abs(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollHorizontal) > .15f)
        {
            RotatePlayerGamepad();
        }
    }

    private void GamePadScrollInput()
    {
        float scrollDelta = UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollVertical;
        scrollDelta *= zoomPadSpeedModifier;
        // The axis value goes straight onto the target without deltaTime, e.g. 0.5 with modifier 1
        // adds 0.5 in one frame before clamping.
        currentZoomLevel += scrollDelta;
        ClampScrollValues();
    }

    private void RotatePlayerGamepad()
    {
        float yRot = UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.scrollHorizontal * Time.deltaTime * rotationPadSpeedModifier;
        Vector3 rotation = playerAvatar.rotation.eulerAngles + new Vector3(0, yRot, 0);
        playerAvatar.rotation = Quaternion.Euler(rotation);
    }

    private void PollScrollInput()
    {
        float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
        currentZoomLevel += scrollDelta;
        ClampScrollValues();
    }

    private void ClampScrollValues()
    {
        float preciseZoomValue = ClampZoomValue(currentZoomLevel);
        currentZoomLevel = preciseZoomValue;
    }

    private void RotatePlayer(PointerEventData eventData)
    {
        // The drag delta is negated, so dragging right lowers the yaw; the gamepad path keeps the
        // axis sign.
        float yRot = -eventData.delta.x * Time.deltaTime * rotationSpeedModifier;
        Vector3 rotation = playerAvatar.rotation.eulerAngles + new Vector3(0, yRot, 0);
        playerAvatar.rotation = Quaternion.Euler(rotation);
    }

    private IEnumerator ZoomOverTime()
    {
        float smoothZoomLevel = 0;
        while (true)
        {
            float scrollSpeedUp = CalculateScrollSpeedUp(smoothZoomLevel);

            PerformTransition(ref smoothZoomLevel, scrollSpeedUp);

            yield return null;
        }
    }

    private void PerformTransition(ref float smoothZoomLevel, float scrollSpeedUp)
    {
        // Once the smoothed level reaches the target, the camera and collider are left untouched.
        if (Mathf.Approximately(smoothZoomLevel, currentZoomLevel))
            return;

        if (smoothZoomLevel < currentZoomLevel && smoothZoomLevel < maxZoom)
        {
            // The step is 0.01 plus a speed-up that grows with the remaining distance, so large
            // jumps start fast and slow near the target.
            smoothZoomLevel += 0.01f + scrollSpeedUp;
            smoothZoomLevel = ClampZoomValue(smoothZoomLevel);

            ApplyCameraZoom(smoothZoomLevel);
        }
        else if (smoothZoomLevel > currentZoomLevel && smoothZoomLevel > minZoom)
        {
            smoothZoomLevel -= 0.01f + scrollSpeedUp;
            smoothZoomLevel = ClampZoomValue(smoothZoomLevel);

            ApplyCameraZoom(smoothZoomLevel);
        }
    }

    private static float ClampZoomValue(float smoothZoomLevel)
    {
        smoothZoomLevel = Mathf.Clamp(smoothZoomLevel, minZoom, maxZoom);
        // Truncates toward zero to two decimals, e.g. 0.237 becomes 0.23.
        smoothZoomLevel = (int)(smoothZoomLevel * 100) / 100f;

        return smoothZoomLevel;
    }

    private float CalculateScrollSpeedUp(float smoothZoomLevel)
    {
        // A tenth of the remaining distance, cut to hundredths: a distance of 1 gives 0.1, a step
        // of 0.11. Any distance under 0.1 gives 0, leaving the plain 0.01 step.
        return (int)(Mathf.Abs(currentZoomLevel - smoothZoomLevel) / 10f * 100) / 100f;
    }

    private void ApplyCameraZoom(float smoothZoomLevel)
    {
        MoveCamera(smoothZoomLevel);
        ScaleRotationCollider(smoothZoomLevel);
    }

    private void ScaleRotationCollider(float smoothZoomLevel)
    {
        float colliderSizeXZ = colliderShrinkCurve.Evaluate(smoothZoomLevel);
        // The collider's X and Z sizes follow the curve at the current zoom; its height stays
        // fixed at 3.
        rotationCollider.size = new Vector3(colliderSizeXZ, 3, colliderSizeXZ);
    }

    private void MoveCamera(float smoothZoomLevel)
    {
        float transitionZoomLevel = transitionAnimationCurve.Evaluate(smoothZoomLevel);
        // The curve reshapes the zoom level before interpolation; Vector3.Slerp blends the two
        // positions as vectors from the world origin, not along a straight line.
        movedCamera.transform.position = Vector3.Slerp(cameraZoomOutPos.position, cameraZoomInPos.position, transitionZoomLevel);
        movedCamera.transform.rotation = Quaternion.Slerp(cameraZoomOutPos.rotation, cameraZoomInPos.rotation, transitionZoomLevel);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointerOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointerOver = false;
    }
}
