/*
 * Runs a first-person handheld tool while it is equipped. It aims a ToolRay at world objects and
 * shows their health or progress in an HP circle panel. On each hit it damages, grinds, builds or
 * repairs what it hits, depending on whether currentTools is HandDrill, Grinder or Welder.
 * FixedUpdate reads use input and the player's raycast each physics step to drive the WORKING
 * animator flag and choose what the panel shows. On_Hit, reached through the melee base,
 * dispatches to DrillOnHit, GrinderOnHit or WelderOnHit and starts particles. The flags takeTool,
 * hideTool, interact and particlePlay are shared by these paths and reset in OnEnable, OnDisable
 * and ParticleStop.
 */
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.Settings;
using Evlemex.OccupyMars.Utils.Keys;
using System.Collections;
using System.Threading;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Buildings.Damage;
using PlayerAnimatorKeys = Evlemex.OccupyMars.Utils.Keys.Keys.PlayerAnimatorKeys;

namespace UltimateSurvival
{
    /// <summary>
    /// m_NextUseTime, m_TimeBetweenAttacks, m_MaxReach, DamagePerHit, disableTime and ObjectName
    /// are read here but declared up the base class chain, so their values come from FPMelee setup.
    /// </summary>
    public class FPTool : FPMelee, IFpObjectStateEvents
    {
        [Header("Tool Durability")]
        public ToolDurability toolDurability;

        [SerializeField]
        [Range(0f, 1f)]
        private float m_Efficiency = 0.5f;

        [Header("Tool Settings")]
        public PlayerTools currentTools;

        /// <summary>
        /// Read by SetAnimatorLayer to decide whether animator layer 3 is switched on (TwoHand) or
        /// off (OneHand).
        /// </summary>
        public TypeTools toolsType;

        [SerializeField]
        [Tooltip("Useful for making the tools gather specific resources (eg. an axe should gather only wood, pickaxe - only stone)")]
        private ToolPurpose[] m_ToolPurposes;

        /// <summary>
        /// For the hand drill this sets animator TOOL_SPEED in OnEnable (1, 1.5 and 2 for levels 1
        /// to 3) and the frequency of the bit's shake in FixedUpdate.
        /// </summary>
        public ToolLevels _level;

        [SerializeField]
        [Range(0, 20)]
        private int grindingSpeed = 1;

        [Range(0f, 1f)]
        public float rightWeight = 0.5f;

        /// <summary>
        /// The four transforms below are handed to StartIK in the order RH, LH, RHH, LHH, and LH
        /// alone is what the IK check tests.
        /// </summary>
        [Header("IK")]
        public Transform RH;
        public Transform RHH;

        [Range(0f, 1f)]
        public float leftWeight = 0.5f;

        [Space(5)]
        public Transform LH;
        public Transform LHH;

        [Space(10)]
        private ParticleSystem _ps;

        /// <summary>
        /// The ToolRay found in Awake. Its isDetect, hit and collisionNormal drive hit handling and
        /// the WORKING flag in FixedUpdate.
        /// </summary>
        protected ToolRay gqh;

        /// <summary>
        /// Spawned by WelderOnHit on an unplaced building piece, moved each physics step by
        /// WelderFixedUpdate, and cleaned and cleared by ParticleStop. Null lets the next weld
        /// spawn a new one.
        /// </summary>
        private GameObject WelderTrail;

        [SerializeField]
        [Space(10)]
        private Transform KeepTransform;

        /// <summary>
        /// Shown or hidden by SetVisibleToolModel. On_ShowTool skips that call when this is null.
        /// </summary>
        public Transform ToolModel;

        [SerializeField]
        private Transform AnimatedElement;

        [SerializeField]
        private Vector3 PosOffset;

        [SerializeField]
        private Vector3 RotatOffset;

        [SerializeField]
        [Space(10)]
        public GameObject buildingCrackPrefab;

        [Header("Block movements for TP")]
        public float distanceBlock = 0.5f;

        public float distanceBackward = 0.5f;

        /// <summary>
        /// Set when the tool is enabled or shown. While it is true, On_Draw and On_Holster return
        /// early, and the next On_IK_Enabled consumes it to start IK and call ToolIsEquip.
        /// </summary>
        private bool takeTool;

        public float Efficiency => m_Efficiency;
        public ParticleSystem Particles => _ps;
        public Transform GetKeepTransform => KeepTransform;
        public Vector3 GetPosOffset => PosOffset;
        public Vector3 GetRotatOffset => RotatOffset;

        /// <summary>
        /// Set by On_Holster and cleared only by OnDisable. After one holster, further On_Draw and
        /// On_Holster calls are ignored until the object is disabled.
        /// </summary>
        private bool hideTool;

        private FPManager _FPManager;

        /// <summary>
        /// True between OnEnable and OnDisable. Init uses it to choose between CheckIK and
        /// On_IK_Enabled.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// Guards _ps.Play so repeated hits do not restart the particles, and keeps
        /// DurabilityUsingCor looping.
        /// </summary>
        private bool particlePlay;

        /// <summary>
        /// Handle of the welder durability coroutine. Non-null means one is already running, so
        /// On_Hit starts no second one.
        /// </summary>
        private Coroutine blowTorchDurabilityCor;

        /// <summary>
        /// Set by DisableBuildingPanel whenever the panel is hidden. The next time
        /// AnotherToolFixedUpdate finds a building with build steps, it calls Reset on it once and
        /// clears this flag.
        /// </summary>
        private bool requiresResetOfBuildingComponents;

        /// <summary>
        /// Debounce for toggle mode. It is cleared on a toggle and set again 0.1 s later, so one
        /// press cannot flip interact twice across consecutive physics steps.
        /// </summary>
        private bool canChangeInteraction = true;

        /// <summary>
        /// FixedUpdate does nothing past the pose reset unless this is set. OnEnable sets it only
        /// for Welder, Grinder and HandDrill, and OnDisable clears it.
        /// </summary>
        private bool canCheck;

        /// <summary>
        /// Whether the player is using the tool. In hold mode it mirrors the held button; in toggle
        /// mode each press flips it. It is cleared when the raycast finds nothing, when particles
        /// stop and when model visibility is set.
        /// </summary>
        private bool interact;

        /// <summary>
        /// Raised after each detected hit has been dispatched to its tool handler, before the
        /// particles are handled.
        /// </summary>
        public event System.Action OnHitTool;

        public event System.Action<bool> OnParticlesStateChange;

        /// <summary>
        /// The string-keyed events all carry ObjectName. Visibility is raised true at the end of
        /// OnEnable and false at the end of OnDisable.
        /// </summary>
        public event System.Action<string, bool> OnVisibilityStateChanged;

        public event System.Action<string, bool> OnParticlePlayStateChanged;

