/*
 * Controls one anti-meteorite launcher: a pool of reusable rocket objects, an ammo count mirrored
 * by visible rocket models, and a current LauncherState that Update advances every frame. While
 * the state is Aiming, Update tries to fire. A shot takes a free pooled rocket, attaches launch
 * and fly aligners, launches it at aimTarget, and on explosion damages every IRocketAimTarget
 * within destroyRange. Ammo arrives through the supplier's OnAddAmmo event, capped at
 * maxAmountOfAmmo. Power tracking and saving start only once the building completes, and ammo plus
 * action state are stored with ES2 under a key built from the building piece ID.
 */
using Evlemex.OccupyMars.AntiMeteorite.Data;
using Evlemex.OccupyMars.AntiMeteorite.Launcher.Rockets;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Tools.Detonating;
using System;
using System.Collections.Generic;
using Aura2API;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.CircuitBoardController;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class RocketLauncher : MonoBehaviour
    {
        [SerializeField] private SinglePowerDevice powerDevice;

        [Header("Shooting")]
        [SerializeField] private Rocket rocketPrefab;

        [SerializeField] private Transform shotBarrel;

        /// <summary>
        /// Cooldown in seconds, copied into passedShotPeriod on every shot attempt that passes
        /// PerformShot's checks.
        /// </summary>
        [SerializeField]
        [Range(0.01f, 60)] private float shotPeriod;

        /// <summary>
        /// Radius of the OverlapSphere taken where a rocket explodes; each collider inside with an
        /// IRocketAimTarget component gets OnRocketDamage.
        /// </summary>
        [SerializeField]
        [Range(0, 100)] private float destroyRange = 5;

        /// <summary>
        /// Given to each rocket's RocketLaunchAligner; the fly aligner only activates when that
        /// launch phase ends.
        /// </summary>
        [SerializeField]
        [Range(0.01f, 60)] private float launchTime;

        [SerializeField] private bool updateTargetWhenNull;

        [SerializeField] private EmptyUnityEvent onShot;

        /// <summary>
        /// rotationScale and speedScale are copied onto the RocketFlyAligner of every fired rocket.
        /// </summary>
        [Header("Rocket")]
        [SerializeField]
        [Range(0.1f, 100)]
        private float rotationScale = 1f;

        [SerializeField]
        [Range(0.1f, 10)]
        private float speedScale = 1f;

        /// <summary>
        /// Rocket pool filled with maxAmountOfAmmo objects in Awake. A rocket is free when
        /// isLaunched is false, and the pool grows by one whenever every rocket in it is in flight.
        /// </summary>
        private List<IRocketLauncherSupply> ammo = new List<IRocketLauncherSupply>();
        /// <summary>
        /// Remaining cooldown in seconds. Update only decrements it while positive, so it can end
        /// slightly below zero, which ShotAllowed still treats as allowed.
        /// </summary>
        private float passedShotPeriod;

        [Header("Aiming")]
        [SerializeField] private Transform shotDirection;

        [SerializeField] private Transform aimTarget;

        public Transform AimTarget
        {
            get => aimTarget;
            set => aimTarget = value;
        }

        [SpaceAttribute]
        [SerializeField] Aimer[] aimers;

        [HeaderAttribute("Suppliement")]
        [SerializeField] private int maxAmountOfAmmo;

        [SerializeField] private SupplyEvent onAddAmmo;

        [SerializeField] private RocketLauncherSupplier supplier;

        /// <summary>
        /// RocketLauncherPanel subscribes here to switch its buttons for a given action state.
        /// </summary>
        public Action<LauncherActionState> updateButtonInteraction;

        public event UnityAction OnAddAmmo
        {
            add => onAddAmmo.AddListener(value);
            remove => onAddAmmo.RemoveListener(value);
        }

        public event UnityAction OnShot
        {
            add => onShot.AddListener(value);
            remove => onShot.RemoveListener(value);
        }

        public bool ShotAllowed => passedShotPeriod <= 0;

        public RocketLauncherSupplier Supplier => supplier;

        public bool HasPower { get; set; }
        public LauncherState State { get; set; }

        public int AmmoMaxAmount => maxAmountOfAmmo;

        /// <summary>
        /// Set it through AmmoAmount so the rocket models follow; writing this field directly
        /// leaves them unchanged.
        /// </summary>
        public int ammoAmount;

        public int AmmoAmount
        {
            get => ammoAmount;
            set
            {
                ammoAmount = value;
                // Requires suppliedRocketModels to have at least AmmoMaxAmount entries and
                // AmmoAmount not above that.
                UpdateRocketModels();
            }
        }

        private void Awake()
        {
            // The state is assigned before the supplier check, so Update has a state even when
            // Awake returns early.
            State = new InitState(this, true);

            // The early return also skips the rocket pool, the target controller registration and
            // the build and load subscriptions.
            if (supplier == null)
            {
                BetterDebug.LogError("Rocket", "Supplier isn't attached to the rocket launcher. Unable to add new rockets.");
                return;
            }

            supplier.OnAddAmmo += AddAmmo;
            // After each ammo delivery, and after each shot through onShot, the target controller
            // looks for a new target to destroy.
            supplier.OnAddAmmo += MonoSingleton<RocketTargetController>.Instance.FindTargetToDestroy;
            onShot.AddListener(MonoSingleton<RocketTargetController>.Instance.FindTargetToDestroy);
            MonoSingleton<RocketTargetController>.Instance.AddLauncher(this);

            // Fills the pool up front so shots normally reuse rockets instead of instantiating
            // them.
            CreateRockets(maxAmountOfAmmo);

            // Saving and power tracking are deferred until the building is finished.
            BSBS.OnBuildComplete += OnBuildComplete;

            DataManager.OnLoadDataAfterBuildings += Load;
            UpdateRocketModels();
        }

        /// <summary>
        /// Unsubscribes itself, so the save hook and power listener are added only once.
        /// energyChange runs immediately so the current power level applies at once.
        /// </summary>
        private void OnBuildComplete()
        {
            DataManager.OnSaveData += Save;
            BSBS.OnBuildComplete -= OnBuildComplete;
            energyChange();
            powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
        }

        /// <summary>
        /// Lack of power forces NoPowerState unless already there, so repeated notifications do not
        /// recreate it. Regained power only sets HasPower; the state is left to the current state
        /// to change.
        /// </summary>
        public void energyChange()
        {
            if (!powerDevice.isEnoughValue())
            {
                HasPower = false;
                if (this.State.Action != LauncherActionState.NoPower)
                    State = new NoPowerState(this);
            }
            else
            {
                HasPower = true;
            }
        }

        private void Update()
        {
            if (passedShotPeriod > 0)
                passedShotPeriod -= Time.deltaTime;

            // The state acts before the shot attempt, so AimState's readyToShot reflects this
            // frame's aiming.
            State.PerformAction(Time.deltaTime);

            // Calls PerformShot without the override flag, so a shot happens only when the state
            // allows actions and reports ready.
            if(State.Action == LauncherActionState.Aiming)
                PerformShot();
        }

        private void OnDestroy()
        {
            onShot.RemoveAllListeners();

            if(MonoSingleton<RocketTargetController>.Instance)
            {
                MonoSingleton<RocketTargetController>.Instance.RemoveLauncher(this);
            }
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadDataAfterBuildings -= Load;
            BSBS.OnBuildComplete -= OnBuildComplete;
            supplier.OnAddAmmo -= AddAmmo;

            // During scene unloading the method returns here, before the target controller is
            // removed from the supplier.
            if (DataManager.Instance.DuringSceneUnloading)
                return;

            supplier.OnAddAmmo -= MonoSingleton<RocketTargetController>.Instance.FindTargetToDestroy;
        }

        /// <summary>
        /// Fires one rocket and returns true, or returns false when there is no ammo. Launching
        /// clears the aim target and raises onShot.
        /// </summary>
        private bool Shot()
        {
            if (AmmoAmount <= 0)
                return false;

            // Taken before the decrement; ChooseRocket never fails, as it creates a rocket when
            // none is free.
            var rocket = ChooseRocket();

            AmmoAmount -= 1;

            IRocketAimTarget aimTargetComponents;
            aimTarget.TryGetComponent(out aimTargetComponents);

            // The rocket's up axis is turned along the barrel, matching the fly aligner's
            // DefaultDirection of up.
            rocket.Transform.rotation = Quaternion.FromToRotation(Vector3.up, shotBarrel.forward);
            rocket.Transform.position = shotBarrel.position;

            rocket.ControlType = ControlBehaviour.Custom;
            rocket.FlyDirection = shotBarrel.forward;
            // New aligner components are added on each shot and destroyed in OnExplode, so a
            // reused rocket does not pile them up.
            RocketFlyAligner flyAligner = rocket.GameObject.AddComponent<RocketFlyAligner>();
            flyAligner.SpeedScale = speedScale;
            flyAligner.RotationScale = rotationScale;
            flyAligner.DefaultDirection = Vector3.up;
            flyAligner.FlyObject = rocket;
            flyAligner.Target = aimTarget;



            RocketLaunchAligner launchAligner = rocket.GameObject.AddComponent<RocketLaunchAligner>();
            // The fly aligner only steers toward the target once the launch phase reports its end.
            launchAligner.OnLaunchEnd += () => flyAligner.Active = true;
            launchAligner.LaunchTime = launchTime;

            // Copied to a local, so the explosion uses the radius in force when the rocket was
            // fired.
            float explodeRadius = destroyRange;
            rocket.OnExplode += () =>
            {
                // Marks the rocket free again, so ChooseRocket can reuse it and SaveData stops
                // counting it as in flight.
                rocket.isLaunched = false;
                // The null checks skip components already destroyed, which Unity compares equal to
                // null.
                if (flyAligner != null)
                {
                    UnityEngine.Object.Destroy(flyAligner);
                }
                if (launchAligner != null)
                {
                    UnityEngine.Object.Destroy(launchAligner);
                }
                rocket.ClearOnEndFlyEvent();
                Collider[] enemies = Physics.OverlapSphere(rocket.Transform.position, explodeRadius);
                foreach (Collider enemyCollider in enemies)
                {
                    IRocketAimTarget target = enemyCollider.gameObject.GetComponent<IRocketAimTarget>();
                    if (target != null)
                    {
                        target.OnRocketDamage();
                    }
                }
            };

            // Marked as launched before Activate and Launch, so ChooseRocket skips it from now on.
            rocket.isLaunched = true;
            rocket.Activate();

            rocket.Launch();
            
            GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_DEFENCE);

            // The target is dropped after every shot; the onShot listener added in Awake then asks
            // the target controller for the next one.
            RestAimTarget();
            onShot?.Invoke();
            return true;
        }
        /// <summary>
        /// Returns the first free rocket in pool order. If all are in flight, for example 3 of 3, a
        /// fourth is created and returned as the last element.
        /// </summary>
        private IRocketLauncherSupply ChooseRocket()
        {
            foreach (var supply in ammo)
            {
                if (!supply.isLaunched)
                    return supply;
            }

            CreateRockets(1);
            return ammo[ammo.Count - 1];
        }

        /// <summary>
        /// Loads as many rockets as fit. Example with max 6 and ammo 4: a slot of 3 adds 2 and
        /// leaves 1 in the pickup's stack; a slot of 2 adds 2 and destroys the pickup. A full
        /// launcher returns at once and leaves the pickup untouched.
        /// </summary>
        private void AddAmmo(IRocketLauncherSupply newAmmo)
        {
            if (AmmoAmount == maxAmountOfAmmo)
                return;

            // The smaller of the free space and the slot size.
            int rocketsAmount = (maxAmountOfAmmo - AmmoAmount) < newAmmo.AmountOfRocketsInSlot ?
                (maxAmountOfAmmo - AmmoAmount) :
                newAmmo.AmountOfRocketsInSlot;

            bool isLimitingAmount = (maxAmountOfAmmo - AmmoAmount) < newAmmo.AmountOfRocketsInSlot;

            AmmoAmount += rocketsAmount;

            onAddAmmo?.Invoke();

            if (isLimitingAmount)
            {
                newAmmo.ItemPickup.ItemToAdd.CurrentInStack = newAmmo.AmountOfRocketsInSlot - rocketsAmount;
            }
            else
            {
                // Dragging is stopped before the dragged pickup is deactivated and destroyed.
                GameController.LocalPlayer.DragObject.TryStop();
                newAmmo.Deactivate();
                newAmmo.GameObject.Destroy();
            }
        }

        /// <summary>
        /// Each rocket spawns 20 units above the barrel, deactivated and flagged reusable, until
        /// Shot places it at the barrel.
        /// </summary>
        private void CreateRockets(int number)
        {
            for (int i = 0; i < number; i++)
            {
                var rocket = Instantiate(
                    rocketPrefab,
                    shotBarrel.position + Vector3.up * 20,
                    Quaternion.FromToRotation(Vector3.up, shotBarrel.forward));

                ammo.Add(rocket);
                rocket.Deactivate();
                rocket.isReusable = true;
            }
        }

        [SerializeField] public Transform pistonA;
        [SerializeField] public Transform pistonB;

        [SerializeField] List<Collider> collidersToHideOnShot;
  
        [SerializeField] UnityEngine.GameObject[] suppliedRocketModels;

        /// <summary>
        /// Hides the first AmmoMaxAmount models, then shows the first AmmoAmount, so with ammo 2 of
        /// 6 only models 0 and 1 are visible. A length mismatch is only logged; an index past the
        /// array's end throws.
        /// </summary>
        private void UpdateRocketModels()
        {
            if (AmmoMaxAmount != suppliedRocketModels.Length)
                Debug.Log("Update number of rocket models");

            for (int i = 0; i < AmmoMaxAmount; i++)
                suppliedRocketModels[i].gameObject.SetActive (false);

            for (int i = 0; i < AmmoAmount; i++)
            {
                Debug.Log(i.ToString()+"dodaje");
                suppliedRocketModels[i].gameObject.SetActive(true);
            }
                
        }
        /// <summary>
        /// Always returns true and does not check power, ammo or target. A fresh AimState is
        /// created unless the launcher is already aiming.
        /// </summary>
        public bool EnterAimMode()
        {  
            if (State.Action == LauncherActionState.Aiming) return true;

            State = new AimState(this);

            return true;
        }

        /// <summary>
        /// Returns true without change when disabled. Returns false when the state disallows
        /// actions or a target is set; otherwise switches to ReturnDefaultState in Suppliement
        /// mode.
        /// </summary>
        public bool EnterSupplyMode()
        {
            if (State.Action == LauncherActionState.Disable)
            {
                return true;
            }

            if (!State.ActionAllowed)
                return false;

            if (aimTarget != null)
            {
                return false;
            }

            State = new ReturnDefaultState(this, ReturnDefaultState.DefaultState.Suppliement);

            return true;
        }

        /// <summary>
        /// ignoreShotReadiness skips ReadyToShot, and with it the cooldown and alignment checks,
        /// but not ActionAllowed. The cooldown restarts even when Shot then fails for lack of ammo.
        /// </summary>
        public bool PerformShot(bool ignoreShotReadiness = false)
        {
            if (State.ActionAllowed)
            {
                if (ignoreShotReadiness || State.ReadyToShot)
                {
                    passedShotPeriod = shotPeriod;
                    return Shot();
                }
            }
            return false;
        }

        /// <summary>
        /// Same effect as the AimTarget setter.
        /// </summary>
        public void SetNewTarget(Transform transform)
        {
            aimTarget = transform;
        }

        public Aimer[] Aimers => aimers;

        [ContextMenu("current state")]
        public void CurrentState()
        {
            Debug.Log(State);
        }

        [ContextMenu("align pistols")]
        public void AlignPistols()
        {
            pistonA.LookAt(pistonB, Vector3.forward);
            pistonB.LookAt(pistonA, Vector3.forward);

            pistonA.localRotation = Quaternion.Euler(pistonA.rotation.eulerAngles.x,0,0);

            pistonB.localRotation = Quaternion.Euler(-pistonB.rotation.eulerAngles.x + 360 - Aimers[1].Source.localEulerAngles.x,0,0);

        }

        /// <summary>
        /// Applied to every collider in collidersToHideOnShot; AimState turns them off on entry and
        /// back on at exit.
        /// </summary>
        public void EnableColliders(bool isEnable)
        {
            foreach(Collider collider in collidersToHideOnShot)
            {
                collider.enabled = isEnable;
            }
        }

        [Serializable]
        public class SupplyEvent : UnityEvent
        {
        }

        [Serializable]
        public class EmptyUnityEvent : UnityEvent
        {
        }

        /// <summary>
        /// One rotating part of the launcher. AlignmentSpeed is in degrees per second, and
        /// AlignmentAngle is the tolerance in degrees within which the part counts as aligned.
        /// </summary>
        [Serializable]
        public class Aimer
        {
            [HeaderAttribute("Axis")]
            public bool AlignX;

            public bool AlignY;

            public bool AlignZ;

            [HeaderAttribute("Alignment")]

            public float AlignmentSpeed;

            [Range(0.01f, 360)]
            public float AlignmentAngle;

            [SpaceAttribute]
            public Transform Source;

            [HeaderAttribute("Y angle limitation")]
            public float maxXAngle = 360;
            public float minXAngle = 300;

            public bool AlignedToDefault { get; private set; }
            public bool AlignedToTarget { get; private set; }
            /// <summary>
            /// Euler angles used by AimToDefault as the rest orientation.
            /// </summary>
            public Vector3 DefaultRotation { get; set; }

            private Vector3 GetDirectionVector(Vector3 targetPosition)
            {
                Vector3 target = targetPosition - Source.position;

                return target.normalized;

            }


            /// <summary>
            /// Builds a look rotation toward the target, zeroes the Euler axes not enabled, and
            /// turns Source's local rotation toward it by at most AlignmentSpeed * deltaTime
            /// degrees. Alignment is measured before this frame's step: with AlignmentAngle 5 and 4
            /// degrees left, it already reports aligned.
            /// </summary>
            public void AimToTarget (Vector3 targetPosition)
            {
                var targetRotation = Quaternion.LookRotation(GetDirectionVector(targetPosition)).eulerAngles;

                if (!AlignX)
                    targetRotation.x = 0;

                if (!AlignY)
                    targetRotation.y = 0;

                if (!AlignZ)
                    targetRotation.z = 0;

                Quaternion newQuaterion = Quaternion.Euler(targetRotation);

                AlignedToTarget = Quaternion.Angle(Source.localRotation, newQuaterion) <= AlignmentAngle;
                AlignedToDefault = false;
                
                if (Source.localRotation != newQuaterion)
                    Source.localRotation = Quaternion.RotateTowards(Source.localRotation, newQuaterion, AlignmentSpeed * Time.deltaTime);
            }

            /// <summary>
            /// Same stepping as AimToTarget, but toward DefaultRotation, and it clears
            /// AlignedToTarget.
            /// </summary>
            public void AimToDefault ()
            {
                var mat = Quaternion.Euler(DefaultRotation);

                AlignedToDefault = Quaternion.Angle(Source.localRotation, mat) <= AlignmentAngle;
                AlignedToTarget = false;

                if (Source.localRotation != mat)
                    Source.localRotation = Quaternion.RotateTowards(Source.localRotation, mat, AlignmentSpeed * Time.deltaTime);
            }
        }
        /// <summary>
        /// Saves store these values as integers, so reordering the members changes what older saves
        /// load as.
        /// </summary>
        public enum LauncherActionState
        {
            Default,
            NoPower,
            Disable,
            Aiming,
            Shooting
        }
        [SerializeField]
        private BuildStepByStep BSBS;

        /// <summary>
        /// The building piece ID from here makes each launcher's save key distinct.
        /// </summary>
        [SerializeField]
        protected global::UltimateSurvival.PieceVitals vitals;
        [SerializeField]
        protected ChangePanelBoardController boardController;

        public void RestAimTarget()
        {
            aimTarget = null;
        }

        /// <summary>
        /// Save failures are only logged, never rethrown.
        /// </summary>
        private void Save()
        {
            try
            {
                ES2.Save(SaveData(), "BuildingSpecificData?tag=RocketLauncher" + this.vitals.BuildingPiece.ID.ToString());
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }

        }
        /// <summary>
        /// Does nothing when no entry exists under this launcher's key; failures are logged.
        /// </summary>
        private void Load()
        {
            try
            {
                if (ES2.Exists("BuildingSpecificData?tag=RocketLauncher" + this.vitals.BuildingPiece.ID.ToString()))
                {
                    RocketLauncherSaveES2 data = ES2.Load<RocketLauncherSaveES2>("BuildingSpecificData?tag=RocketLauncher" + this.vitals.BuildingPiece.ID.ToString());
                    LoadData(data);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }

        }
        /// <summary>
        /// Restores ammo and raises onAddAmmo so listeners such as the panel refresh. A saved
        /// Shooting state resumes as Aiming, and a value outside the enum leaves the current state
        /// in place.
        /// </summary>
        private void LoadData(RocketLauncherSaveES2 rocketLauncherSaveES2)
        {
            AmmoAmount = rocketLauncherSaveES2.ammoAmount;
            onAddAmmo?.Invoke();
            switch ((LauncherActionState)rocketLauncherSaveES2.currentActionState)
            {
                case LauncherActionState.Aiming:
                    {
                        State = new AimState(this);
                        break;
                    }
                case LauncherActionState.Default:
                    {
                        State = new ReturnDefaultState(this, ReturnDefaultState.DefaultState.Init);
                        break;
                    }
                case LauncherActionState.Shooting:
                    {
                        State = new AimState(this);
                        break;
                    }
                case LauncherActionState.Disable:
                    {
                        State = new DisableState(this);
                        break;
                    }
                case LauncherActionState.NoPower:
                    {
                        State = new NoPowerState(this);
                        break;
                    }
            }
        }

        /// <summary>
        /// Rockets still in flight count back as ammo, capped at the max. With max 6: 3 loaded and
        /// 2 flying saves 5; 5 loaded and 2 flying saves 6.
        /// </summary>
        private RocketLauncherSaveES2 SaveData()
        {
            int amountInRockets = 0;
            foreach (var rocket in ammo)
            {
                if (rocket.isLaunched)
                    amountInRockets += 1;
            }

            return new RocketLauncherSaveES2(
                State.Action,
                AmmoAmount + amountInRockets <= maxAmountOfAmmo ? AmmoAmount + amountInRockets : maxAmountOfAmmo
            );
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
        }
    }
}
