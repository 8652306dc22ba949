/*
 * Radial gamepad hotbar: while the hotbar button is held outside the third-person camera, it hides
 * the regular hotbar and copies its slots into radial slots. Each frame it maps the look-stick
 * direction to a slot angle. A changed pick is held as a candidate for slotConfirmationDelay
 * seconds before it replaces the highlighted slot. On release, Hide asks the game hotbar to select
 * that slot. Show and Hide share the saved floater flags, the camera sensitivity and an
 * animator-shutdown coroutine that Show must cancel. The angle checks depend on the half-angle
 * fields computed in Awake.
 */
using Evlemex.OccupyMars.Common;
using Evlemex.OccupyMars.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.UI.Hotbar
{
    [RequireComponent(typeof(Animator))]
    public class GamepadHotbarController : MonoSingleton<GamepadHotbarController>
    {
        /// <summary>
        /// Index of the centre slot used when the stick points at no item; it maps to
        /// nonSelectableSlot, not into slots.
        /// </summary>
        private const int NON_SELECTABLE_SLOT = -1;
        private const float FULL_ROTATION = 360.0f;
        private const float SPHERE_RADIUS = 10.0f;
        /// <summary>
        /// Nothing highlighted at all; kept distinct from NON_SELECTABLE_SLOT, and Hide selects no
        /// item in either case.
        /// </summary>
        private const int NO_SELECTION = -2;

        [SerializeField] private GameObject hotbar;
        [SerializeField] private List<UIFloater> floaters;

        [Header("Events")]

        [SerializeField] private UnityEvent onShow;
        [SerializeField] private UnityEvent onHide;
        [SerializeField] private bool blockCameraRotationFully;

        [Header("Parameters")]

        [SerializeField] private bool resetSelectionOnNone = true;
        [SerializeField, Range(0.0f, 1.0f)] private float blockedCameraRotation = 0.1f;

        [Header("Slots")]

        [SerializeField] private HotbarSlot nonSelectableSlot;
        [SerializeField] private List<HotbarSlot> slots;

        [Header("Selection")]

        [SerializeField, Range(2, 8)] private int itemsCount;
        [SerializeField, Range(0.0f, 0.5f)] private float slotConfirmationDelay;
        /// <summary>
        /// The raw stick magnitude must exceed this before a new pick starts or a pending candidate
        /// is updated.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)] private float selectionPowerThreshold;
        [SerializeField, Range(0.0f, FULL_ROTATION)] private float startAngle;
        [SerializeField, Range(0.0f, FULL_ROTATION)] private float rangeAngle;
        [SerializeField, Range(-FULL_ROTATION, FULL_ROTATION)] private float slotExtensionAngle;
        /// <summary>
        /// Margin added around the currently highlighted slot, half on each side, so that drift
        /// near its border does not switch slots.
        /// </summary>
        [SerializeField, Range(0.0f, FULL_ROTATION)] private float slotPrecissionAngle;
        /// <summary>
        /// Angle trimmed from rangeAngle, half at each end, before the slot centres are spread
        /// across what remains.
        /// </summary>
        [SerializeField, Range(0.0f, FULL_ROTATION)] private float nonSelectionAngleExtension;

        [Header("Visual")]

        [SerializeField] private float radiusMax;
        [SerializeField] private float radiusMin;
        [SerializeField] private AnimationCurve showAnimation;
        [SerializeField] private AnimationCurve hideAnimation;

        [Space]
        [Header("Test")]

        [SerializeField] private bool testDirectionShow;
        [SerializeField, Range(0.0f, 1.0f)] private float testProgress;

        public bool Hidden { get; private set; } = true;

        /// <summary>
        /// Candidate slot waiting for confirmation; NO_SELECTION when none is pending.
        /// </summary>
        private int lastNonConfirmedSlot = NO_SELECTION;
        private int selectionIndex = NO_SELECTION;
        private bool waitingForConfirmation;
        private float confirmationTimeLeft;

        /// <summary>
        /// Enabled flags of the floaters, saved by Show and restored by Hide; index-aligned with
        /// floaters.
        /// </summary>
        private bool[] floatersPreviousStates;

        private bool interactionBlocked;
        /// <summary>
        /// Blocking while the hotbar is open closes it at once without selecting an item, and while
        /// blocked Update will not open it.
        /// </summary>
        public bool InteractionBlocked
        {
            get
            {
                return interactionBlocked;
            }
            set
            {
                if (value == interactionBlocked)
                    return;
                interactionBlocked = value;

                if (interactionBlocked && !Hidden)
                    HideImmediate(false);
            }
        }

        /// <summary>
        /// Set by HideImmediate so that OnHide skips disabling slots that are already disabled.
        /// </summary>
        private bool immediateClose;
        private Animator animator;

        /// <summary>
        /// Half-angles derived from inspector values, cached in Awake and recomputed in
        /// OnDrawGizmosSelected.
        /// </summary>
        private float halfSlotPrecisionAngle;
        private float halfNonSelectionAngle;
        private float halfExtensionAngle;
        private float halfSlotAngle;
        private float angleStep;

        private static int ANIMATION_HIDE = Animator.StringToHash("Hide");
        private static int ANIMATION_SHOW = Animator.StringToHash("Show");

        private void Awake()
        {
            animator = GetComponent<Animator>();
            animator.enabled = false;

            if (hotbar == null)
                Debug.Log("HotbarController: hotbar isn't attached.");

            floatersPreviousStates = new bool[floaters.Count];

            // Example: rangeAngle 180, nonSelectionAngleExtension 20 and itemsCount 4 give
            // angleStep 40 and halfSlotAngle 20.
            angleStep = (rangeAngle - nonSelectionAngleExtension) / itemsCount;
            halfNonSelectionAngle = nonSelectionAngleExtension * 0.5f;
            halfSlotPrecisionAngle = slotPrecissionAngle * 0.5f;
            halfExtensionAngle = slotExtensionAngle * 0.5f;
            halfSlotAngle = angleStep * 0.5f;
        }

        private void Update()
        {
            // In third-person camera mode the radial hotbar is neither opened, closed nor updated.
            if (UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
                return;

            // Holding the hotbar button opens it; releasing it closes the hotbar and selects the
            // highlighted item.
            var showHotbar = UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarPlayerMovement.gamepadHotbar;
            if (showHotbar && Hidden && !interactionBlocked)
            {
                Show();
            }
            else if (!showHotbar && !Hidden)
            {
                Hide(true);
            }

            if (!Hidden)
            {
                Vector2 newDir = new Vector2(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.lookHorizontal, UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.lookVertical);
                // A centred stick gives the centre slot when resetSelectionOnNone is set;
                // otherwise it keeps the pending candidate.
                int selected = newDir != Vector2.zero ? GetSelectionIndex(newDir.normalized, selectionIndex) : (resetSelectionOnNone ? NON_SELECTABLE_SLOT : lastNonConfirmedSlot);

                // During the wait the candidate follows the stick until the delay runs out, and
                // then it is committed below. Example: with a 0.2 s delay, sweeping from slot 1
                // across slot 2 toward slot 3 commits whichever slot the stick points at once 0.2
                // s have passed.
                if (waitingForConfirmation)
                {
                    if (confirmationTimeLeft > 0.0f)
                    {
                        confirmationTimeLeft -= Time.deltaTime;

                        if (selected != NO_SELECTION && newDir.magnitude > selectionPowerThreshold)
                        {
                            lastNonConfirmedSlot = selected;
                        }

                        return;
                    }

                    confirmationTimeLeft = 0.0f;
                    selected = lastNonConfirmedSlot;
                    lastNonConfirmedSlot = NO_SELECTION;
                }
                else
                {
                    // Outside a wait, a weak or centred stick changes nothing, so the current
                    // highlight stays.
                    if (newDir.magnitude <= selectionPowerThreshold)
                        return;
                }

                // A new pick is not applied at once; it starts the confirmation wait first.
                if (selected != selectionIndex && !waitingForConfirmation)
                {
                    waitingForConfirmation = true;
                    lastNonConfirmedSlot = selected;
                    confirmationTimeLeft = slotConfirmationDelay;
                    return;
                }

                // A wait that ends on nothing, or on the slot already highlighted, simply ends.
                if (selected == NO_SELECTION || selected == selectionIndex)
                {
                    waitingForConfirmation = false;
                    return;
                }

                // The old highlight is cleared before the new one is set, with index -1 meaning
                // nonSelectableSlot.
                if (selectionIndex != NO_SELECTION)
                {
                    var oldSlot = selectionIndex == NON_SELECTABLE_SLOT ? nonSelectableSlot : slots[selectionIndex];
                    oldSlot.Unselect();
                }

                var newSlot = selected == NON_SELECTABLE_SLOT ? nonSelectableSlot : slots[selected];
                newSlot.Select();

                selectionIndex = selected;
                waitingForConfirmation = false;
            }
        }

        /// <summary>
        /// Editor preview: it draws the item positions at the radius that the show or hide curve
        /// gives at testProgress. It then draws white slot borders and red widened precision
        /// borders for each item.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            var points = GeneratePoints();

            float animationValue = testDirectionShow ? showAnimation.Evaluate(testProgress) : hideAnimation.Evaluate(testProgress);

            float radius = Mathf.Lerp(radiusMin, radiusMax, animationValue);

            foreach (var p in points)
            {
                Gizmos.DrawWireSphere(transform.position + Vector3.Scale(p, new Vector3(1, 1) * radius), SPHERE_RADIUS);
            }

            // Recomputed from the current inspector values, since the editor can call this method
            // without Awake having run.
            angleStep = (rangeAngle - nonSelectionAngleExtension) / itemsCount;
            halfNonSelectionAngle = nonSelectionAngleExtension * 0.5f;
            halfSlotPrecisionAngle = slotPrecissionAngle * 0.5f;
            halfExtensionAngle = slotExtensionAngle * 0.5f;
            halfSlotAngle = angleStep * 0.5f;

            for (int i = 0; i < itemsCount; i++)
            {
                float angle = startAngle + halfNonSelectionAngle + i / (float)(itemsCount - 1) * (rangeAngle - nonSelectionAngleExtension);
                float slotStart = (angle - halfSlotAngle - halfExtensionAngle) % FULL_ROTATION;

                if (slotStart < 0.0f) slotStart = FULL_ROTATION + slotStart;

                float slotEnd = (angle + halfSlotAngle + halfExtensionAngle) % FULL_ROTATION;


                float slotPrecisionStart = (slotStart - halfSlotPrecisionAngle) % FULL_ROTATION;

                if (slotPrecisionStart < 0.0f) slotPrecisionStart = FULL_ROTATION + slotPrecisionStart;

                float slotPrecisionEnd = (slotEnd + halfSlotPrecisionAngle) % FULL_ROTATION;

                Vector3 from = transform.position;
                DrawLine(from, slotStart, radius, Color.white);
                DrawLine(from, slotEnd, radius, Color.white);
                DrawLine(from, slotPrecisionStart, radius, Color.red);
                DrawLine(from, slotPrecisionEnd, radius, Color.red);
            }
        }

        /// <summary>
        /// Clears every highlight and deactivates every radial slot, including the centre one.
        /// </summary>
        private void DisableSlots()
        {
            foreach (var s in slots)
            {
                s.Unselect();
                s.GameObject.SetActive(false);
            }

            nonSelectableSlot.Unselect();
            nonSelectableSlot.GameObject.SetActive(false);
        }

        /// <summary>
        /// slots must hold at least as many entries as the game hotbar has slots, because slots is
        /// indexed with the hotbar's count.
        /// </summary>
        private void InitializeFromHotbat()
        {
            var hotbar = UltimateSurvivalMod.GameControllerSecond.hotbar;

            for (int i = 0; i < hotbar.m_HotbarSlots.Count; i++)
            {
                var slot = slots[i];
                hotbar.m_HotbarSlots[i].Copy(ref slot.Slot);
                slot.Slot.Refresh();
            }
        }

        /// <summary>
        /// Compass-style angle in [0, 360): Atan2(x, y) puts 0 at up and grows clockwise. Example:
        /// (1,0) gives 90, (0,1) gives 0, and (-1,0) gives -90, which becomes 270.
        /// </summary>
        private float FindDegree(Vector2 direction)
        {
            float result = (float)(Mathf.Atan2(direction.x, direction.y) / Math.PI * 180);

            if (result < 0)
            {
                result += FULL_ROTATION;
            }
            return result;
        }

        /// <summary>
        /// Unit-circle positions for the gizmo, spread from startAngle across the full rangeAngle,
        /// using the same angle convention as FindDegree.
        /// </summary>
        private IEnumerable<Vector3> GeneratePoints()
        {
            return Enumerable.Range(0, itemsCount).Select(i => new Vector3(Mathf.Sin((startAngle + i / (float)(itemsCount - 1) * rangeAngle) * Mathf.Deg2Rad),
                                                                           Mathf.Cos((startAngle + i / (float)(itemsCount - 1) * rangeAngle) * Mathf.Deg2Rad),
                                                                           transform.position.z));
        }

        /// <summary>
        /// The current slot is tested first against its widened precision range so that it sticks
        /// near its borders. The other slots are tested against their plain ranges, and the first
        /// match wins. A direction outside every slot returns NON_SELECTABLE_SLOT.
        /// </summary>
        private int GetSelectionIndex(Vector2 direction, int oldSelection)
        {
            float angle = FindDegree(direction) % FULL_ROTATION;

            if (oldSelection != NO_SELECTION && oldSelection != NON_SELECTABLE_SLOT && IsInRange(oldSelection, angle, true))
            {
                return oldSelection;
            }

            for (int i = 0; i < itemsCount; i++)
            {
                if (i != oldSelection && IsInRange(i, angle))
                {
                    return i;
                }
            }

            return NON_SELECTABLE_SLOT;
        }

        /// <summary>
        /// Inclusive test that also handles ranges crossing 0. Example: with left 350 and right 10,
        /// both 5 and 355 are inside, while 180 is not.
        /// </summary>
        private bool IsBetween(float angleLeft, float angleRight, float angleToCheck)
        {
            return (angleLeft <= angleRight && (angleToCheck >= angleLeft) && (angleToCheck <= angleRight)) || // If: [Left, Right] -> (" . | . ")
                   (angleLeft > angleRight && ((angleToCheck >= angleLeft) || (angleToCheck <= angleRight))); // If [Left, Right] -> (" . | " . has been cut in 360 -> 0)
        }

        /// <summary>
        /// Draws a ray from the given point in the FindDegree angle convention and restores the
        /// previous gizmo color afterwards.
        /// </summary>
        private void DrawLine(Vector3 from, float directionAngle, float length, Color color)
        {
            var backup = Gizmos.color;
            Gizmos.color = color;
            Gizmos.DrawLine(from, from + Vector3.Scale(new Vector3(Mathf.Sin(directionAngle * Mathf.Deg2Rad), Mathf.Cos(directionAngle * Mathf.Deg2Rad)), new Vector3(1, 1) * length));
            Gizmos.color = backup;
        }

        /// <summary>
        /// The slot centre is startAngle plus half the non-selection angle plus the slot's share of
        /// the remaining range. The borders are the centre ± half a slot ± half the extension.
        /// Example: startAngle 0, range 180, non-selection 20, 4 items and extension 0 give slot 0
        /// a centre of 10, a start of -10 that wraps to 350, and an end of 30.
        /// </summary>
        private bool IsInRange(int slotIndex, float selectionAngle, bool checkWithPrecision = false)
        {
            float angle = startAngle + halfNonSelectionAngle + slotIndex / (float)(itemsCount - 1) * (rangeAngle - nonSelectionAngleExtension);
            float slotStart = (angle - halfSlotAngle - halfExtensionAngle) % FULL_ROTATION;

            // C# % keeps the sign of the dividend, so a negative result is shifted up by a full
            // turn.
            if (slotStart < 0.0f) slotStart = FULL_ROTATION + slotStart;

            float slotEnd = (angle + halfSlotAngle + halfExtensionAngle) % FULL_ROTATION;

            if (!checkWithPrecision)
            {
                return IsBetween(slotStart, slotEnd, selectionAngle);
            }

            // Widens the range by half the precision angle on each side, with the same wrap
            // handling.
            float slotPrecisionStart = (slotStart - halfSlotPrecisionAngle) % FULL_ROTATION;

            if (slotPrecisionStart < 0.0f) slotPrecisionStart = FULL_ROTATION + slotPrecisionStart;

            float slotPrecisionEnd = (slotEnd + halfSlotPrecisionAngle) % FULL_ROTATION;

            return IsBetween(slotPrecisionStart, slotPrecisionEnd, selectionAngle);
        }

        /// <summary>
        /// Does nothing if already shown. Floater states and camera sensitivity set here are undone
        /// by Hide. Any pending animator shutdown is cancelled so it cannot turn the animator off
        /// during the Show animation.
        /// </summary>
        public void Show()
        {
            if (!Hidden)
                return;

            Hidden = false;
            InitializeFromHotbat();

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].GameObject.SetActive(true);
            }

            nonSelectableSlot.GameObject.SetActive(true);

            if (hotbar != null)
                hotbar.SetActive(false);

            for (int i = 0; i < floaters.Count; i++)
            {
                if (floaters[i])
                {
                    floatersPreviousStates[i] = floaters[i].enabled;
                    floaters[i].enabled = false;
                }
            }

            // 0 stops camera rotation entirely; otherwise the camera still turns at the reduced
            // blockedCameraRotation factor while the stick aims the selection.
            MouseLook.Instance.SensitivityScale = blockCameraRotationFully ? 0.0f : blockedCameraRotation;

            onShow.Invoke();

            if (disableAnimatorCoroutine != null)
            {
                StopCoroutine(disableAnimatorCoroutine);
                disableAnimatorCoroutine = null;
            }

            animator.enabled = true;
            animator.SetTrigger(ANIMATION_SHOW);
        }

        /// <summary>
        /// Seconds that the hide coroutine waits before turning the animator off.
        /// </summary>
        private float disableAnimatorDelay = 2.0f;

        /// <summary>
        /// Does nothing if already hidden. It starts the hide animation and a delayed animator
        /// shutdown, and it can select the highlighted item in the game hotbar. It then resets all
        /// selection state so that the next Show starts with nothing highlighted. Slots are
        /// deactivated later by OnHide, or earlier by HideImmediate.
        /// </summary>
        public void Hide(bool selectItem = true)
        {
            if (Hidden)
                return;

            Hidden = true;

            onHide.Invoke();

            if (disableAnimatorCoroutine != null)
            {
                StopCoroutine(disableAnimatorCoroutine);
                disableAnimatorCoroutine = null;
            }

            animator.SetTrigger(ANIMATION_HIDE);
            disableAnimatorCoroutine = StartCoroutine(DisableAnimatorOverTime());

            // Only real item slots are passed on; the centre slot and no selection select nothing.
            if (selectItem && selectionIndex != NON_SELECTABLE_SLOT && selectionIndex != NO_SELECTION)
            {
                UltimateSurvivalMod.GameControllerSecond.hotbar.TrySelectSlot(selectionIndex);
            }

            lastNonConfirmedSlot = NO_SELECTION;
            waitingForConfirmation = false;
            selectionIndex = NO_SELECTION;
            confirmationTimeLeft = 0.0f;

            if (hotbar != null)
                hotbar.SetActive(true);

            for (int i = 0; i < floaters.Count; i++)
            {
                if (floaters[i])
                    floaters[i].enabled = floatersPreviousStates[i];
            }

            MouseLook.Instance.SensitivityScale = 1.0f;
        }

        /// <summary>
        /// Deactivates the slots at once instead of leaving that to OnHide, and flags
        /// immediateClose so that OnHide skips a second DisableSlots.
        /// </summary>
        public void HideImmediate(bool selectItem = true)
        {
            if (Hidden)
                return;

            immediateClose = true;
            DisableSlots();
            Hide(selectItem);
        }

        Coroutine disableAnimatorCoroutine = null;

        /// <summary>
        /// Clears its own handle when it finishes, so a non-null handle means a shutdown is still
        /// pending.
        /// </summary>
        private IEnumerator DisableAnimatorOverTime()
        {
            yield return new WaitForSeconds(disableAnimatorDelay);
            yield return new WaitForSeconds(animator.GetCurrentAnimatorClipInfo(0).Length);
            animator.enabled = false;
            disableAnimatorCoroutine = null;
        }

        public void OnShow()
        {
        }

        /// <summary>
        /// Disables the slots unless HideImmediate already did; in that case it only resets the
        /// flag.
        /// </summary>
        public void OnHide()
        {
            if (immediateClose)
            {
                immediateClose = false;
                return;
            }

            DisableSlots();
        }
    }
}