        /// <summary>
        /// Arguments are object name, whether playing, clip name and whether looping. The hit
        /// handlers pass an empty clip name and false.
        /// </summary>
        public event System.Action<string, bool, string, bool> OnSoundPlayStateChanged;

        public ToolRay ToolRay => gqh;

        /// <summary>
        /// True while a welder trail object exists.
        /// </summary>
        public bool WelderTrailOn => WelderTrail != null;

        /// <summary>
        /// Finds the FPManager before reparenting, so it is looked up in the tool's starting
        /// hierarchy rather than under KeepTransform. The ToolRay search includes inactive
        /// children.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            gqh = GetComponentInChildren<ToolRay>(true);
            _FPManager = GetComponentInParent<FPManager>();
            // Reparents only when KeepTransform is set and is not already the parent.
            if (transform.parent != KeepTransform && KeepTransform != null)
            {
                transform.parent = KeepTransform;
            }

            if (KeepTransform != null)
            {
                transform.localPosition = PosOffset;
                transform.localEulerAngles = RotatOffset;
            }
        }

        /// <summary>
        /// Prepares animator state each time the tool becomes active. It ends by setting takeTool,
        /// so the next On_IK_Enabled starts IK, and by raising the visibility event.
        /// </summary>
        protected virtual void OnEnable()
        {
            isInit = true;

            #region set animations

            if (currentTools == PlayerTools.Welder || currentTools == PlayerTools.Grinder ||
                currentTools == PlayerTools.HandDrill)
            {
                canCheck = true;

                if (_ps == null)
                {
                    _ps = GetComponentInChildren<ParticleSystem>(true);
                }
            }
            else
            {
                canCheck = false;
            }

            // Drill animation speed by level is 1, 1.5 and 2, and the grinder resets it to 1
            // below. Other tools leave TOOL_SPEED at whatever the last tool set.
            switch (_level)
            {
                case ToolLevels.Level_1:
                    if (currentTools == PlayerTools.HandDrill)
                    {
                        PlayerAnimatorController.Instance.animator.SetFloat(PlayerAnimatorKeys.TOOL_SPEED, 1f);
                    }

                    break;
                case ToolLevels.Level_2:
                    if (currentTools == PlayerTools.HandDrill)
                    {
                        PlayerAnimatorController.Instance.animator.SetFloat(PlayerAnimatorKeys.TOOL_SPEED, 1.5f);
                    }

                    break;
                case ToolLevels.Level_3:
                    if (currentTools == PlayerTools.HandDrill)
                    {
                        PlayerAnimatorController.Instance.animator.SetFloat(PlayerAnimatorKeys.TOOL_SPEED, 2f);
                    }

                    break;
            }

            if (currentTools == PlayerTools.Grinder)
            {
                PlayerAnimatorController.Instance.animator.SetFloat(PlayerAnimatorKeys.TOOL_SPEED, 1f);
            }

            #endregion

            // Layer 2 is switched on for every tool before SetAnimatorLayer adjusts layers by hand
            // count.
            if (PlayerAnimatorController.Instance.animator.GetLayerWeight(2) == 0)
            {
                PlayerAnimatorController.Instance.animator.SetLayerWeight(2, 1f);
            }

            // Hands the inherited disableTime to the manager each time the tool is enabled.
            _FPManager!.timeToDisable = disableTime;
            takeTool = true;
            SetAnimatorLayer();
            OnVisibilityStateChanged?.Invoke(ObjectName, true);
        }

        /// <summary>
        /// Each weight is written only when it sits at the opposite extreme. An intermediate weight
        /// such as 0.5 on layer 3 is therefore left as it is for both one- and two-handed tools.
        /// </summary>
        private void SetAnimatorLayer()
        {
            switch (toolsType)
            {
                case TypeTools.OneHand:
                    if (PlayerAnimatorController.Instance.animator.GetLayerWeight(2) == 0)
                    {
                        PlayerAnimatorController.Instance.animator.SetLayerWeight(2, 1f);
                    }

                    if (PlayerAnimatorController.Instance.animator.GetLayerWeight(3) == 1f)
                    {
                        PlayerAnimatorController.Instance.animator.SetLayerWeight(3, 0f);
                    }

                    break;
                case TypeTools.TwoHand:
                    if (PlayerAnimatorController.Instance.animator.GetLayerWeight(2) == 0)
                    {
                        PlayerAnimatorController.Instance.animator.SetLayerWeight(2, 1f);
                    }

                    if (PlayerAnimatorController.Instance.animator.GetLayerWeight(3) == 0)
                    {
                        PlayerAnimatorController.Instance.animator.SetLayerWeight(3, 1f);
                    }

                    break;
            }
        }

        /// <summary>
        /// Runs every physics step. It reapplies the hold pose, updates interact from input, syncs
        /// the WORKING animator flag with the ToolRay and interact, then fills the HP circle for
        /// whatever the player's raycast hits. The drill or welder handler runs first and returns
        /// true when it has handled the target; otherwise AnotherToolFixedUpdate runs.
        /// </summary>
        public virtual void FixedUpdate()
        {
            if (KeepTransform != null)
            {
                transform.localPosition = PosOffset;
                transform.localEulerAngles = RotatOffset;
            }

            if (!canCheck)
                return;

            // Hold mode copies the button state every step, and toggle mode flips interact on a
            // press. Toggling off stops the particles at once instead of waiting for the pending
            // ParticleStop.
            if (Evlemex.OccupyMars.GameSettings.Values.Game.HOLD_TO_USE_TOOL)
            {
                interact = UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interact;
            }
            else if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interactDown && canChangeInteraction)
            {
                interact = !interact;
                canChangeInteraction = false;

                ExecuteAfter.Delay(0.1f, () => { canChangeInteraction = true; }, default(CancellationToken));

                if (!interact)
                {
                    CancelInvoke("ParticleStop");
                    ParticleStop();
                }
            }

