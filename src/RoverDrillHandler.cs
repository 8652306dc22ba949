/*
 * Runs a rover's drill tip. A trigger volume collects mineable rocks and players, and a coroutine
 * repeatedly damages the current target while playing looping sounds and particles. Trigger enter
 * and exit keep a per-rock count of touching colliders in MiningMineable and start the coroutine
 * when none is running. The coroutine, the exit handler and ResetDrill share the canDestroy flag,
 * playerEH and workCor. The four SetDrill methods take the rover's rotation and height values and
 * swap which DirectionState the nested DrillRayBoxes uses, so crane movement checks read the probe
 * lists that match the drill's current orientation.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Exposes its probe set through getRayBoxes. All targeting state lives in the fields below, and
/// ResetDrill resets it together.
/// </summary>
public class RoverDrillHandler : RoverTipHandler
{
    /// <summary>
    /// Loop condition for WorkEnumerator. It is set true when a target arrives, and cleared when
    /// the tracked player leaves, when no rocks remain, or on reset. Clearing it ends the loop only
    /// after the current wait has finished.
    /// </summary>
    private bool canDestroy = false;

    /// <summary>
    /// Played on each tick that damages something, and stopped when a tick finds no rock, when the
    /// loop ends, or on reset.
    /// </summary>
    [SerializeField]
    private ParticleSystem particles;

    /// <summary>
    /// Start creates both sources at runtime. This one plays a tools clip and the second plays an
    /// environment clip at lower volume.
    /// </summary>
    private AudioSource _as;
    private AudioSource _as2;

    BaseRockDestroyer rockDestroyer;
    /// <summary>
    /// Seconds between damage ticks. With the defaults of 1.5 s and 600 damage, the front rock
    /// takes 600 per tick, which is 400 per second.
    /// </summary>
    [SerializeField] private float destroyTime = 1.5f;
    [SerializeField] private float miningMineableDamage = 600f;
    [SerializeField] private Transform pointToSpawnRocks;
    /// <summary>
    /// Passed with every OnToolHit call, alongside the damage amount.
    /// </summary>
    [SerializeField] private FPTool.ToolPurpose[] toolPurpose = { FPTool.ToolPurpose.BreakRocks };
    /// <summary>
    /// Rocks inside the trigger, each with the number of its non-trigger colliders touching it.
    /// Only index 0 is damaged per tick, so entry order decides which rock is mined first.
    /// </summary>
    List<MiningObject<MineableObject>> MiningMineable = new List<MiningObject<MineableObject>>();

    /// <summary>
    /// One instance per orientation is created here once and reused by the SetDrill methods, so
    /// switching orientation never allocates. Each name pairs a rotation sector (0, 45, 135, 225)
    /// with a height band (Plus, 0, Minus).
    /// </summary>
    DrillRayBoxes.State0Rotation0Height state0Rotation0Height = new DrillRayBoxes.State0Rotation0Height();
    DrillRayBoxes.State45RotationPlusHeight state45RotationPlusHeight = new DrillRayBoxes.State45RotationPlusHeight();
    DrillRayBoxes.State0RotationPlusHeight state0RotationPlusHeight = new DrillRayBoxes.State0RotationPlusHeight();
    DrillRayBoxes.State225RotationPlusHeight state225RotationPlusHeight = new DrillRayBoxes.State225RotationPlusHeight();
    DrillRayBoxes.State135RotationPlusHeight state135RotationPlusHeight = new DrillRayBoxes.State135RotationPlusHeight();
    DrillRayBoxes.State225Rotation0Height state225Rotation0Height = new DrillRayBoxes.State225Rotation0Height();
    DrillRayBoxes.State135Rotation0Height state135Rotation0Height = new DrillRayBoxes.State135Rotation0Height();
    DrillRayBoxes.State45Rotation0Height state45Rotation0Height = new DrillRayBoxes.State45Rotation0Height();
    DrillRayBoxes.State0RotationMinusHeight state0RotationMinusHeight = new DrillRayBoxes.State0RotationMinusHeight();
    DrillRayBoxes.State225RotationMinusHeight state225RotationMinusHeight = new DrillRayBoxes.State225RotationMinusHeight();
    DrillRayBoxes.State135RotationMinusHeight state135RotationMinusHeight = new DrillRayBoxes.State135RotationMinusHeight();
    DrillRayBoxes.State45RotationMinusHeight state45RotationMinusHeight = new DrillRayBoxes.State45RotationMinusHeight();

    /// <summary>
    /// The player currently being drilled. While it is non-null, the coroutine damages this player
    /// instead of any rock. It is cleared at loop end and on reset.
    /// </summary>
    PlayerEventHandler playerEH;
    /// <summary>
    /// The point on the player's collider bounds nearest the drill. It is captured on entry and
    /// sent as the hit position with each damage tick, and it is not refreshed while the player
    /// moves.
    /// </summary>
    Vector3 contact;
    /// <summary>
    /// Serialized so the five probe lists can be filled in the inspector. Its active DirectionState
    /// starts as State0Rotation0Height.
    /// </summary>
    [SerializeField]
    private DrillRayBoxes rayBoxes = new DrillRayBoxes();
    /// <summary>
    /// Returns the same DrillRayBoxes instance on every call, so all callers see its current
    /// orientation state.
    /// </summary>
    public override TipRayBoxes getRayBoxes()
    {
        return rayBoxes;
    }
    /// <summary>
    /// Builds both audio sources at runtime and routes each to the first mixer group that
    /// FindMatchingGroups returns for "Master". An empty result makes the [0] index throw. It also
    /// subscribes ResetDrill to RoverEnabler.OnRoverEnter, so entering the rover drops any target
    /// and stops all effects.
    /// </summary>
    void Start()
    {
        _as = gameObject.AddComponent<AudioSource>();
        _as.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.envMixer.FindMatchingGroups("Master")[0];
        _as2 = gameObject.AddComponent<AudioSource>();
        _as2.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.envMixer.FindMatchingGroups("Master")[0];
        _as2.volume = 0.3f;
        RoverEnabler.OnRoverEnter += ResetDrill;
    }

    /// <summary>
    /// Removes the subscription added in Start, so the event no longer invokes this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        RoverEnabler.OnRoverEnter -= ResetDrill;
    }

    /// <summary>
    /// Returns the drill to idle. StopCoroutine skips the cleanup at the end of WorkEnumerator, so
    /// this method repeats that cleanup itself: it stops the particles and both sounds and nulls
    /// workCor, which lets the next trigger entry start a fresh loop.
    /// </summary>
    void ResetDrill()
    {
        MiningMineable.Clear();
        playerEH = null;
        canDestroy = false;
        particles.Stop();
        if(workCor !=null)
        {
            StopCoroutine(workCor);
            workCor = null;
        }

        _as.Stop();
        _as2.Stop();
    }

    /// <summary>
    /// Deactivating the object halts its coroutines without running WorkEnumerator's tail.
    /// Resetting here clears workCor and the effects in every case where OnDisable runs.
    /// </summary>
    void OnDisable()
    {
        ResetDrill();
    }

    /// <summary>
    /// A collider counts as a rock if it or a parent holds a MineableObject. Any other collider is
    /// tested for a PlayerEventHandler instead.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        MineableObject rock = other.GetComponent<MineableObject>();
        // The parent lookup covers rocks whose colliders sit on child objects.
        if(!rock)
        {
            rock = other.GetComponentInParent<MineableObject>();
        }
        if(rock)
        {
            // Trigger colliders on a rock are ignored, so only its solid colliders add to the
            // contact count.
            if (other.isTrigger) return;
            // A rock with several colliders gets a single entry, and each extra collider raises
            // its count. For example, two colliders entering give contactCount 2, and the entry
            // survives until both have exited.
            int index = MiningObject<MineableObject>.IndexOfRock(MiningMineable, rock);
            if (index != -1)
            {
                MiningMineable[index].contactCount++;
            }
            else
            {
                MiningMineable.Add(new MiningObject<MineableObject>(rock, 1));
            }


            // Starts the loop only when none is running. A rock that enters mid-loop is just added
            // to the list, which the running loop reads on each tick.
            if (workCor == null)
            {
                canDestroy = true;
                workCor = StartCoroutine(WorkEnumerator());
            }
        }
        else
        {
            // If a rock loop is already running when the player arrives, this assignment is
            // enough: the next tick sees playerEH and damages the player instead of rocks.
            playerEH = other.GetComponent<PlayerEventHandler>();
            if(playerEH && workCor == null)
            {
                Collider col = other.GetComponent<Collider>();
                // Records the hit point once, from the collider bounds relative to the drill's
                // position at entry time.
                contact = col.ClosestPointOnBounds(transform.position);
                canDestroy = true;
                workCor = StartCoroutine(WorkEnumerator());
            }
        }
    }
    /// <summary>
    /// Uses the same lookup as entry. Rock exits lower the count, and only the tracked player's
    /// exit stops drilling.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        MineableObject rock = other.GetComponent<MineableObject>();
        if (!rock)
        {
            rock = other.GetComponentInParent<MineableObject>();
        }
        if (rock)
        {
            if (other.isTrigger) return;
            int index = MiningObject<MineableObject>.IndexOfRock(MiningMineable, rock);
            if(index!=-1)
            {
                // Removes the entry once the last of its counted colliders has left.
                MiningMineable[index].contactCount--;
                if (MiningMineable[index].contactCount <= 0)
                {
                    MiningMineable.RemoveAt(index);
                }
            }
        }
        else
        {
            PlayerEventHandler exitingEH = other.GetComponent<PlayerEventHandler>();
            // Compares against the stored handler, so a different player leaving does not end
            // drilling of the current one.
            if (exitingEH && exitingEH == playerEH)
            {
                // The loop then finishes its current wait and runs its cleanup, which also clears
                // playerEH.
                canDestroy = false;
                // Sound stops at once when the target player exits, without waiting for the loop.
                _as.Stop();
                _as2.Stop();
            }
        }
    }

    /// <summary>
    /// Inspector context-menu helper that logs each tracked entry.
    /// </summary>
    [ContextMenu("show")]
    void show()
    {
        for (int i = 0; i < MiningMineable.Count; i++)
        {
            Debug.Log(MiningMineable[i]);
        }
    }

    /// <summary>
    /// Handle of the running WorkEnumerator, or null when idle. OnTriggerEnter uses it as the
    /// "already running" check.
    /// </summary>
    Coroutine workCor;
    /// <summary>
    /// Each pass requests both sounds, damages one target, then waits destroyTime. The player takes
    /// priority over rocks while playerEH is set. When the loop exits, it clears playerEH, stops
    /// the effects and nulls workCor so a later entry can start it again.
    /// </summary>
    IEnumerator WorkEnumerator()
    {
        while(canDestroy)
        {
            // Both clips are requested again on every pass. They stop only at loop end, on the
            // tracked player's exit, or on reset.
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, 24, true);
            MonoSingleton<SoundManager>.Instance.PlayClip(_as2, MonoSingleton<SoundManager>.Instance.envClips, 25, true);
            if (playerEH)
            {
                // Applies a 15-point health loss per tick as intentional damage at the recorded
                // contact point. With the default destroyTime of 1.5, that is 10 health per
                // second.
                playerEH.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-15f, null, contact, Vector3.zero, 0f), EntityEventHandler.DamageType.Intentional, true);
                particles.Play();
            }
            else
            {
                // Prunes entries whose rock was destroyed or deactivated. After RemoveAt, the
                // index steps back so the element shifted into slot i is still checked. For [A,
                // deadB, C], B is removed at i=1, i drops to 0 and returns to 1, and C is tested.
                for (int i = 0; i < MiningMineable.Count; i++)
                {
                    if (MiningMineable[i] == null || MiningMineable[i].rock == null
                        || !MiningMineable[i].rock.gameObject.activeInHierarchy)
                    {
                        MiningMineable.RemoveAt(i);
                        i--;
                    }
                }
                // Only the first surviving rock is hit each tick. The others wait until it leaves
                // the trigger or is pruned.
                if (MiningMineable.Count != 0)
                {
                    MiningMineable[0].rock.OnToolHit(toolPurpose, miningMineableDamage, 1f);
                    particles.Play();
                }
                else
                {
                    // With nothing left to mine, the loop ends once this tick's wait has passed.
                    canDestroy = false;
                    particles.Stop();
                }
            }
            // The first hit lands immediately on entry, and later hits follow every destroyTime
            // seconds.
            yield return new WaitForSeconds(destroyTime);
        }
        // Clearing the player here means a later rock loop does not keep targeting someone who has
        // left.
        if (playerEH)
        {
            playerEH = null;

        }
        particles.Stop();
        _as.Stop();
        _as2.Stop();
        workCor = null;
    }

    /// <summary>
    /// Called as rotation grows. It picks the state for the sector whose lower edge was just
    /// crossed upward, and takes the height band from EndHeight: above 45 is Plus, below -45 is
    /// Minus, otherwise 0. Only the first crossing in the chain is applied, and nothing changes if
    /// no edge was crossed. For example, lastER 40, EndRotation 50 and EndHeight 60 give
    /// state45RotationPlusHeight.
    /// </summary>
    public void SetDrillRotationIncrement(float EndRotation, float lastER, float EndHeight)
    {
        if (EndRotation >= 45f && lastER < 45f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state45RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state45RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state45Rotation0Height);
            }
        }
        else if (EndRotation >= 135f && lastER < 135f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state135RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state135RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state135Rotation0Height);
            }
        }
        else if (EndRotation >= 225f && lastER < 225f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state225RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state225RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state225Rotation0Height);
            }
        }
        else if (EndRotation >= 315f && lastER < 315f)
        {
            // Crossing 315 wraps back to the 0-sector states, so [315, 360) is treated like [0,
            // 45).
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state0RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state0RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state0Rotation0Height);
            }
        }
    }
    /// <summary>
    /// Called as rotation shrinks. Crossing an edge downward selects the sector below it: below 45
    /// gives 0, below 135 gives 45, below 225 gives 135, and below 315 gives 225. For example,
    /// lastER 140, EndRotation 130 and EndHeight -50 give state45RotationMinusHeight.
    /// </summary>
    public void SetDrillRotationDecrement(float EndRotation, float lastER, float EndHeight)
    {
        if (EndRotation < 45f && lastER >= 45f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state0RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state0RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state0Rotation0Height);
            }
        }
        else if (EndRotation < 135f && lastER >= 135f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state45RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state45RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state45Rotation0Height);
            }

        }
        else if (EndRotation < 225f && lastER >= 225f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state135RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state135RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state135Rotation0Height);
            }
        }
        else if (EndRotation < 315f && lastER >= 315f)
        {
            if (EndHeight > 45f)
            {
                rayBoxes.SetState(state225RotationPlusHeight);
            }
            else if (EndHeight < -45f)
            {
                rayBoxes.SetState(state225RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state225Rotation0Height);
            }
        }
    }
    /// <summary>
    /// Keeps the rotation sector and changes the band when height falls to 45 or below (0 band) or
    /// under -45 (Minus band). The sector comes from EndRotation: below 45, 135, 225 or 315 map to
    /// 0, 45, 135 and 225, and anything higher maps to 0 again. For example, lastEndHeight 50,
    /// EndHeight 40 and EndRotation 200 give state135Rotation0Height.
    /// </summary>
    public void SetDrillHeightDecrement(float EndHeight, float lastEndHeight, float EndRotation)
    {
        if (EndHeight <= 45f && lastEndHeight > 45f)
        {
            if (EndRotation < 45f)
            {
                rayBoxes.SetState(state0Rotation0Height);
            }
            else if (EndRotation < 135f)
            {
                rayBoxes.SetState(state45Rotation0Height);
            }
            else if (EndRotation < 225f)
            {
                rayBoxes.SetState(state135Rotation0Height);
            }
            else if (EndRotation < 315f)
            {
                rayBoxes.SetState(state225Rotation0Height);
            }
            else
            {
                rayBoxes.SetState(state0Rotation0Height);
            }
        }
        else if (EndHeight < -45f && lastEndHeight >= -45f)
        {
            if (EndRotation < 45f)
            {
                rayBoxes.SetState(state0RotationMinusHeight);
            }
            else if (EndRotation < 135f)
            {
                rayBoxes.SetState(state45RotationMinusHeight);
            }
            else if (EndRotation < 225f)
            {
                rayBoxes.SetState(state135RotationMinusHeight);
            }
            else if (EndRotation < 315f)
            {
                rayBoxes.SetState(state225RotationMinusHeight);
            }
            else
            {
                rayBoxes.SetState(state0RotationMinusHeight);
            }
        }
    }
    /// <summary>
    /// Mirror of the height decrement. Rising from below -45 to -45 or above selects the 0 band,
    /// and rising past 45 selects Plus. A height of exactly 45 or -45 stays in the 0 band, matching
    /// the tests used by the rotation methods.
    /// </summary>
    public void SetDrillHeightIncrement(float EndHeight, float lastEndHeight, float EndRotation)
    {
        if (EndHeight >= -45f && lastEndHeight < -45f)
        {
            if (EndRotation < 45f)
            {
                rayBoxes.SetState(state0Rotation0Height);
            }
            else if (EndRotation < 135f)
            {
                rayBoxes.SetState(state45Rotation0Height);
            }
            else if (EndRotation < 225f)
            {
                rayBoxes.SetState(state135Rotation0Height);
            }
            else if (EndRotation < 315f)
            {
                rayBoxes.SetState(state225Rotation0Height);
            }
            else
            {
                rayBoxes.SetState(state0Rotation0Height);
            }
        }
        else if (EndHeight > 45f && lastEndHeight <= 45f)
        {
            if (EndRotation < 45f)
            {
                rayBoxes.SetState(state0RotationPlusHeight);
            }
            else if (EndRotation < 135f)
            {
                rayBoxes.SetState(state45RotationPlusHeight);
            }
            else if (EndRotation < 225f)
            {
                rayBoxes.SetState(state135RotationPlusHeight);
            }
            else if (EndRotation < 315f)
            {
                rayBoxes.SetState(state225RotationPlusHeight);
            }
            else
            {
                rayBoxes.SetState(state0RotationPlusHeight);
            }
        }
    }

    /// <summary>
    /// Holds five serialized RayBox lists and the current DirectionState. The OnlyTip checks read
    /// the list named for each direction. The AllCrane checks go through the state, which remaps
    /// directions to lists for the drill's orientation.
    /// </summary>
    [System.Serializable]
    public class DrillRayBoxes : TipRayBoxes
    {
        protected DirectionState directionState = new State0Rotation0Height();

        public List<RayBox> downRayBoxes = new List<RayBox>();
        public List<RayBox> rightRayBoxes = new List<RayBox>();
        public List<RayBox> leftRayBoxes = new List<RayBox>();
        public List<RayBox> backwardRayBoxes = new List<RayBox>();
        public List<RayBox> forwardRayBoxes = new List<RayBox>();

        /// <summary>
        /// Stores the given instance by reference. RoverDrillHandler passes its shared
        /// per-orientation objects here.
        /// </summary>
        public void SetState(DirectionState directionState)
        {
            this.directionState = directionState;
        }
        /// <summary>
        /// Sets actived on every RayBox in all five lists to the same value.
        /// </summary>
        public override void ToogleActive(bool value)
        {
            foreach(var v in downRayBoxes)
            {
                v.actived = value;
            }
            foreach (var v in rightRayBoxes)
            {
                v.actived = value;
            }
            foreach (var v in leftRayBoxes)
            {
                v.actived = value;
            }
            foreach (var v in backwardRayBoxes)
            {
                v.actived = value;
            }
            foreach (var v in forwardRayBoxes)
            {
                v.actived = value;
            }
        }
        /// <summary>
        /// Tip-only checks ignore orientation and read the matching list directly.
        /// </summary>
        public override bool CheckForwardMoveOnlyTip()
        {
            return checkMoveForeach(forwardRayBoxes);
        }

        public override bool CheckRightMoveOnlyTip()
        {
            return checkMoveForeach(rightRayBoxes);
        }

        public override bool CheckBackwardMoveOnlyTip()
        {
            return checkMoveForeach(backwardRayBoxes);
        }

        public override bool CheckLeftMoveOnlyTip()
        {
            return checkMoveForeach(leftRayBoxes);
        }

        // The drill has no upward probes, so an upward tip move is never blocked.
        public override bool CheckUpMoveOnlyTip()
        {
            return true;
        }

        public override bool CheckDownMoveOnlyTip()
        {
            return checkMoveForeach(downRayBoxes);
        }

        /// <summary>
        /// Crane-wide checks depend on the current orientation, so they forward to directionState.
        /// </summary>
        public override bool CheckForwardMoveAllCrane()
        {
            return directionState.CheckForwardMoveAllCrane(this);
        }

        public override bool CheckRightMoveAllCrane()
        {
            return directionState.CheckRightMoveAllCrane(this);
        }

        public override bool CheckBackwardMoveAllCrane()
        {
            return directionState.CheckBackwardMoveAllCrane(this);
        }

        public override bool CheckLeftMoveAllCrane()
        {
            return directionState.CheckLeftMoveAllCrane(this);

        }

        public override bool CheckUpMoveAllCrane()
        {
            return directionState.CheckUpMoveAllCrane(this);

        }

        public override bool CheckDownMoveAllCrane()
        {
            return directionState.CheckDownMoveAllCrane(this);

        }
        /// <summary>
        /// Each subclass maps the six crane directions onto probe lists for one orientation. A
        /// method returns checkMoveForeach's result for its chosen list or lists, or returns true
        /// outright where no list applies.
        /// </summary>
        public abstract class DirectionState
        {
            public abstract bool CheckForwardMoveAllCrane(DrillRayBoxes drill);
            public abstract bool CheckRightMoveAllCrane(DrillRayBoxes drill);
            public abstract bool CheckBackwardMoveAllCrane(DrillRayBoxes drill);
            public abstract bool CheckLeftMoveAllCrane(DrillRayBoxes drill);
            public abstract bool CheckUpMoveAllCrane(DrillRayBoxes drill);
            public abstract bool CheckDownMoveAllCrane(DrillRayBoxes drill);
        }

        /// <summary>
        /// Level drill at sector 0: each direction reads its own list, and upward is never blocked.
        /// </summary>
        public class State0Rotation0Height : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);
            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);
            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);
            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);
            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return true;
            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.downRayBoxes);
            }

        }
        /// <summary>
        /// Sector 45 shifts the horizontal mapping one step. Forward reads left, right reads
        /// forward, backward reads right and left reads backward; up and down match the level
        /// state.
        /// </summary>
        public class State45Rotation0Height : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);
            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return true;
            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.downRayBoxes);

            }
        }
        /// <summary>
        /// Sector 135 swaps opposites: forward reads backward, right reads left, and the reverse.
        /// </summary>
        public class State135Rotation0Height : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);
            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return true;
            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.downRayBoxes);

            }
        }
        /// <summary>
        /// Sector 225: forward reads right, right reads backward, backward reads left and left
        /// reads forward.
        /// </summary>
        public class State225Rotation0Height : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return true;
            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.downRayBoxes);

            }
        }



        /// <summary>
        /// The raised states share two rules: up reads the forward list, and down passes only if
        /// backward and then down both pass. Here, forward also needs the down list and then the
        /// forward list to pass. The second list is checked only when the first passes.
        /// </summary>
        public class State0RotationPlusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
               bool b = checkMoveForeach(drill.downRayBoxes);
               if (b)
               {
                    b = checkMoveForeach(drill.forwardRayBoxes);
               }
               return b;

            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
               return checkMoveForeach(drill.rightRayBoxes);
            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);
            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);
            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.backwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }
        /// <summary>
        /// Same horizontal remap as State45Rotation0Height, except that right now needs the down
        /// list and then the forward list.
        /// </summary>
        public class State45RotationPlusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if(b)
                {
                    b = checkMoveForeach(drill.forwardRayBoxes);
                }
                return b;
            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.backwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }
        /// <summary>
        /// Sector-135 remap, with backward taking the combined down-then-forward check.
        /// </summary>
        public class State135RotationPlusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.forwardRayBoxes);
                }
                return b;

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.backwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }
        /// <summary>
        /// Sector-225 remap, with left taking the combined down-then-forward check.
        /// </summary>
        public class State225RotationPlusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);
            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.forwardRayBoxes);
                }
                return b;

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.backwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }



        /// <summary>
        /// The lowered states invert the raised ones: up reads backward, and down checks forward
        /// and then down. At sector 0, backward needs the down list and then the backward list to
        /// pass.
        /// </summary>
        public class State0RotationMinusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);
            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);
            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.backwardRayBoxes);
                }
                return b;
            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);
            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);
                
            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.forwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;
            }
        }
        /// <summary>
        /// Sector-45 remap, with left taking the combined down-then-backward check.
        /// </summary>
        public class State45RotationMinusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);
            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.backwardRayBoxes);
                }
                return b;

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.forwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }
        /// <summary>
        /// Sector-135 remap, with forward taking the combined down-then-backward check.
        /// </summary>
        public class State135RotationMinusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.backwardRayBoxes);
                }
                return b;

            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.forwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }
        /// <summary>
        /// Sector-225 remap, with right taking the combined down-then-backward check.
        /// </summary>
        public class State225RotationMinusHeight : DirectionState
        {
            public override bool CheckForwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.rightRayBoxes);

            }

            public override bool CheckRightMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.downRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.backwardRayBoxes);
                }
                return b;

            }

            public override bool CheckBackwardMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.leftRayBoxes);

            }

            public override bool CheckLeftMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.forwardRayBoxes);
            }

            public override bool CheckUpMoveAllCrane(DrillRayBoxes drill)
            {
                return checkMoveForeach(drill.backwardRayBoxes);

            }

            public override bool CheckDownMoveAllCrane(DrillRayBoxes drill)
            {
                bool b = checkMoveForeach(drill.forwardRayBoxes);
                if (b)
                {
                    b = checkMoveForeach(drill.downRayBoxes);
                }
                return b;

            }
        }
    }
    /// <summary>
    /// Pairs a component with how many of its colliders currently touch the drill trigger. Entry
    /// adds a new pair only when IndexOfRock finds none, so the list holds one pair per rock.
    /// </summary>
    public class MiningObject<T> where T : MonoBehaviour
    {
        public T rock;
        public int contactCount;
        public MiningObject(T rock, int contactCount)
        {
            this.rock = rock;
            this.contactCount = contactCount;
        }
        /// <summary>
        /// Scans from the start and returns the index of the first entry holding this component, or
        /// -1 when there is none.
        /// </summary>
        public static int IndexOfRock(List<MiningObject<T>> weldedBuildings, T rock)
        {
            for (int i = 0; i < weldedBuildings.Count; i++)
            {
                if (weldedBuildings[i].rock == rock)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
