/*
 * Drives a robot's movement and errands: it picks gears to approach a target, tracks whether the
 * target can be reached, and finds recharge points, shredders, pickable items and free ground
 * nearby. GoToTarget runs repeatedly and moves the speed gear one step at a time toward the gear
 * that suits the distance, turning angle and any obstacle ahead. SetTarget starts the
 * CheckReachable coroutine, which times the approach and records failed target positions in
 * unreachableTargetsPos. IsUnreachable, GetClosestPoint and FindPickableItem then skip those
 * positions. The Find* searches share the spottyTargets list, so each search clears and replaces
 * the result of the one before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.AI;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Component that works on its spottyAI, which supplies the navigation agent, surface controller,
/// power hub and inventory used by every routine below.
/// </summary>
public class SpottyTargetController : MonoBehaviour
{
    /// <summary>
    /// Robot that this controller steers; almost every method dereferences it, so it must be
    /// assigned in the Inspector.
    /// </summary>
    [SerializeField] private SpottyAI spottyAI;
    /// <summary>
    /// Radius of the overlap sphere in FindObjectsWithComponents, so it bounds every recharge,
    /// shredder and pickup search.
    /// </summary>
    [SerializeField] private float searchRadius = 30f;
    /// <summary>
    /// Must be ordered from highest speedState at index 0 down to the lowest at the end, with
    /// states running from Count-1 down to 0. GetMaxGear, GetMinGear and GetNextGear all index the
    /// list on that assumption.
    /// </summary>
    [SerializeField] private List<SpottyTargetController.SpeedGear> availableGears;
    /// <summary>
    /// Distance threshold read only by InPlayerViewRadius.
    /// </summary>
    [SerializeField] private float playerViewRadius = 50f;
    /// <summary>
    /// Gear last passed to spottyAI.SetSpeed. Start sets it to the lowest gear, and
    /// SelectAndSetSpeed keeps it in step.
    /// </summary>
    private SpottyTargetController.SpeedGear currentGear;
    private GameObject target;
    private GameObject targetPoint;
    /// <summary>
    /// Straight-line distance to the target. SetTarget and GoToTarget refresh it, and
    /// CheckReachable uses it to size its time budget.
    /// </summary>
    private float distanceToTarget;
    /// <summary>
    /// Seconds between progress checks in CheckReachable, and the unit of time charged when the
    /// robot is not closing in.
    /// </summary>
    [SerializeField] private float checkPositionTimeStep;
    /// <summary>
    /// Set false when SetTarget refuses a listed position or when CheckReachable times out.
    /// </summary>
    private bool isTargetReachable;
    /// <summary>
    /// Handle to the running CheckReachable, kept so a new SetTarget can stop the old check first.
    /// </summary>
    private Coroutine targetReachableCoroutine;

    /// <summary>
    /// Result of the latest search. Each Find* method clears this list in place, so a reference
    /// obtained earlier through SpottyTargets is emptied as well.
    /// </summary>
    private List<GameObject> spottyTargets = new List<GameObject>();
    /// <summary>
    /// World positions the robot failed to reach. It only grows, through CheckReachable, until
    /// SetTarget is called with clearUnreachableList.
    /// </summary>
    private List<Vector3> unreachableTargetsPos = new List<Vector3>();

    /// <summary>
    /// One speed gear; GoToTarget chooses among these by distance and surface angle and hands their
    /// values to spottyAI.SetSpeed.
    /// </summary>
    [Serializable]
    public class SpeedGear
    {
        /// <summary>
        /// Doubles as the gear's position counted from the slow end: 0 is the last list entry,
        /// Count-1 the first.
        /// </summary>
        public int speedState;
        //Shifting gear after crossing the distance to target. -1 means StopDistance.
        [Tooltip("Shifting gear after crossing the distance to target. -1 means StopDistance.")]
        public float distanceToSwitch;
        //Permissible angle magnitude value for shift gear. 0 means doesn't matter.
        [Tooltip("Permissible angle magnitude value for shift gear. 0 means doesn't matter.")]
        public float permissibleAngleMagnitude;
        /// <summary>
        /// Passed to SetSpeed as the movement speed cap. CheckReachable also takes half of the
        /// second-lowest gear's value as its estimated speed.
        /// </summary>
        public float maxMoveSpeed;
        /// <summary>
        /// Passed to SetSpeed as the animation speed cap for this gear.
        /// </summary>
        public float animationMaxSpeed;
        //Time to reach max speed or min speed of the current gear.
        [Tooltip("Time to reach max speed or min speed of the current gear.")]
        public float timeToReachMaxSpeed;
        //The greater value, then takes less time to rotate on surface.
        [Tooltip("The greater value, then takes less time to rotate on surface.")]
        public float supressionDivider;

        #region Methods On This SpeedGear

        /// <summary>
        /// Linear search matching the int speedState against a float with Mathf.Approximately.
        /// Returns the first match, or null when no gear has that state.
        /// </summary>
        public static SpeedGear GetGear(float speedState, List<SpottyTargetController.SpeedGear> gears)
        {
            foreach (var gear in gears)
            {
                if (Mathf.Approximately(gear.speedState, speedState)) return gear;
            }

            return null;
        }

        public static SpeedGear GetMaxGear(List<SpottyTargetController.SpeedGear> gears)
        {
            // Relies on the list order: index 0 holds the highest gear. An empty list throws here.
            return gears.ElementAt(0);
        }

        public static SpeedGear GetMinGear(List<SpottyTargetController.SpeedGear> gears)
        {
            // The last entry is the lowest gear, which also serves as the stop gear for
            // ForceStopMove.
            return gears.Last();
        }

        public SpottyTargetController.SpeedGear GetNextGear(bool next, List<SpottyTargetController.SpeedGear> gears)
        {
            // Converts speedState back to a list index. With 4 gears and speedState 1, index is
            // 4-2 = 2, so shifting up returns gears[1] and shifting down returns gears[3].
            int index = gears.Count - (speedState + 1);

            // Up means a smaller index. At the top or bottom gear the same gear is returned, so
            // repeated calls never leave the list.
            if (next && this != SpeedGear.GetMaxGear(gears))
            {
                return gears[index - 1];
            }
            else if (!next && this != SpeedGear.GetMinGear(gears))
            {
                return gears[index + 1];
            }

            return this;
        }

        #endregion

    }

    #region Getters

    public List<SpottyTargetController.SpeedGear> AvailableGears { get { return availableGears; } }
    public SpottyTargetController.SpeedGear CurrentGear { get { return currentGear; } }
    public GameObject Target { get { return target; } }
    public GameObject TargetPoint { get { return targetPoint; } }
    public float DistanceToTarget { get { return distanceToTarget; } }
    public float PlayerViewRadius { get { return playerViewRadius; } }
    public float SearchRadius { get { return searchRadius; } }
    public bool InPlayerViewRadius { get { return Vector3.Distance(spottyAI.transform.position, spottyAI.Player.transform.position) < playerViewRadius; } }
    public bool IsTargetReachable { get { return isTargetReachable; } }

    public List<GameObject> SpottyTargets { get { return spottyTargets; } }

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // Starts in the lowest gear; GoToTarget compares against currentGear, so it must not stay
        // null.
        currentGear = SpottyTargetController.SpeedGear.GetMinGear(availableGears);
    }

    public void SetTarget(GameObject target, bool isCheckReachable = true, bool clearUnreachableList = false)
    {
        // Stops any earlier reachability check so that it cannot mark a target it no longer
        // follows.
        if (targetReachableCoroutine != null)
        {
            StopCoroutine(targetReachableCoroutine);
            targetReachableCoroutine = null;
        }

        if (clearUnreachableList)
        {
            this.unreachableTargetsPos.Clear();
        }

        // A listed position leaves the previous target in place and only flags it unreachable.
        // Passing null skips this test.
        if (target && IsUnreachable(target.transform.position))
        {
            this.isTargetReachable = false;
            return;
        }

        Debug.Log(string.Format("=== {0}.SetTarget()", GetType()));
        this.isTargetReachable = true;
        this.target = target;

        // A null target clears the distance and returns before any check starts, so clearing a
        // target never starts a coroutine.
        if (target != null)
        {
            distanceToTarget = Vector3.Distance(target.transform.position, this.transform.position);
        }
        else
        {
            distanceToTarget = 0f;
            return;
        }

        if (isCheckReachable) this.targetReachableCoroutine = StartCoroutine(CheckReachable(target));
    }

    /// <summary>
    /// Compares with Unity's Vector3 equality, so the target must stand where it stood at failure.
    /// Even a slightly moved object is treated as a new target.
    /// </summary>
    public bool IsUnreachable(Vector3 targetPos)
    {
        foreach (var item in this.unreachableTargetsPos)
        {
            if (targetPos == item) return true;
        }
        return false;
    }

    /// <summary>
    /// Gives the robot a time budget derived from distance and heading and charges time only while
    /// it fails to get closer. Running out of budget away from the target marks the position
    /// unreachable.
    /// </summary>
    IEnumerator CheckReachable(GameObject target)
    {
        WaitForSeconds waitForTimeStep = new WaitForSeconds(checkPositionTimeStep);
        // Uses the angle between facing and target, so a target behind the robot gets a larger
        // budget.
        float angleToTarget = Vector3.Angle(target.transform.position - spottyAI.transform.position, spottyAI.transform.forward);
        //We estimate first half distance is moving on standard speed, and second half distance is moving on lower speed.
        float firstHalfDistance = distanceToTarget / 2f;
        // Scales the slow leg by heading: 45 degrees gives a full half, 90 degrees double. For 20
        // m at 45 degrees, both legs are 10 and fullDistance is 40.
        float secondHalfDistance = firstHalfDistance * (angleToTarget / 45f);
        //Time to reach first half distance.
        float firstHalf = firstHalfDistance * 2f;
        //Time to reach the second half distance for * 2. Because it's slower than first half distance.
        float secondHalf = secondHalfDistance * 2f;
        //Add sum.
        float fullDistance = firstHalf + secondHalf; //= 2 * (firstHalfDistance + secondHalfDistance)
        //Estimate speed as half of the max speed of the gear above the minimal one.
        float estimatedSpeed = SpottyTargetController.SpeedGear.GetMinGear(availableGears).GetNextGear(true, availableGears).maxMoveSpeed / 2f;
        //Add time.
        float estimatedTime = (fullDistance) / estimatedSpeed;
        // Extra time charged per check once the robot is stuck again; it doubles on every further
        // stuck check.
        float multiplier = 1f;
        bool isStuckedTwice = false;
        float timeToAdd = this.checkPositionTimeStep;

        float elapsed = 0f;
        // Budget is spent only through timeToAdd and the stuck penalty. A robot steadily closing
        // in adds nothing, so the loop can run as long as progress lasts.
        while (elapsed < estimatedTime)
        {
            // While the robot waits at its target or is unavailable, the budget restarts from the
            // current distance alone, without the heading factor.
            if (spottyAI.AgentML.IsAtTarget() || !spottyAI.IsSpottyAvailable())
            {
                yield return waitForTimeStep;
                elapsed = 0;
                estimatedTime = (this.distanceToTarget) / estimatedSpeed;
                multiplier = 1f;
                isStuckedTwice = false;
            }
            else
            {
                // Reads the target's position and distance through spottyAI.STC before and after
                // the wait. The difference shows whether the target moved and whether the robot
                // came closer.
                Vector3 oldTargetPosition = spottyAI.STC.Target.transform.position;
                float oldDistance = spottyAI.STC.DistanceToTarget;
                yield return waitForTimeStep;
                Vector3 newTargetPosition = spottyAI.STC.Target.transform.position;

                //Check if moving.
                if (spottyAI.STC.DistanceToTarget < oldDistance && !spottyAI.AgentML.IsStucked)
                {
                    timeToAdd = 0f;
                }
                else
                {
                    timeToAdd = this.checkPositionTimeStep;
                }
                //Stucked.
                if (!isStuckedTwice && spottyAI.AgentML.IsStucked)
                {
                    isStuckedTwice = true;
                }
                //Stucked twice.
                else if (isStuckedTwice && spottyAI.AgentML.IsStucked)
                {
                    elapsed += this.checkPositionTimeStep * multiplier; //And add time.
                    multiplier *= 2f;
                }
                //Not stucket. Delete from stucked list.
                else if (isStuckedTwice)
                {
                    multiplier = 1f;
                    isStuckedTwice = false;
                }

                //If target has been changed, then reset time. And calculate again.
                if (oldTargetPosition != newTargetPosition)
                {
                    // A moved target gets a fresh budget for the remaining distance on top of the
                    // time already spent, so earlier delays are not charged against the new
                    // position.
                    estimatedTime = (this.distanceToTarget) / estimatedSpeed + elapsed;
                }
            }

            elapsed += timeToAdd;
        }

        //If Spotty failed, then set this position as an unrechable target.
        if (!spottyAI.AgentML.IsAtTarget())
        {
            NotificationController.Instance.PushConsoleMessage(string.Format("{0}: <color=red>{1}</color>", spottyAI.RobotType.RobotName, Language.Get(KeyTranslation.SpottyWrongPath)), Values.NotificationValue.LOW_PRIORITY, false, new Color(0, 0, 0, 0), 16, InfoPanelManager.MType.Info);
            this.isTargetReachable = false;
            this.unreachableTargetsPos.Add(target.transform.position);
        }
    }

    /// <summary>
    /// Casts two short rays along the robot's facing, one 0.5 units above the other, from just
    /// behind the inventory panel. The rays hit any layer but ignore triggers.
    /// </summary>
    private bool DetectObstacleAhead()
    {
        RaycastHit hitInfo;
        Vector3 shootPoint1 = spottyAI.InventoryPanel.transform.position - spottyAI.InventoryPanel.transform.forward * 0.1f;
        Vector3 shootPoint2 = shootPoint1;
        shootPoint2.y += 0.5f;
        foreach (var rayPosition in new Vector3[] { shootPoint2, shootPoint1 })
        {
            // Only 0.35 units ahead is probed, so this catches obstacles directly in front and
            // nothing further away.
            if (Physics.Raycast(rayPosition, spottyAI.transform.forward, out hitInfo, 0.35f, -1, QueryTriggerInteraction.Ignore))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Meant to be called repeatedly while following. Each call refreshes the distance, re-issues
    /// Follow and shifts at most one gear toward the gear that suits the current distance and
    /// slope.
    /// </summary>
    public void GoToTarget(GameObject target)
    {
        distanceToTarget = Vector3.Distance(target.transform.position, this.transform.position);
        // While animating or airborne, the robot is only braked to the lowest gear and is not
        // steered.
        if (!spottyAI.IsPlayingAnimations && spottyAI.SSC.IsGrounded)
        {
            spottyAI.AgentML.Follow(target, spottyAI.StopDistance);

            bool isObstacleAhead = DetectObstacleAhead();
            SpottyTargetController.SpeedGear newGear = SpottyTargetController.SpeedGear.GetMinGear(availableGears);
            // Walks from the fastest gear down and takes the first whose distance threshold is
            // passed and whose angle limit is met. If none matches, the lowest gear stays
            // selected.
            for (int i = 0; i < availableGears.Count; i++)
            {
                SpottyTargetController.SpeedGear gear = availableGears[i];
                // Gear 1 always switches at the robot's stop distance, overriding whatever the
                // Inspector holds.
                if (gear.speedState == 1)
                {
                    gear.distanceToSwitch = spottyAI.StopDistance;
                }
                else if (gear.speedState > 1 && isObstacleAhead)
                {
                    ForceStopMove(1f);
                    return;
                }

                bool isDistanceCorrect = distanceToTarget > gear.distanceToSwitch;
                // A permissibleAngleMagnitude of 0 accepts any surface angle.
                bool isPermissibleAngleForCurrentGear = spottyAI.SSC.AngleMagnitude < gear.permissibleAngleMagnitude || gear.permissibleAngleMagnitude == 0f;

                if (isDistanceCorrect && isPermissibleAngleForCurrentGear)
                {
                    newGear = gear;
                    break;
                }
            }

            float currentGearSpeedState = this.currentGear.speedState;

            //Increase speed.
            if (currentGearSpeedState < newGear.speedState)
            {
                this.SelectAndSetSpeed(this.currentGear.GetNextGear(true, availableGears), distanceToTarget, false);
            }
            //Decrease speed.
            else if (currentGearSpeedState > newGear.speedState)
            {
                this.SelectAndSetSpeed(this.currentGear.GetNextGear(false, availableGears), distanceToTarget, true);
            }
            //Don't increase or decrease speed.
            else
            {
                this.SelectAndSetSpeed(newGear, distanceToTarget, false);
            }
        }
        else if (this.currentGear != SpottyTargetController.SpeedGear.GetMinGear(availableGears))
        {
            ForceStopMove(1f);
        }
    }

    /// <summary>
    /// Packs the gear's state, animation speed, move speed and ramp time into a Vector4 for
    /// spottyAI.SetSpeed, then records the gear as current.
    /// </summary>
    private void SelectAndSetSpeed(SpottyTargetController.SpeedGear gear, float distanceToTarget, bool isBraking, bool isForceShift = false)
    {
        Vector4 gearParams = new Vector4(gear.speedState, gear.animationMaxSpeed, gear.maxMoveSpeed, gear.timeToReachMaxSpeed);
        if (isBraking)
        {
            // Replaces a zero or negative distance with 1 so the ratio below never divides by
            // zero.
            if (distanceToTarget <= 0)
            {
                distanceToTarget = 1f;
            }
            
            // Ratio of remaining distance to the gear's switch distance. The lowest gear has no
            // meaningful threshold, so a fixed 0.2 is used instead.
            float multiplier = distanceToTarget / gear.distanceToSwitch;
            if (gear == SpottyTargetController.SpeedGear.GetMinGear(availableGears))
            {
                multiplier = distanceToTarget / 0.2f;
            }
            // The ramp time shrinks as the target gets closer. With a 2 s ramp, distance 10 and
            // switch distance 5, the ratio is 2 and the ramp becomes 1 s.
            gearParams.w = gear.timeToReachMaxSpeed * (1f - 1f / multiplier);
        }

        this.spottyAI.SetSpeed((int)gearParams.x, gearParams.y, gearParams.z, gearParams.w, isForceShift);
        this.currentGear = gear;
    }

    /// <summary>
    /// Brakes straight to the lowest gear with a forced shift. The default distance 1 gives the
    /// lowest gear a ratio of 5, so 80% of its ramp time.
    /// </summary>
    public void ForceStopMove(float distanceToTarget = 1f)
    {
        SelectAndSetSpeed(SpottyTargetController.SpeedGear.GetMinGear(availableGears), distanceToTarget, true, true);
    }

    /// <summary>
    /// Turns only around the vertical axis toward the target, easing 5 times the frame time per
    /// call. At 60 fps that covers about 8% of the remaining turn each frame.
    /// </summary>
    public void FaceToTarget(Transform target, Vector3? rotationOffsetEuler = null)
    {
        if (rotationOffsetEuler == null)
        {
            rotationOffsetEuler = Vector3.zero;
        }

        // The vertical part is dropped, so a target straight above or below yields a zero vector
        // and the robot does not turn.
        Vector3 targetDir = (target.position - transform.position).normalized;
        targetDir = new Vector3(targetDir.x, 0, targetDir.z);

        if (targetDir != Vector3.zero)
        {
            Quaternion playerRotation = Quaternion.LookRotation(new Vector3(targetDir.x, 0f, targetDir.z));
            playerRotation.eulerAngles += rotationOffsetEuler.Value;
        
            // Keeps the robot's current pitch and roll and applies only the new yaw, so the tilt
            // matching the ground is preserved.
            playerRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, playerRotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            transform.rotation = Quaternion.Slerp(transform.rotation, playerRotation, Time.deltaTime * 5f);
        }

    }

    /// <summary>
    /// Finds generators and power blocks with available outputs cables.
    /// </summary>
    public GameObject FindRechargePlace(Vector3 fromPosition)
    {
        // Searches by component only, then keeps cables that are free themselves and whose partner
        // cable is plugged into a power unit that has output. The nearest such cable is returned,
        // or null if none remain.
        this.spottyTargets.Clear();
        this.spottyTargets = FindObjectsWithComponents(fromPosition, "default", false, typeof(PowerDragCable));

        List<GameObject> filterTargets = new List<GameObject>();
        foreach (var t in this.spottyTargets)
        {
            PowerDragCable targetPowerDraggable = t.GetComponent<PowerDragCable>();
            //Check input cable is free and output cable is connected.
            if (targetPowerDraggable.connectedHub != null || targetPowerDraggable.secondDragCable.connectedHub == null) continue;
            //Check if ouput cable is chosed by Spotty for recharge. If item is already being dragged.
            if (!IsPowerUnitAvailable(targetPowerDraggable.secondDragCable)) continue;
            //Filter.
            filterTargets.Add(targetPowerDraggable.gameObject);
        }
        //If there are outputs where energy exists, then leave only them.
        if (filterTargets.Count != 0) this.spottyTargets = filterTargets;
        //If couldn't find output cables, where output power greater than zero. Then clear list.
        else this.spottyTargets.Clear();


        return GetClosestTarget(spottyTargets, fromPosition);
    }

    /// <summary>
    /// Usable when the unit reports non-zero output and the local player is not dragging the far
    /// end of this cable.
    /// </summary>
    public bool IsPowerUnitAvailable(PowerDragCable outCable)
    {
        return GetPowerUnitOutCharge(outCable) != 0f && !IsItemCurrentlyDragged(outCable.secondDragCable);
    }

    /// <summary>
    /// Returns the output a power unit offers through this cable, or 0 when the cable is unplugged,
    /// plugged elsewhere or into the unit's input side.
    /// </summary>
    public float GetPowerUnitOutCharge(PowerDragCable outCable)
    {
        //If out cable has no hubs.
        if (outCable.connectedHub == null) return 0;
        //If out cable plugged to Spotty's PowerHubManager.
        bool isSecondCablePluggedToSpottyHub = outCable.secondDragCable.connectedHub == spottyAI.PowerHubManager;
        //If out cable connected somewhere except Spotty's PowerHubManager.
        if (outCable.secondDragCable.connectedHub != null && !isSecondCablePluggedToSpottyHub) return 0;
        //Power unit.
        var powerUnit = outCable.connectedHub.currentDevice;
        //If out cable hub connected to a container.
        if (powerUnit.inHub != null && powerUnit.inHub.sockets.Contains(outCable.socket)) return 0;
        //Return output.
        float valueOutput = 0f;
        // Type checks run in this order, and the first match decides the value. Any other device
        // type yields 0.
        if (powerUnit is SinglePowerDevice)
        {
            valueOutput = (powerUnit as SinglePowerDevice).valuePerHour;
        }
        else if (powerUnit is BatteryContainer)
        {
            valueOutput = (powerUnit as BatteryContainer).valuePowerOut;
        }
        else if (powerUnit is PowerContainer)
        {
            //Sockets plugged cables.
            for (int i = 0; i < outCable.connectedHub.pluggedDragCable.Count; i++)
            {
                //If this cable is plugged.
                if (outCable == outCable.connectedHub.pluggedDragCable[i])
                {
                    // A container splits its total input by socket. With 100 input and a
                    // distribution of 0.25 for this cable's slot, the output is 25.
                    valueOutput = (powerUnit as PowerContainer).allValueInput * (powerUnit as PowerContainer).valueDistribution[i];
                    break;
                }
            }
        }
        return valueOutput;
    }

    /// <summary>
    /// Reference comparison with whatever the local player currently holds.
    /// </summary>
    public bool IsItemCurrentlyDragged(DragableObject item)
    {
        return GameController.LocalPlayer.SelectedDragableObject.Get() == item;
    }

    /// <summary>
    /// Walks backwards so that removals do not shift unvisited entries. Each kept entry is replaced
    /// by the object that actually carries the components, which may be a parent.
    /// </summary>
    private List<GameObject> GetOnlyWithComponents(List<GameObject> allObjects, bool isCheckParent, params Type[] components)
    {
        for (int j = allObjects.Count - 1; j >= 0; j--)
        {
            GameObject target = ComponentsAttachedTo(allObjects[j], isCheckParent, components);
            if (target == null)
            {
                //If there's no those components, then delete that object from list.
                allObjects.Remove(allObjects[j]);
            }
            else
            {
                // Several child colliders can resolve to the same parent, so duplicates are
                // removed afterwards. The input list is changed in place, and a new list is
                // returned.
                allObjects[j] = target;
            }
        }

        //Leave only unique objects without components duplicates.
        allObjects = allObjects.Distinct().ToList();
        return allObjects;
    }

    /// <summary>
    /// Checks each type in turn. With parent search, the object moves up to the nearest holder of
    /// that type before the type is required on it, and later types are searched from there. An
    /// empty type list returns the object unchanged.
    /// </summary>
    private GameObject ComponentsAttachedTo(GameObject targetObject, bool isCheckParent, params Type[] components)
    {
        foreach (Type component in components)
        {
            if (isCheckParent && targetObject.GetComponentInParent(component) != null)
                targetObject = targetObject.GetComponentInParent(component).gameObject;
            if (targetObject.GetComponent(component) == null) return null;
        }
        return targetObject;
    }

    /// <summary>
    /// True for an empty component list, so callers that pass no types accept any object that was
    /// hit.
    /// </summary>
    private bool IsComponentsAttached(GameObject gameObject, bool isCheckParent, params Type[] components)
    {
        return ComponentsAttachedTo(gameObject, isCheckParent, components) != null;
    }

    /// <summary>
    /// Loops through all objects with component and finds closest one to player.
    /// </summary>
    public GameObject GetClosestTarget(List<GameObject> targets, Vector3 fromPosition)
    {
        //Declutter from destroyed gameobjects.
        for (int i = targets.Count - 1; i >= 0; i--)
        {
            // Drops destroyed objects from the caller's own list, which is usually spottyTargets.
            if (targets[i] == null) targets.RemoveAt(i);
        }
        //If there are objects to be searched, then search.
        if (targets.Count > 0)
        {
            GameObject targetObject = targets[0].gameObject;
            float distanceToTarget = Vector3.Distance(fromPosition, targetObject.transform.position);
            // Keeps the first of equally close objects, since only a strictly shorter distance
            // replaces it.
            foreach (var forDistance in targets)
            {
                float newDistance = Vector3.Distance(fromPosition, forDistance.transform.position);
                if (distanceToTarget > newDistance)
                {
                    targetObject = forDistance.gameObject;
                    distanceToTarget = newDistance;
                }
            }
            return targetObject;
        }

        return null;
    }

    public List<GameObject> CollidersToGameObjects(List<Collider> colliders)
    {
        List<GameObject> gameObjects = new List<GameObject>();
        foreach (var target in colliders)
        {
            if (target != null)
            {
                gameObjects.Add(target.gameObject);
            }
        }
        // Collapses objects that have several colliders into one entry.
        gameObjects = gameObjects.Distinct().ToList();
        return gameObjects;
    }

    /// <summary>
    /// Finds objects in radius and filters through components.
    /// </summary>
    public List<GameObject> FindObjectsWithComponents(Vector3 fromPosition, string layerName, bool isCheckParent, params Type[] components)
    {
        // Runs an overlap sphere of searchRadius around the position, then keeps only objects
        // holding the given components. The result is stored in spottyTargets as well as returned.
        this.spottyTargets.Clear();
        List<Collider> spottyTargetsColliders = new List<Collider>();
        //Find all buildings or items on field.
        spottyTargetsColliders.AddRange(Physics.OverlapSphere(fromPosition, this.searchRadius));
        //Convert collider list to gameobjects list.
        this.spottyTargets = CollidersToGameObjects(spottyTargetsColliders);
        this.spottyTargets = GetOnlyWithComponents(this.spottyTargets, isCheckParent, components);
        return this.spottyTargets;
    }

    /// <summary>
    /// Coroutine that plugs a cable into the robot's first socket. It opens the robot's plug,
    /// disables the cable's collider, carries the plug at DragCablePoint for duration seconds,
    /// connects it, and restores the collider 1.5 s later.
    /// </summary>
    public IEnumerator ConnectCable(float delay, float duration, PowerDragCable cable)
    {
        var plug = spottyAI.PowerHubManager.plugs[0];
        if (!plug.Open) plug.forceUse(GameController.LocalPlayer, false);
        cable.GetComponent<Collider>().enabled = false;
        cable.OnStartSpottyDragCable();
        yield return new WaitForSeconds(delay);
        WaitForFixedUpdate fixedUpdateWait = new WaitForFixedUpdate();
        // Runs once per physics step: a duration of 1 s at a 0.02 s fixed step moves the plug 50
        // times.
        for (float elapsed = 0; elapsed < duration; elapsed += Time.fixedDeltaTime)
        {
            if (cable != null) UpdatePlugTransform(cable, spottyAI.DragCablePoint);
            yield return fixedUpdateWait;
        }

        // The cable may be destroyed during the waits, so each stage checks it again before use.
        if (cable != null)
        {
            spottyAI.ConnectedCable = cable;
            spottyAI.ConnectedCable.OnEndSpottyDragCable();
            spottyAI.ConnectedCable.FoundPlugWithoutPlayerDragCondition(spottyAI.PowerHubManager.sockets[0], true, true);
        }
        yield return new WaitForSeconds(1.5f);
        if (cable != null)
        {
            cable.GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Places the plug's grandparent at the target transform, by default the robot's first socket.
    /// The two nearest cable nodes are then moved so that the cable end lines up with it.
    /// </summary>
    public void UpdatePlugTransform(PowerDragCable plug, Transform targetTransform = null)
    {
        var socket = spottyAI.PowerHubManager.sockets[0];
        if (targetTransform == null) targetTransform = socket.transform;
        Socket.PieceOffset offsets;
        // Looks up the socket's placement offset by the name of the cable building at the plug's
        // root. The offset applies only when snapping to the socket itself.
        socket.GetPieceOffsetByName(plug.transform.root.GetComponent<BuildingCable>().Name, out offsets);
        plug.transform.parent.parent.position = targetTransform.position;
        plug.transform.parent.parent.rotation = targetTransform.rotation;
        if (targetTransform == socket.transform)
        {
            plug.transform.parent.parent.position += socket.transform.TransformVector(offsets.PositionOffset);
            plug.transform.parent.parent.rotation *= offsets.RotationOffset;
        }
        // Mirrors the plug in z when the socket is mirrored, so the plug faces the same way as the
        // socket.
        if (socket.transform.lossyScale.z < 0) plug.transform.parent.parent.localScale = new Vector3(plug.transform.parent.parent.localScale.x, plug.transform.parent.parent.localScale.y, -1f);
        if (plug.isEnd)
        {
            plug.Cable.freezeRotationEnd = false; //So moving will change 0 point.
            // Reflects the socket position through the last node. With the last node at (0,0,0)
            // and the socket at (0,0,1), the second-to-last node goes to (0,0,-1).
            plug.Cable.CableNodes[plug.Cable.NumberOfNodes - 2].transform.position = plug.Cable.CableNodes[plug.Cable.NumberOfNodes - 1].transform.position - (socket.transform.position - plug.Cable.CableNodes[plug.Cable.NumberOfNodes - 1].transform.position); //Synchronize position for rotation.
        }
        else
        {
            plug.Cable.freezeRotationStart = false; //So moving will change 0 point.
            plug.Cable.CableNodes[1].transform.position = plug.Cable.CableNodes[0].transform.position - (socket.transform.position - plug.Cable.CableNodes[0].transform.position) * plug.plugDistanceModifier; //Synchronize position for rotation.
        }
    }

    /// <summary>
    /// Finds free area for placing the machine near the player.
    /// </summary>
    /// <param name="searchDepth">From top.</param>
    public Vector3 GetClosestPoint(Vector3 fromPoint, string[] layersNames = null, float searchRadius = 25f, float searchStep = 1f, float searchDepth = 25f, bool isCheckReachable = true, params Type[] components)
    {
        // A null layer list means all layers; otherwise the named layers are combined into one
        // mask.
        int layerMask;
        if (layersNames == null)
        {
            layerMask = -1;
        }
        else
        {
            layerMask = 1 << LayerMask.NameToLayer(layersNames[0]);
            foreach (var layerName in layersNames.Skip(1))
            {
                layerMask = layerMask | (1 << LayerMask.NameToLayer(layerName));
            }
        }

        Vector3 rayEmmiter = fromPoint;
        rayEmmiter.y += 2f;
        // Tests points on rings of growing radius around the start, emitting rays from 2 units
        // above. The first acceptable hit is returned, so results lie as close as the step allows.
        for (float tryRadius = 0f; tryRadius < searchRadius; tryRadius += searchStep)
        {
            // About one sample per unit of ring length. The first ring, radius 0, gets zero
            // samples, so the start point itself is never tested. With a 0.3 step the rings get 1,
            // 3, 5 samples and so on.
            int searchStepN = (int)((Mathf.PI * 2) * tryRadius);
            for (int searchNum = 0; searchNum < searchStepN; searchNum++)
            {
                float x = Mathf.Cos((Mathf.PI * 2 * searchNum) / searchStepN) * tryRadius + rayEmmiter.x;
                // Despite its name, this value is the world z coordinate.
                float y = Mathf.Sin((Mathf.PI * 2 * searchNum) / searchStepN) * tryRadius + rayEmmiter.z;
                Vector3 rayDestination = new Vector3(x, rayEmmiter.y, y);
                Vector3 rayDirection = -Vector3.up;

                RaycastHit hitInfo;

                // A sample is accepted only if the downward ray hits the given layers within
                // searchDepth, the hit object has the components, the point is not on the
                // unreachable list (when checking), and IsFreeSpaceEnough passes there.
                if (Physics.Raycast(rayDestination, rayDirection, out hitInfo, searchDepth, layerMask) &&
                    IsComponentsAttached(hitInfo.collider.gameObject, false, components) &&
                    (isCheckReachable ? !IsUnreachable(hitInfo.point) : true) &&
                    IsFreeSpaceEnough(hitInfo.point, layersNames, 0.75f, 8, components))
                {
                    return hitInfo.point;
                }
            }
        }

        // Vector3.zero is the no-result value. FindShredder and CreateSpottyTargetPoint compare
        // against it, so a real hit at the world origin reads as failure.
        return Vector3.zero;
    }

    /// <summary>
    /// Checking free area by rays around.
    /// </summary>
    public bool IsFreeSpaceEnough(Vector3 fromPoint, string[] layersNames, float searchRadius = 0.75f, int rayNumbers = 8, params Type[] components)
    {
        // Casts rayNumbers rays from 1.5 units above the point down toward a ring of searchRadius
        // around it. Rays that hit nothing within 2.5 units count as clear.
        Vector3 emmiterPoint = fromPoint;
        float heightBehind = 1.5f;
        emmiterPoint.y += heightBehind;
        for (int raySearchNum = 0; raySearchNum < rayNumbers; raySearchNum++)
        {
            float x = Mathf.Cos((Mathf.PI * 2 * raySearchNum) / rayNumbers) * searchRadius + emmiterPoint.x;
            float y = Mathf.Sin((Mathf.PI * 2 * raySearchNum) / rayNumbers) * searchRadius + emmiterPoint.z;

            Vector3 rayDestination = (new Vector3(x, emmiterPoint.y - heightBehind, y) - emmiterPoint);

            RaycastHit hitInfo;

            if (Physics.Raycast(emmiterPoint, rayDestination, out hitInfo, 2.5f))
            {
                // An empty layer array accepts any layer; null skips the layer test entirely.
                if (layersNames != null)
                {
                    bool isLayerListed = layersNames.Length == 0;
                    foreach (var layerName in layersNames)
                    {
                        if (hitInfo.transform.gameObject.layer == LayerMask.NameToLayer(layerName))
                        {
                            isLayerListed = true;
                            break;
                        }
                    }
                    if (!isLayerListed)
                    {
                        Debug.DrawRay(emmiterPoint, rayDestination * 2.5f, Color.red, 5f);
                        return false;
                    }
                }

                // With no component types given this always passes, so only the layer test can
                // reject a hit.
                if (!IsComponentsAttached(hitInfo.transform.gameObject, false, components))
                {
                    Debug.DrawRay(emmiterPoint, rayDestination * 2.5f, Color.red, 5f);
                    return false;
                }

                Debug.DrawRay(emmiterPoint, rayDestination * 2.5f, Color.white, 5f);
            }
        }
        return true;
    }

    /// <summary>
    /// Finds shredder that has enough power and items. And closest one by route.
    /// </summary>
    public ShredderBase FindShredder(ItemData itemData, int amount, out Vector3 targetPointPosition)
    {
        // Checks every shredder in range for power, enough items and a reachable standing point
        // near its monitor, logging a status line for each. It returns the nearest one that
        // passes, together with its standing point.
        this.spottyTargets.Clear();
        this.spottyTargets = FindObjectsWithComponents(spottyAI.transform.position, "BuildingsOutsides", false, typeof(ShredderBase));
        Dictionary<ShredderBase, Vector3> targetsPositions = new Dictionary<ShredderBase, Vector3>();

        // Backwards loop so that rejected shredders can be removed by index.
        for (int i = this.spottyTargets.Count - 1; i >= 0; i--)
        {
            var targetShredderMachine = this.spottyTargets[i].GetComponent<ShredderBase>();
            var monitor = targetShredderMachine.GetComponentInChildren<Monitor2>();
            // True here means rejected; each failed check sets it along with a red status message.
            bool isPositionValid = false;
            string consoleMessage = "{0}: <color=yellow>[{1}] {2}: </color>{3}";
            string status = "";

            //Check if power available.
            if (!targetShredderMachine.HasEnoughPower())
            {
                isPositionValid = true;
                status = string.Format("<color=red>{0}</color>", Language.Get(KeyTranslation.NoPower));
            }
            //Check if Shredder has enough input items.
            else if (!HasEnoughItemsToBring(targetShredderMachine, itemData, amount))
            {
                isPositionValid = true;
                status = string.Format("<color=red>{0}</color>", Language.Get(KeyTranslation.SpottyNotEnoughItems));
            }

            //Check if target position is valid.
            if (!isPositionValid)
            {
                // Looks for a standing point within 3 units of the monitor, stepping 0.3 and
                // probing 11 units down on the Default layer.
                Vector3 targetPosition = this.GetClosestPoint(monitor.transform.position - Vector3.forward * 0.1f, new string[] { "Default" }, 3f, 0.3f, 11f);
                // Only shredders that pass the power and item checks get a dictionary entry. Those
                // are the only ones left in the list, so the lookup after GetClosestTarget always
                // finds its key.
                targetsPositions.Add(targetShredderMachine, targetPosition);
                if (targetPosition == Vector3.zero)
                {
                    isPositionValid = true;
                    status = string.Format("<color=red>{0}</color>", Language.Get(KeyTranslation.SpottyWrongPath));
                }
                else
                {
                    isPositionValid = false;
                    status = string.Format("<color=green>{0}</color>", Language.Get(KeyTranslation.available));
                }
            }

            //Log.
            consoleMessage = string.Format(consoleMessage, spottyAI.RobotType.RobotName,
                targetShredderMachine.name + " " + ((int)Vector3.Distance(spottyAI.transform.position, targetShredderMachine.transform.position)).ToString() + "m.",
                Language.Get(KeyTranslation.SpottyStatus), status);
            NotificationController.Instance.PushConsoleMessage(consoleMessage, Values.NotificationValue.LOW_PRIORITY, false, new Color(0, 0, 0, 0), 16, InfoPanelManager.MType.Info);

            // The status is logged before removal, so every shredder found produces one console
            // line, passed or not.
            if (isPositionValid) this.spottyTargets.RemoveAt(i);
        }

        GameObject target = GetClosestTarget(spottyTargets, spottyAI.transform.position);
        if (target != null)
        {
            var shredder = target.GetComponent<ShredderBase>();
            targetPointPosition = targetsPositions[shredder];
            return shredder;
        }
        else
        {
            targetPointPosition = Vector3.zero;
            return null;
        }

    }

    /// <summary>
    /// A BigShredder yields two containers, input to the printer first and output second. Other
    /// shredders yield the crusher inventory, or an empty list when the panel is missing.
    /// </summary>
    public List<ItemContainer> GetShredderInventories(ShredderBase shredder)
    {
        List<ItemContainer> inventories = new List<ItemContainer>();
        //If printer [BigShredder].
        if (shredder is BigShredder)
        {
            inventories.Add((shredder as BigShredder).shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter);
            inventories.Add((shredder as BigShredder).shredderPrinterPanel.printerPanelInventoryDropDown.ContainerFromPrinter);
        }
        //If not printer [SmallShredder].
        else
        {
            SmallShredderPanel smallShredderPanel = shredder.GetComponentInChildren<SmallShredderPanel>();
            if (smallShredderPanel != null)
            {
                inventories.Add(smallShredderPanel.CrusherInventory);
            }
        }

        return inventories;
    }

    /// <summary>
    /// Rebuilds the vehicle root's Euler angles with pitch and roll swapped, roll negated and yaw
    /// turned 90 degrees. For example, (10, 30, 5) becomes (-5, 120, 10).
    /// </summary>
    public Quaternion GetInRoverRotation(Transform vehicleTransformForSpotty)
    {
        Quaternion targetRotation = vehicleTransformForSpotty.root.rotation;
        targetRotation.eulerAngles = new Vector3(-targetRotation.eulerAngles.z, targetRotation.eulerAngles.y + 90, targetRotation.eulerAngles.x);
        return targetRotation;
    }

    /// <summary>
    /// Searches for item pickups, following parents, and keeps those that are reachable, match the
    /// filter, fit the robot's inventory and are not being dragged. isFullInventory reports whether
    /// space was the reason nothing is left.
    /// </summary>
    public GameObject FindPickableItem(List<ItemData> itemsData, out bool isFullInventory)
    {
        this.spottyTargets.Clear();
        this.spottyTargets = FindObjectsWithComponents(spottyAI.transform.position, "Pickup", true, typeof(ItemPickup));
        bool isCheckedAtLeastOne = false;
        for (int i = this.spottyTargets.Count - 1; i >= 0; i--)
        {
            var item = this.spottyTargets[i].GetComponent<ItemPickup>();
            var itemData = item.ItemToAdd;
            bool isReachable = !IsUnreachable(this.spottyTargets[i].transform.position);
            bool isFilter = false;

            // These pickup types are never collected; they are marked unreachable so the removal
            // below drops them.
            if (item is SimpleItemPickup || item is HelmetPickup) isReachable = false; //Ignore this item.

            // An empty filter list accepts every item.
            if (itemsData.Count != 0)
            {
                foreach (var itemDataFilter in itemsData)
                {
                    if (itemData && itemData.ItemData == itemDataFilter)
                    {
                        isFilter = true;
                        break;
                    }
                }
            }
            else
            {
                isFilter = true;
            }

            if (itemData)
            {
                //Does Spotty's inventory has enough space for that item.
                bool isItemCanBeAdded = spottyAI.IsItemCanBeAdded(itemData.ItemData, itemData.CurrentInStack);
                bool isCurrentlyDragged = IsItemCurrentlyDragged(this.spottyTargets[i].GetComponent<DragableObject>());

                // The flag is overwritten on each removal, so it reflects only the last removed
                // item, which is the lowest index because the loop runs backwards.
                if (!isReachable || !isFilter || !isItemCanBeAdded || isCurrentlyDragged)
                {
                    isCheckedAtLeastOne = !isItemCanBeAdded;
                    this.spottyTargets.RemoveAt(i);
                }
            }
            else
            {
                this.spottyTargets.RemoveAt(i);
            }
        }

        if (this.spottyTargets.Count == 0 && isCheckedAtLeastOne != false)
        {
            isFullInventory = true;
        }
        else
        {
            isFullInventory = false;
        }
        return GetClosestTarget(spottyTargets, spottyAI.transform.position);
    }

    /// <summary>
    /// A BigShredder qualifies if its input holds the ingredients for the item or its output
    /// already holds the finished items. Other shredders need the item in their crusher inventory.
    /// </summary>
    public bool HasEnoughItemsToBring(ShredderBase shredder, ItemData itemData, int amount)
    {
        List<ItemContainer> inventories = GetShredderInventories(shredder);
        ItemContainer bringInventory = inventories[0];
        ItemContainer receiveInventory = inventories.Count > 1 ? inventories[1] : null;

        bool hasItemsToPrint = false;
        bool hasItemsToShred = false;

        if (shredder is BigShredder) // If printer [BigShredder]
        {
            hasItemsToPrint = this.HasItemsToPrint(bringInventory, itemData, amount);
            hasItemsToShred = this.HasItems(receiveInventory, itemData, amount);
        }
        else // If not printer [any other].
        {
            hasItemsToShred = this.HasItems(bringInventory, itemData, amount);
        }


        if (hasItemsToPrint || hasItemsToShred)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Every recipe ingredient must be present at the required amount times the number ordered. For
    /// example, 2 iron per unit times 3 units needs 6 iron. An empty recipe always passes.
    /// </summary>
    public bool HasItemsToPrint(ItemContainer inventory, ItemData itemData, int amount)
    {
        foreach (var requiredItem in itemData.Recipe.RequiredItems)
        {
            if (inventory.GetItem(requiredItem.Name) == null || inventory.GetItemCount(requiredItem.Name) < requiredItem.Amount * amount) { return false; }
        }
        return true;
    }

    public bool HasItems(ItemContainer inventory, ItemData itemData, int amount)
    {
        // True only when the container holds at least amount of the item, found by name.
        if (inventory.GetItem(itemData.Name) == null || inventory.GetItemCount(itemData.Name) < amount) { return false; }
        return true;
    }

    /// <summary>
    /// Replaces the previous marker object with a new one at targetPosition plus offset. A zero
    /// position, the failure value of GetClosestPoint, clears the current target through
    /// SetTarget(null) instead.
    /// </summary>
    public GameObject CreateSpottyTargetPoint(Vector3 targetPosition, Vector3 offset = default)
    {
        if (this.targetPoint != null) Destroy(this.targetPoint);
        if (targetPosition != Vector3.zero)
        {
            targetPoint = new GameObject();
            targetPoint = Instantiate(targetPoint, targetPosition + offset, Quaternion.identity);
        }
        else SetTarget(null);
        return targetPoint;
    }

    /// <summary>
    /// Waits, then tries to move the pickup's item into the inventory. The robot's full flag is set
    /// from the result, and the pickup is destroyed only if the item was added.
    /// </summary>
    public IEnumerator PickupTarget(float delay, GameObject target, ItemContainer inventory)
    {
        yield return new WaitForSeconds(delay);
        // The pickup may be collected or destroyed during the delay, so a missing target ends the
        // coroutine quietly.
        if (target == null) yield break;
        var itemPickup = target.GetComponent<ItemPickup>();

        bool isItemAdded = inventory.TryAddItem(itemPickup.ItemToAdd);
        spottyAI.IsInventoryFull = !isItemAdded;

        if (isItemAdded) DestroyTarget(itemPickup.gameObject);
    }

    /// <summary>
    /// Destroys a collected object and drops it from spottyTargets, except when it is the local
    /// player or is being dragged.
    /// </summary>
    public void DestroyTarget(GameObject target)
    {
        //If item is currently dragged.
        bool isDragged = false;
        var draggableItem = target.GetComponent<DragableObject>();
        if (draggableItem != null)
        {
            isDragged = IsItemCurrentlyDragged(draggableItem);
        }

        if (target != GameController.LocalPlayer.gameObject && target != null && !isDragged)
        {
            spottyTargets.Remove(target);
            Destroy(target);
        }
    }

}