            var raycastData = Player.RaycastData.Get();
            // When the ToolRay is active but detects nothing, particles stop and WORKING is
            // cleared even if interact is set. A missing or disabled ToolRay falls to the else
            // branch, so WORKING then follows interact alone.
            if (gqh && gqh.enabled && !gqh.isDetect)
            {
                CancelInvoke("ParticleStop");
                ParticleStop();
                if (PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.WORKING))
                {
                    PlayerAnimatorController.Instance.animator.SetBool(PlayerAnimatorKeys.WORKING, false);
                }
            }
            else
            {
                if (interact)
                {
                    if (!PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.WORKING))
                    {
                        PlayerAnimatorController.Instance.animator.SetBool(PlayerAnimatorKeys.WORKING, true);
                    }

                    // Shakes the drill bit with a wobbling sine. The phase is Time.time times 38,
                    // 50 or 76 by level, the amplitude is 0.05 and the centre is offset by 0.1.
                    // Level 1 moves along local z, levels 2 and 3 along local x.
                    if (currentTools == PlayerTools.HandDrill && AnimatedElement != null)
                    {
                        float offsetZ;
                        switch (_level)
                        {
                            case ToolLevels.Level_1:
                                offsetZ = Time.time * 38.0f;
                                AnimatedElement.localPosition = new Vector3(0.0f, 0.0f,
                                    Mathf.Sin(offsetZ + Mathf.Sin(offsetZ) * Mathf.Cos(offsetZ)) * 0.05f + 0.1f);
                                break;
                            case ToolLevels.Level_2:
                                offsetZ = Time.time * 50.0f;
                                AnimatedElement.localPosition = new Vector3(
                                    Mathf.Sin(offsetZ + Mathf.Sin(offsetZ) *
                                        Mathf.Cos(offsetZ)) *
                                    0.05f - 0.1f, 0.0f, 0.0f);
                                break;
                            case ToolLevels.Level_3:
                                offsetZ = Time.time * 76.0f;
                                AnimatedElement.localPosition = new Vector3(
                                    Mathf.Sin(offsetZ + Mathf.Sin(offsetZ) *
                                        Mathf.Cos(offsetZ)) *
                                    0.05f -
                                    0.1f, 0.0f, 0.0f);
                                break;
                        }
                    }
                }
                else
                {
                    if (PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.WORKING))
                    {
                        PlayerAnimatorController.Instance.animator.SetBool(PlayerAnimatorKeys.WORKING, false);
                    }
                }
            }

            // With nothing hit, use is switched off and the panels are hidden, so looking away
            // from a target also ends toggled use.
            if (raycastData == null || raycastData.GameObject == null)
            {
                interact = false;
                DisableBuildingPanel();
                return;
            }

            // Only the hand drill and welder get their own first pass. Any other tool, or a target
            // those passes do not claim, falls through to AnotherToolFixedUpdate.
            if (currentTools == PlayerTools.HandDrill)
            {
                if (DrillFixedUpdate(raycastData))
                {
                    return;
                }
            }
            else if (currentTools == PlayerTools.Welder && WelderFixedUpdate(raycastData))
            {
                return;
            }

            if (AnotherToolFixedUpdate(raycastData))
            {
                return;
            }
        }

        /// <summary>
        /// Shows a rock's name and health for the drill and returns true when the target is a rock.
        /// It returns false for anything else so the generic checks run. A rock destroyer in the
        /// hit object's parents takes priority over a RockStats component.
        /// </summary>
        private bool DrillFixedUpdate(RaycastData raycastData)
        {
            var baseRockDestroyer = raycastData.GameObject.GetComponentInParent<BaseRockDestroyer>();
            if (baseRockDestroyer)
            {
                var rigidbody = baseRockDestroyer.GetComponent<Rigidbody>();
                var RockDestroyerBigRock = baseRockDestroyer as RockDestroyerBigRock;
                // The ready-to-load line appears only when the rock has a rigidbody at or under
                // the mass limit and a RockStats component, and is either not a big rock or a big
                // rock flagged special.
                if (rigidbody &&
                    rigidbody.mass <= 16000000000000000f &&
                    baseRockDestroyer.GetComponent<RockStats>()
                )
                {
                    if (RockDestroyerBigRock == null || RockDestroyerBigRock.special)
                    {
                        MonoSingleton<HPCirclePanel>.Instance.show(
                            baseRockDestroyer.GetTranslationName() + "\n" +
                            Language.Get(KeyTranslation.ReadyToLoad));
                    }
                    else
                    {
                        MonoSingleton<HPCirclePanel>.Instance.show(baseRockDestroyer.GetTranslationName());
                    }
                }
                else
                {
                    MonoSingleton<HPCirclePanel>.Instance.show(baseRockDestroyer.GetTranslationName());
                }

                // A zero maximum fills the circle instead of dividing by zero.
                if (baseRockDestroyer.maxHP == 0)
                {
                    MonoSingleton<HPCirclePanel>.Instance.FillFully();
                }
                else
                {
                    MonoSingleton<HPCirclePanel>.Instance.fillImage(baseRockDestroyer.HP /
                                                                    baseRockDestroyer.maxHP);
                }

                return true;
            }

            // RockStats is tried on the hit object first, then on its parents.
            var rock = raycastData.GameObject.GetComponent<RockStats>();
            if (!rock)
            {
                rock = raycastData.GameObject.GetComponentInParent<RockStats>();
            }

            if (rock)
            {
                // A rock that is already an item pickup is shown as ready to load, with an empty
                // health bar.
                if (rock.TryGetComponent(out ItemPickup itemPickup))
                {
                    MonoSingleton<HPCirclePanel>.Instance.show(rock.GetTranslationName() + "\n" +
                                                               Language.Get(KeyTranslation.ReadyToLoad));
                    MonoSingleton<HPCirclePanel>.Instance.fillImage(0f);
                    return true;
                }

                var rigidbody = rock.GetComponent<Rigidbody>();
                if (rigidbody && rigidbody.mass <= 16000000000000000f)
                {
                    MonoSingleton<HPCirclePanel>.Instance.show(rock.GetTranslationName() + "\n" +
                                                               Language.Get(KeyTranslation.ReadyToLoad));
                }
                else
                {
                    MonoSingleton<HPCirclePanel>.Instance.show(rock.GetTranslationName());
                }

                if (rock.maxHP == 0)
                {
                    MonoSingleton<HPCirclePanel>.Instance.FillFully();
                }
                else
                {
                    MonoSingleton<HPCirclePanel>.Instance.fillImage(rock.HP / rock.maxHP);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves any live trail toward the ToolRay, or toward the raycast hit point when the ray is
        /// missing or disabled, at 2 units per second; with a 0.02 s fixed step that is at most
        /// 0.04 per call. It returns true, hiding the panel, only for a FlammablePlant, so plants
        /// show no health bar under the welder.
        /// </summary>
        private bool WelderFixedUpdate(RaycastData raycastData)
        {
            if (WelderTrail != null)
            {
                var speed = 2 * Time.fixedDeltaTime;
                if (gqh && gqh.enabled)
                {
                    WelderTrail.transform.position =
                        Vector3.MoveTowards(WelderTrail.transform.position,
                            gqh.transform.position, speed);
                }
                else
                {
                    WelderTrail.transform.position =
                        Vector3.MoveTowards(WelderTrail.transform.position,
                            raycastData.HitInfo.point, speed);
                }
            }

            if (raycastData.GameObject.GetComponent<FlammablePlant>())
            {
                MonoSingleton<HPCirclePanel>.Instance.hide();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses the HP circle contents for any target the tool-specific passes left. It checks
        /// in turn a plug socket, a finished plant, a building found through a panel, a crack decal
        /// or GenericVitals, a resource source, a dynamic resource source, an object repairer and
        /// hull damage, and hides both panels when none match. It returns true only for the plug
        /// socket and false on every other path.
        /// </summary>
        private bool AnotherToolFixedUpdate(RaycastData raycastData)
        {
            var basePlugSocket = raycastData.GameObject.GetComponentInParent<BasePlugSocket>();
            if (basePlugSocket)
            {
                MonoSingleton<HPCirclePanel>.Instance.show("Plug");
                // Plug health is read on a 0 to 100 scale, so GetHP() of 40 fills the circle to
                // 0.4.
                MonoSingleton<HPCirclePanel>.Instance.fillImage(basePlugSocket.GetHP() / 100f);
                return true;
            }

            var plant = raycastData.GameObject.GetComponentInParent<PlantLastStage>();
            if (plant)
            {
                plant.ShowGrindHPCirclePanel();
            }
            else
            {
				CraksDecal craksDecal = null;
                GenericVitals genericVitals;
                // A building panel starts the search from its parent, so a GenericVitals on the
                // panel's own object is skipped. A crack decal uses the vitals it was set up with,
                // and anything else searches its own parents.
                var buildingPanel = raycastData.GameObject.GetComponentInParent<BuildingPanel>();
                if (buildingPanel)
                {
                    genericVitals = buildingPanel.transform.parent.GetComponentInParent<GenericVitals>();
                }
                else
                {
                    craksDecal = raycastData.GameObject.GetComponent<CraksDecal>();
                    if (craksDecal && craksDecal.genericVitals != null)
                    {
                        genericVitals = craksDecal.genericVitals;
                    }
                    else
                    {
                        genericVitals = raycastData.GameObject.GetComponentInParent<GenericVitals>();
                    }
                }

                if (genericVitals)
                {
                    // A decal's linked build steps win over those on the vitals object, so aiming
                    // at a crack reports the building it belongs to.
                    var buildStepByStepBase = craksDecal && craksDecal.buildStepByStep != null
                        ? craksDecal.buildStepByStep
                        : genericVitals.GetComponent<BuildStepByStepBase>();
                    if (buildStepByStepBase != null)
                    {
                        // Resets the component list once after the panel was hidden, so a fresh
                        // listing is built when the player looks back at a building.
                        if (requiresResetOfBuildingComponents)
                        {
                            buildStepByStepBase.Reset();
                            requiresResetOfBuildingComponents = false;
                        }

                        buildStepByStepBase.DisplayComponenetList();

                        if (genericVitals.ShowCrosshairInfo)
                        {
                            // A completed building shows its health, with zero health drawn as a
                            // full circle. An unfinished one shows build progress, with zero
                            // progress also drawn full.
                            if (buildStepByStepBase.Progres >= buildStepByStepBase.CompletMax)
                            {
                                MonoSingleton<HPCirclePanel>.Instance.show(genericVitals.GetTranslationName());
                                if (genericVitals.Entity.Health.Get() == 0f)
                                {
                                    MonoSingleton<HPCirclePanel>.Instance.FillFully();
                                }
                                else
                                {
                                    MonoSingleton<HPCirclePanel>.Instance.fillImage(genericVitals.Entity.Health.Get() / genericVitals.m_MaxHealth);
                                }
                            }
                            else
                            {
                                MonoSingleton<HPCirclePanel>.Instance.show(genericVitals.GetTranslationName());
                                if (buildStepByStepBase.Progres == 0)
                                {
                                    MonoSingleton<HPCirclePanel>.Instance.FillFully();
                                }
                                else
                                {
                                    // The float cast keeps the fraction: Progres 3 of CompletMax
                                    // 12 gives 0.25 rather than 0.
                                    MonoSingleton<HPCirclePanel>.Instance.fillImage(buildStepByStepBase.Progres /
                                                                                    (float)buildStepByStepBase
                                                                                        .CompletMax);
                                }
                            }
                        }
                    }
                    else if (genericVitals.ShowCrosshairInfo)
                    {
                        MonoSingleton<HPCirclePanel>.Instance.show(genericVitals.GetTranslationName());
                        MonoSingleton<HPCirclePanel>.Instance.fillImage(genericVitals.Entity.Health.Get() / genericVitals.m_MaxHealth);
                    }
                }
                else
                {
                    var partic = raycastData.GameObject.GetComponentInParent<ResourcesSourcue>();
                    if (partic)
                    {
                        MonoSingleton<HPCirclePanel>.Instance.show(partic.GetTranslationName());
                        // A source with no generated parts shows no bar. The grinder reads
                        // ProgressBarValue, while the other tools use progresbar over
                        // generatedparts.
                        if (partic.generatedparts != 0)
                        {
                            if (currentTools == PlayerTools.Grinder)
                            {
                                MonoSingleton<HPCirclePanel>.Instance.fillImage(partic.ProgressBarValue);
                            }
                            else
                            {
                                MonoSingleton<HPCirclePanel>.Instance.fillImage(partic.progresbar /
                                                                                partic.generatedparts);
                            }
                        }
                        else
                        {
                            MonoSingleton<HPCirclePanel>.Instance.hide();
                        }
                    }
                    else
                    {
                        var resourcesSourcesDynamic =
                            raycastData.GameObject.GetComponentInParent<ResourcesSourcesDynamic>();
                        if (resourcesSourcesDynamic)
                        {
                            MonoSingleton<HPCirclePanel>.Instance.show(resourcesSourcesDynamic
                                .GetTranslationName());
                            if (resourcesSourcesDynamic.Progres == 0)
                            {
                                MonoSingleton<HPCirclePanel>.Instance.FillFully();
                            }
                            else
                            {
                                // The cast of Progres to float forces fractional division here
                                // too, so Progres 5 of completMax 20 gives 0.25.
                                MonoSingleton<HPCirclePanel>.Instance.fillImage(
                                    (float)resourcesSourcesDynamic.Progres / resourcesSourcesDynamic.completMax);
                            }
                        }
                        else
                        {
                            var repairer =
                                raycastData.GameObject.GetComponentInParent<ObjectRepairer>();

                            if (repairer)
                            {
                                MonoSingleton<HPCirclePanel>.Instance.show(repairer.GetTranslationName());
                                if (repairer.maxHp == 0f)
                                {
                                    MonoSingleton<HPCirclePanel>.Instance.FillFully();
                                }
                                else
                                {
                                    MonoSingleton<HPCirclePanel>.Instance.fillImage(repairer.hp /
                                                                                    repairer.maxHp);
                                }
                            }
                            else
                            {
                                // Hull damage is searched among the hit object's children, unlike
                                // the parent searches above. A zero current value fills the
                                // circle; otherwise it shows currentHp over targetHp.
                                var damage = raycastData.GameObject.GetComponentInChildren<HullDamage>();
                                if (damage != null)
                                {
                                    Debug.Log("<color=orange>FPTool :: HullUI</color>");
                                    MonoSingleton<HPCirclePanel>.Instance.show("Hull damage");
                                    if (damage.currentHp == 0f)
                                    {
                                        MonoSingleton<HPCirclePanel>.Instance.FillFully();
                                    }
                                    else
                                    {
                                        MonoSingleton<HPCirclePanel>.Instance.fillImage(damage.currentHp / damage.targetHp);
                                    }
                                }
                                else
                                {
                                    DisableBuildingPanel();
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears per-use state so the next OnEnable starts clean, hides the building and HP
        /// panels, and drops WORKING. Unlike the rest of this class, it checks the animator
        /// controller and animator for null before touching them.
        /// </summary>
        protected virtual void OnDisable()
        {
            particlePlay = false;
            canCheck = false;
            try
            {
                DisableBuildingPanel();
            }
            catch
            {
            }

            if (PlayerAnimatorController.Instance && PlayerAnimatorController.Instance.animator &&
                PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.WORKING))
            {
                PlayerAnimatorController.Instance.animator.SetBool(PlayerAnimatorKeys.WORKING, false);
            }

            hideTool = false;
            isInit = false;
            OnVisibilityStateChanged?.Invoke(ObjectName, false);
        }

        private void DisableOneHandMask()
        {
            PlayerAnimatorController.Instance.animator.SetLayerWeight(2, 0f);
        }

        /// <summary>
        /// The FOV reset runs on every call. The base draw runs only when the tool is neither
        /// holstered nor waiting on a take, and it then marks a take pending.
        /// </summary>
        public override void On_Draw(SavableItem correspondingItem)
        {
            GameController.LocalPlayer.GetComponent<CameraTypeToggler>().ResetFovLerp();

            if (hideTool || takeTool)
                return;
            base.On_Draw(correspondingItem);
            takeTool = true;
        }

        /// <summary>
        /// Holsters only once: hideTool then stays set until OnDisable, so repeat calls return
        /// early. The building-required panel is hidden as part of putting the tool away.
        /// </summary>
        public override void On_Holster()
        {
            if (hideTool || takeTool)
                return;
            base.On_Holster();
            try
            {
                UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
            }
            catch
            {
            }

            hideTool = true;
        }

        /// <summary>
        /// Applies one hit from the melee base. It skips everything while inactive or unusable,
        /// records cheat activity whenever a ray exists, then requires the ray to be detecting
        /// before dispatching by tool. Particles restart only when not already playing, and every
        /// hit pushes ParticleStop 0.4 s out, so hits 0.3 s apart keep them running without a gap.
        /// </summary>
        protected override void On_Hit()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            if (toolDurability && toolDurability.ToolUnusable)
                return;

            base.On_Hit();

            if (!gqh)
                return;

            AddCheatActivity(gqh?.tag, "hit_on_tool_ray");

            if (!gqh.isDetect)
                return;

            switch (currentTools)
            {
                case PlayerTools.HandDrill:
                    DrillOnHit();
                    break;
                case PlayerTools.Grinder:
                    GrinderOnHit();
                    break;
                case PlayerTools.Welder:
                    WelderOnHit();
                    break;
            }

            OnHitTool?.Invoke();

            if (_ps != null)
            {
                if (!particlePlay)
                {
                    _ps.Play();
                    particlePlay = true;
                    OnParticlePlayStateChanged?.Invoke(ObjectName, true);
                    // Only the welder wears durability over time while its particles run. The
                    // drill and grinder charge durability per hit inside their handlers.
                    if (currentTools.Equals(PlayerTools.Welder) && toolDurability && !toolDurability.ToolUnusable &&
                        blowTorchDurabilityCor == null)
                    {
                        blowTorchDurabilityCor = StartCoroutine(DurabilityUsingCor());
                    }
                }

                CancelInvoke("ParticleStop");
                Invoke("ParticleStop", 0.4f);
            }
        }

        /// <summary>
        /// Charges the welder multiplier once immediately and then once per second until
        /// particlePlay drops. ParticleStop also stops it and clears the handle; when the loop ends
        /// on its own, it clears the handle itself so a later hit can start another.
        /// </summary>
        private IEnumerator DurabilityUsingCor()
        {
            while (particlePlay)
            {
                toolDurability.ManageToolDurability(Values.ToolDurabilityValues.WELDER_DURABILITY_MULTIPLIER);
                yield return new WaitForSeconds(1f);
            }

            blowTorchDurabilityCor = null;
        }

        /// <summary>
        /// Handles one drill hit, trying targets in order: a MineableObject on the collider or its
        /// parents, a RockDestroyer2 on the collider, then a building with build steps. Only the
        /// first two return early. Vitals without build steps receive only the sound and hit
        /// effects.
        /// </summary>
        private void DrillOnHit()
        {
            SoundTools.Play(SoundType.HandDrill);
            OnSoundPlayStateChanged?.Invoke(ObjectName, true, "", false);
            GameController.SurfaceDatabase.GetSurfaceData(gqh.hit).CreateHitFX(currentTools, gqh.hit.point,
                Quaternion.LookRotation(gqh.collisionNormal));
			var mineableObject = gqh.hit.collider.GetComponent<MineableObject>();
			if (!mineableObject)
				mineableObject = gqh.hit.collider.GetComponentInParent<MineableObject>();
			if (mineableObject)
			{
				mineableObject.OnToolHit(m_ToolPurposes, DamagePerHit, m_Efficiency * 1f);
				if (toolDurability) toolDurability.ManageToolDurability(Values.ToolDurabilityValues.DRILL_DURABILITY_MULTIPLIER);
				return;
			}
			
            // RockDestroyer2 is looked up only on the collider itself, not on its parents.
            if (gqh.hit.collider.GetComponent<RockDestroyer2>())
            {
                gqh.hit.collider.GetComponent<RockDestroyer2>()
                    .applyDamage(DamagePerHit, gqh.hit.point, Quaternion.LookRotation(gqh.collisionNormal));
                if (toolDurability) toolDurability.ManageToolDurability(Values.ToolDurabilityValues.DRILL_DURABILITY_MULTIPLIER);
                return;
            }

            var genericVitals = gqh.hit.collider.GetComponentInParent<GenericVitals>();
            if (genericVitals)
            {
                var buildStepByStepBase = genericVitals.GetComponent<BuildStepByStepBase>();
                if (buildStepByStepBase)
                {
                    // Drilling wears a building only while its health ratio is above one half. At
                    // 0.5 efficiency each hit removes 3.5 until the ratio is at or below 0.5.
                    // Durability is charged only when the change was applied.
                    var percentageHealth = genericVitals.Entity.Health.Get() / genericVitals.m_MaxHealth;
                    if (percentageHealth > 0.5f)
                    {
                        var healthEvent = UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-m_Efficiency * 7f *
                            1f);

                        var damageApplied = genericVitals.Try_ChangeHealth(healthEvent,
                            EntityEventHandler.DamageType.Intentional, true);
                        if (damageApplied && toolDurability)
                        {
                            toolDurability.ManageToolDurability(Values.ToolDurabilityValues.DRILL_DURABILITY_MULTIPLIER);
                        }
                    }

                    // Spawns a crack decal at the hit with a random roll from 0 to 359 degrees. It
                    // is linked to both the vitals and the build steps so that later aiming and
                    // grinding find the building through it.
                    if (buildingCrackPrefab != null)
                    {
                        var randomInt = Random.Range(0, 360);
                        var gameObject = Instantiate(buildingCrackPrefab);
                        gameObject.transform.position = gqh.hit.point;
                        gameObject.transform.rotation = Quaternion.LookRotation(gqh.collisionNormal);
                        gameObject.transform.localEulerAngles = new Vector3(
                            gameObject.transform.localEulerAngles.x,
                            gameObject.transform.localEulerAngles.y,
                            randomInt
                        );
                        gameObject.GetComponent<CraksDecal>().Setup(genericVitals);
                        gameObject.GetComponent<CraksDecal>().Setup(buildStepByStepBase);
                    }

                    var pieceParameters = buildStepByStepBase.GetComponent<PieceParameters>();
                    if (pieceParameters)
                    {
                        // Keeps at most 50 steam holes per piece. Below that, a new one is loaded
                        // and parented under the piece. At 50, the oldest (index 0) is moved to
                        // the new hit and appended, so the list holds the most recent holes in
                        // order.
                        if (pieceParameters.FXSteam.Count < 50)
                        {
                            var airHole = Instantiate(Resources.Load("Part_HoleAirExterior", typeof(GameObject))) as GameObject;
                            airHole.transform.position = gqh.hit.point;
                            airHole.transform.rotation =
                                Quaternion.LookRotation(gqh.collisionNormal);
                            airHole.transform.parent = pieceParameters.transform;
                            pieceParameters.FXSteam.Add(airHole);
                        }
                        else
                        {
                            var gameObject = pieceParameters.FXSteam[0];
                            pieceParameters.FXSteam.RemoveAt(0);
                            gameObject.transform.position = gqh.hit.point;
                            gameObject.transform.rotation = Quaternion.LookRotation(gqh.collisionNormal);
                            pieceParameters.FXSteam.Add(gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one grinder hit. A finished plant wins over a resource source, then come dynamic
        /// sources and finally buildings, which are resolved the same way as in
        /// AnotherToolFixedUpdate. Unfinished buildings lose a component; finished ones, and
        /// buildings without build steps, take damage and get a crack.
        /// </summary>
        private void GrinderOnHit()
        {
            OnSoundPlayStateChanged?.Invoke(ObjectName, true, "", false);

            var resourcesSourcue = gqh.hit.collider.GetComponentInParent<ResourcesSourcue>();

            var plant = gqh.hit.collider.GetComponentInParent<PlantLastStage>();
            if (plant)
            {
                plant.Grind();
                // Grinding a plant charges a fixed 0.125 durability rather than the grinder
                // multiplier.
                if (toolDurability) toolDurability.ManageToolDurability(0.125f);
            }
            else if (resourcesSourcue)
            {
                // Value passed to RemoveComponent with grindingSpeed. At 0.5 efficiency it is 0.5
                // x 2.3 x 1.5 = 1.725.
                var spentDurability = m_Efficiency * 2.3f * 1.5f;
                if (toolDurability) toolDurability.ManageToolDurability(Values.ToolDurabilityValues.GRINDER_DURABILITY_MULTIPLIER);
                resourcesSourcue.RemoveComponent(_FPManager, spentDurability, grindingSpeed, true);
                return;
            }
            else
            {
                var resourcesSourcesDynamic = gqh.hit.collider.GetComponentInParent<ResourcesSourcesDynamic>();
                if (resourcesSourcesDynamic)
                {
                    // Dynamic sources take efficiency directly and charge no durability.
                    resourcesSourcesDynamic.RemoveComponent(m_Efficiency);
                    return;
                }

                CraksDecal craksDecal = null;
                GenericVitals genericVitals;
                if (gqh.hit.collider.GetComponentInParent<BuildingPanel>() is BuildingPanel buildingPanel && buildingPanel)
                {
                    genericVitals = buildingPanel.transform.parent.GetComponentInParent<GenericVitals>();
                }
                else
                {
                    craksDecal = gqh.hit.collider.GetComponent<CraksDecal>();
                    if (craksDecal && craksDecal.genericVitals != null)
                    {
                        genericVitals = craksDecal.genericVitals;
                    }
                    else
                    {
                        genericVitals = gqh.hit.collider.GetComponentInParent<GenericVitals>();
                    }
                }

                if (genericVitals)
                {
                    // Same preference as in the panel logic: a decal's linked build steps first,
                    // otherwise those on the vitals object.
                    var buildStepByStepBase = craksDecal != null
                        ? craksDecal.buildStepByStep != null
                            ? craksDecal.buildStepByStep
                            : genericVitals.GetComponent<BuildStepByStepBase>()
                        : genericVitals.GetComponent<BuildStepByStepBase>();
                    if (buildStepByStepBase)
                    {
                        // A building still under construction is dismantled one component at a
                        // time instead of being damaged. This branch charges no durability.
                        if (buildStepByStepBase.Progres < buildStepByStepBase.CompletMax)
                        {
                            buildStepByStepBase.RemoveComponent(m_Efficiency);
                            return;
                        }
                        else
                        {
                            // Grinder damage is 21 times efficiency, so 10.5 per hit at 0.5, three
                            // times the drill's rate.
                            var healthEvent = UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-m_Efficiency * 14f *
                                1.5f);

                            var damageApplied = genericVitals.Try_ChangeHealth(healthEvent,
                                EntityEventHandler.DamageType.Intentional, true);
                            if (damageApplied && toolDurability)
                            {
                                toolDurability.ManageToolDurability(Values.ToolDurabilityValues.GRINDER_DURABILITY_MULTIPLIER);
                            }

                            if (buildingCrackPrefab != null)
                            {
                                // An existing decal deepens its crack instead of stacking a new
                                // one on the same spot.
                                if (craksDecal)
                                {
                                    craksDecal.ApplyDamage();
                                }
                                else
                                {
                                    var randomInt = Random.Range(0, 360);
                                    var gameObject = Instantiate(buildingCrackPrefab);
                                    gameObject.transform.position = gqh.hit.point;
                                    gameObject.transform.rotation = Quaternion.LookRotation(gqh.collisionNormal);
                                    gameObject.transform.localEulerAngles = new Vector3(
                                        gameObject.transform.localEulerAngles.x,
                                        gameObject.transform.localEulerAngles.y,
                                        randomInt
                                    );
                                    var craksDecalNew = gameObject.GetComponent<CraksDecal>();
                                    craksDecalNew.Setup(genericVitals);
                                    craksDecalNew.Setup(buildStepByStepBase);
                                }
                            }

                            return;
                        }
                    }
                    else
                    {
                        // Buildings without build steps take the same damage, and a new decal here
                        // is linked to the vitals only.
                        var healthEvent = UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-m_Efficiency * 14f *
                            1.5f);

                        var damageApplied = genericVitals.Try_ChangeHealth(healthEvent,
                            EntityEventHandler.DamageType.Intentional, true);
                        if (damageApplied && toolDurability)
                        {
                            toolDurability.ManageToolDurability(Values.ToolDurabilityValues.GRINDER_DURABILITY_MULTIPLIER);
                        }

                        if (buildingCrackPrefab != null)
                        {
                            if (craksDecal)
                            {
                                craksDecal.ApplyDamage();
                            }
                            else
                            {
                                var randomInt = Random.Range(0, 360);
                                var gameObject = Instantiate(buildingCrackPrefab);
                                gameObject.transform.position = gqh.hit.point;
                                gameObject.transform.rotation = Quaternion.LookRotation(gqh.collisionNormal);
                                gameObject.transform.localEulerAngles = new Vector3(
                                    gameObject.transform.localEulerAngles.x,
                                    gameObject.transform.localEulerAngles.y,
                                    randomInt
                                );
                                gameObject.GetComponent<CraksDecal>().Setup(genericVitals);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one welder hit. Plug sockets are repaired by 25, and the hot-repair achievement
        /// is checked before any healing, so it sees health from before this hit. Then a building
        /// under construction gets a component, a built one is healed, or a repairer gains health.
        /// Hull damage, upgrades and heating are tried afterwards on every hit, whatever came
        /// before.
        /// </summary>
        private void WelderOnHit()
        {
            SoundTools.Play(SoundType.Welder);
            OnSoundPlayStateChanged?.Invoke(ObjectName, true, "", false);

            // Resurrect broken elec plugs with a welding torch.
			var plugSocket = gqh.hit.collider.GetComponentInParent<BasePlugSocket>();
            if (plugSocket)
            {
                plugSocket.Repair(25f);
            }

            TryToUnlockAchievement();

            var genericVitals = gqh.hit.collider.GetComponentInParent<GenericVitals>();

            if (genericVitals)
            {
                var buildStepByStep = genericVitals.GetComponent<BuildStepByStep>();
                if (buildStepByStep)
                {
                    // When no component could be added, the welder heals instead, but only if
                    // BuildObjects is among its purposes: 14 times efficiency, or 7 per hit at
                    // 0.5.
                    if (!buildStepByStep.TryAddComponent(m_ToolPurposes, m_Efficiency * 1f))
                    {
                        var foundBuildToolPurpose = false;
                        for (var i = 0; i < m_ToolPurposes.Length; i++)
                        {
                            if (m_ToolPurposes[i] == ToolPurpose.BuildObjects)
                            {
                                foundBuildToolPurpose = true;
                            }
                        }

                        if (foundBuildToolPurpose)
                        {
                            var healthEvent = UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(m_Efficiency * 14f *
                                1f);

                            genericVitals.Try_ChangeHealth(healthEvent,
                                EntityEventHandler.DamageType.Intentional, true);
                        }
                    }

                    // Spawns one trail at a time, and only while the piece is not yet placed.
                    // ParticleStop clears it so the next weld can spawn another.
                    if (WelderTrail == null && buildStepByStep.GetComponent<BuildingPiece>().State != PieceState.Placed)
                    {
                        WelderTrail =
                            Instantiate(Resources.Load("WelderTrail", typeof(GameObject)), gqh.hit.point,
                                Quaternion.LookRotation(gqh.collisionNormal)) as GameObject;
                    }
                }
                else
                {
                    // Vitals without BuildStepByStep are healed with no purpose check.
                    var healthEvent = UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(m_Efficiency * 14f *
                        1f);

                    genericVitals.Try_ChangeHealth(healthEvent,
                        EntityEventHandler.DamageType.Intentional, true);
                }
            }
            else
            {
                // A repairer is tried only when no GenericVitals was found in the collider's
                // parents.
                var repairer = gqh.hit.collider.GetComponentInParent<ObjectRepairer>();
                if (repairer)
                {
                    var hp = m_Efficiency * 14f * 1f;
                    repairer.changeHP(hp);
                }
            }
            
            // Hull damage is searched in the collider's children and repaired only when it is
            // marked broken.
            var damage = gqh.hit.collider.GetComponentInChildren<HullDamage>();
            if(damage != null && damage.isBroken)
                damage.ProcessRepair();
            
            // An upgradable object accepts components only while isDisplaing is set, and is looked
            // up on the collider alone.
            var upgradable = gqh.hit.collider.GetComponent<UpgradableObject>();
            if (upgradable)
            {
                if (upgradable.isDisplaing)
                    upgradable.TryAddComponent(m_ToolPurposes, m_Efficiency * 1f);
            } 
            
            var flammable = gqh.hit.collider.GetComponent<FlammableObject>();
            if (flammable)
                flammable.Heating(gqh.hit.point);
        }

        /// <summary>
        /// Checks the collider's own object and then its direct parent. Each must carry a
        /// BuildingPiece, a SingleWaterDevice and a GenericVitals together to count.
        /// </summary>
        private void TryToUnlockAchievement()
        {
            if (gqh.hit.collider.TryGetComponent<BuildingPiece>(out var buildingPiece)
                && gqh.hit.collider.TryGetComponent<SingleWaterDevice>(out var waterDevice)
                && gqh.hit.collider.TryGetComponent<GenericVitals>(out var genericVitals)
               )
            {
                UnlockHotRepairAchievement(
                    buildingPiece, waterDevice, genericVitals
                );
            }

            if (gqh.hit.transform.parent == null)
                return;

            if (gqh.hit.transform.parent.TryGetComponent<BuildingPiece>(out var buildingPiece2)
                && gqh.hit.transform.parent.TryGetComponent<SingleWaterDevice>(out var waterDevice2)
                && gqh.hit.transform.parent.TryGetComponent<GenericVitals>(out var genericVitals2)
               )
            {
                UnlockHotRepairAchievement(
                    buildingPiece2, waterDevice2, genericVitals2
                );
            }
        }

        /// <summary>
        /// Requires a built methane device whose health ratio is above 0.999 yet not exactly full.
        /// With a maximum of 1000, 999.5 qualifies while 998 and 1000 do not.
        /// </summary>
        private static void UnlockHotRepairAchievement(BuildingPiece buildingPiece, SingleWaterDevice waterDevice,
            GenericVitals genericVitals)
        {
            if (buildingPiece.State == PieceState.Builded
                && waterDevice.substanceType == SubstanceType.Methane
                && genericVitals.Entity.Health.Get() / genericVitals.m_MaxHealth > 0.999f
                && genericVitals.Entity.Health.Get() != genericVitals.m_MaxHealth
               )
            {
                UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(
                    Achievement.ACHIEVEMENT_HOT_REPAIRS);
            }
        }

        /// <summary>
        /// Ignored when another item is equipped that this tool does not also cover. Param 2 clears
        /// the take and tells the manager to drop the current tool, 3 marks a take without touching
        /// the model, and any other value marks a take and shows the model.
        /// </summary>
        public override void On_ShowTool(int param)
        {
            if (Player.EquippedItem.Get() &&
                Player.EquippedItem.Get().Name != ObjectName &&
                !HasAnotherObject(Player.EquippedItem.Get().Name))
            {
                return;
            }

            if (param == 2)
            {
                takeTool = false;
                _FPManager.ClearCurrentTool();
            }
            else if (param == 3)
            {
                takeTool = true;
            }
            else
            {
                takeTool = true;
                if (ToolModel != null)
                {
                    SetVisibleToolModel(takeTool, Player.EquippedItem.Get());
                }
            }
        }

        /// <summary>
        /// Also cancels use, so a toggled tool does not keep working after its model is hidden or
        /// shown again.
        /// </summary>
        public virtual void SetVisibleToolModel(bool isVisible, SavableItem item = null)
        {
            if (ToolModel != null)
            {
                ToolModel.gameObject.SetActive(isVisible);
            }

            interact = false;
        }

        /// <summary>
        /// On the first call after a take, it starts IK, clears takeTool and tells the manager the
        /// tool is equipped. Later calls restart IK only when the controller's CheckIK on LH
        /// returns false.
        /// </summary>
        public override void On_IK_Enabled()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            if (takeTool)
            {
                PlayerAnimatorController.Instance.StartIK(RH, LH, RHH, LHH, rightWeight, leftWeight);
                takeTool = false;
                _FPManager.ToolIsEquip();
            }
            else
            {
                bool checkIK = PlayerAnimatorController.Instance.CheckIK(LH);
                if (!checkIK)
                {
                    PlayerAnimatorController.Instance.StartIK(RH, LH, RHH, LHH, rightWeight, leftWeight);
                }
            }
        }

        /// <summary>
        /// While enabled, isInit is set and this only re-checks IK. Before OnEnable it goes through
        /// On_IK_Enabled, which returns early unless the component is active and enabled.
        /// </summary>
        public void Init()
        {
            if (isInit)
            {
                CheckIK();
            }
            else
            {
                On_IK_Enabled();
            }
        }

        /// <summary>
        /// Restarts IK when the controller's check fails or when LH is null.
        /// </summary>
        public void CheckIK()
        {
            if ((!PlayerAnimatorController.Instance.CheckIK(LH)) || LH == null)
            {
                PlayerAnimatorController.Instance.StartIK(RH, LH, RHH, LHH, rightWeight, leftWeight);
            }
        }

        /// <summary>
        /// Called by name through Invoke 0.4 s after the last hit, and directly when use is toggled
        /// off or the ray loses its target. Besides stopping particles it ends use, cleans up the
        /// welder trail and stops the durability coroutine, so all welder effects end together.
        /// </summary>
        private void ParticleStop()
        {
            interact = false;
            if (_ps)
            {
                _ps.Stop();
                OnParticlePlayStateChanged?.Invoke(ObjectName, false);
            }

            if (WelderTrail != null)
            {
                WelderTrail.GetComponent<WelderTrail>().Clean();
                WelderTrail = null;
            }

            particlePlay = false;
            if (toolDurability && blowTorchDurabilityCor != null)
            {
                StopCoroutine(blowTorchDurabilityCor);
                blowTorchDurabilityCor = null;
            }
        }

        private void StopWorking()
        {
            PlayerAnimatorController.Instance.animator.SetBool(PlayerAnimatorKeys.WORKING, false);
        }

        /// <summary>
        /// Returns false while the cooldown runs or the tool is unusable. Otherwise it sends
        /// whether the target is within m_MaxReach, sends Attack and sets the next use time; at 10
        /// s with 0.5 s between attacks, the next use is at 10.5 s. Draggable objects get no range
        /// message while WORKING is on, yet Attack is still sent.
        /// </summary>
        public override bool TryAttackOnce(Camera camera)
        {
            if (Time.time < m_NextUseTime)
                return false;

            if (toolDurability && toolDurability.ToolUnusable)
                return false;

            var raycastData = Player.RaycastData.Get();
            if (raycastData)
            {
                if (raycastData.ObjectIsInteractable)
                {
                    if (raycastData.InteractableObject is DragableObject)
                    {
                        if (!PlayerAnimatorController.Instance.animator.GetBool(PlayerAnimatorKeys.WORKING))
                        {
                            var inRange = raycastData.HitInfo.distance < m_MaxReach;
                            MeleeAttack.Send(inRange);
                        }
                    }
                    else
                    {
                        var inRange = raycastData.HitInfo.distance < m_MaxReach;
                        MeleeAttack.Send(inRange);
                    }
                }
                else
                {
                    var inRange = raycastData.HitInfo.distance < m_MaxReach;
                    MeleeAttack.Send(inRange);
                }
            }
            else
            {
                // With no raycast data, the attack is reported as out of range.
                MeleeAttack.Send(false);
            }

            Attack.Send();

            m_NextUseTime = Time.time + m_TimeBetweenAttacks;

            return true;
        }

        /// <summary>
        /// Hides both panels and arms the one-time component reset in AnotherToolFixedUpdate.
        /// </summary>
        private void DisableBuildingPanel()
        {
            requiresResetOfBuildingComponents = true;
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide(false);
            MonoSingleton<HPCirclePanel>.Instance.hide();
        }

        /// <summary>
        /// The three Invoke methods let other code raise this tool's events with its ObjectName
        /// filled in.
        /// </summary>
        public void InvokeVisibilityStateChangedEvent(bool state)
        {
            OnVisibilityStateChanged?.Invoke(ObjectName, state);
        }

        public void InvokeParticlePlayStateChangedEvent(bool value)
        {
            OnParticlePlayStateChanged?.Invoke(ObjectName, value);
        }

        public void InvokeSoundPlayStateChangedEvent(bool isPlay, string clipName = "", bool isLooping = false)
        {
            OnSoundPlayStateChanged?.Invoke(ObjectName, isPlay, clipName, isLooping);
        }

        /// <summary>
        /// Purposes a tool can list in m_ToolPurposes. Within this class only BuildObjects is
        /// tested directly, by the welder; the full array is passed on to mining and component
        /// calls.
        /// </summary>
        public enum ToolPurpose
        {
            CutWood,
            BreakRocks,
            BuildObjects
        }
    }
}
