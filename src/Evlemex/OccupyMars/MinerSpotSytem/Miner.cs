/*
 * Runs a miner's load zone for a rover's semi-trailer and the automatic crane motion that moves
 * rock into a tipper or carries a container. Trigger callbacks and SetPlayerPlace feed
 * CheckPosition. It starts a polling coroutine that, four times a second, checks distance, fill
 * level and upgrade, and toggles the load button and helmet and rover prompts.
 * MoveCraneToSemiTrailer and MoveCraneForContainer rebuild the step list in
 * automaticMovementManager and return its total time. SetNextAnimStepBase tweens a set of float
 * fields toward each step, and Update copies those fields onto the crane transforms every frame.
 * Step end callbacks reparent the container's central point between its own parent, crane E and
 * the miner upgrade, and the Reverse methods undo this.
 */
using DG.Tweening;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.AutomaticMovement;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Generator;
using Evlemex.OccupyMars.Miners;
using Evlemex.OccupyMars.Spot;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    /// <summary>
    /// Beyond the miner base, it serves as the semi-trailer handler that SetRoverPanel registers on
    /// the rover panel, and as the owner whose steps the automatic movement manager drives.
    /// </summary>
    public class Miner : MinerBase, Evlemex.OccupyMars.SemiTrailer.ISemiTrailerHandler, IAutomaticMovementManager
    {
        #region IDemolishGlobal implementation

        /// <summary>
        /// OnLoad uses this as the largest distance, in world units, at which a child piece still
        /// counts as sitting on a socket.
        /// </summary>
        public float PositionOffsetError
        {
            get { return positionOffsetError; }
            set => positionOffsetError = value;
        }

        public float RotationOffsetError
        {
            get { return rotationOffsetError; }
            set => rotationOffsetError = value;
        }

        #endregion

        #region iLoadZone implementation

        public AudioSource AudioSource => m_AudioSource;

        /// <summary>
        /// The three Stay flags are set by the enter, exit and block-dropping triggers; Refresh
        /// resets load state only when all three are false.
        /// </summary>
        public bool StayInEnterCollider
        {
            get { return stayInEnterCollider; }
            set { stayInEnterCollider = value; }
        }

        public bool StayInBlockDropingTrigger
        {
            get { return stayInBlockDropingTrigger; }
            set { stayInBlockDropingTrigger = value; }
        }

        public bool StayInExitCollider
        {
            get { return stayInExitCollider; }
            set { stayInExitCollider = value; }
        }

        /// <summary>
        /// Cleared by Refresh once the rover has left every trigger.
        /// </summary>
        public bool HasRoverKeeper
        {
            get { return hasRoverKeeper; }
            set { hasRoverKeeper = value; }
        }

        public RoverPanelController RoverPanel => roverPanel;

        #endregion

        #region variables

        /// <summary>
        /// Holds the collider enabled states that MoveCentralToChildOfCraneE saves before it
        /// disables them; MoveCentralToChildOfCraneEReverse restores them.
        /// </summary>
        protected Dictionary<int, bool> cachedColliders;
        [SerializeField] protected MinerPanel minerPanel;

        /// <summary>
        /// Set by OnUpgrade. It is required for container loading (HasUpgradeCondition), and
        /// MoveCentralToChildOfMinerUpgrade reparents the container under its transform.
        /// </summary>
        protected BuildingPiece minerUpgrade;
        /// <summary>
        /// Enabled only between OnProgressStart and OnProgressEnd of a container load, with its
        /// collisions against the rover and trailer ignored.
        /// </summary>
        [SerializeField] protected Collider minerUpgradeBlockCollider;
        /// <summary>
        /// Every particle system in this list is played or stopped together by
        /// EffectOnAddResources.
        /// </summary>
        [SerializeField] protected List<ParticleSystem> addResourceParticles = new List<ParticleSystem>();

        /// <summary>
        /// Null until Init2 resolves it about five seconds after Start; CheckPosition does nothing
        /// while it is null.
        /// </summary>
        protected Trailer trailer;
        protected RoverPanelController roverPanel;

        protected bool isPlayerPlace;
        /// <summary>
        /// Set by CheckPosition when a tipper or container is in the drop zone, and cleared by
        /// Refresh.
        /// </summary>
        protected bool isLoaded;
        protected bool hasRoverKeeper;

        protected bool stayInEnterCollider;
        protected bool stayInBlockDropingTrigger;
        protected bool stayInExitCollider;

        /// <summary>
        /// Only ever cleared here, in Refresh.
        /// </summary>
        protected bool isDone;

        #region automaticMovement

        /// <summary>
        /// Crane channels written by tweens and applied to the transforms in Update. Crane A yaw
        /// starts at 90 and crane C at -4.5, which is the rest pose that MoveBackCrane returns to.
        /// </summary>
        protected float craneARotationY = 90;
        protected float craneBRotationZ;

        protected float craneCPositionX = -4.5f;

        protected float craneDPositionX;
        protected float craneERotationZ;
        /// <summary>
        /// Replaced in Awake with a manager bound to this miner, so any serialized value is
        /// discarded.
        /// </summary>
        [SerializeField] protected AutomaticMovementManagerMiner automaticMovementManager;

        /// <summary>
        /// Central point channels. Update applies them only while moveContralPoint or
        /// moveContralPointRotation is set and centralPointFromSemiTrailer is not null.
        /// </summary>
        protected float centralPointPositionX;
        protected float centralPointPositionY;
        protected float centralPointRotationX;
        protected float centralPointRotationY;
        protected float centralPointRotationZ;

        /// <summary>
        /// Latest tween per channel. KillTweens stops them; each new step overwrites the reference.
        /// </summary>
        private Tween craneARotationYTween = null;
        private Tween craneBRotationZTween = null;
        private Tween craneCPositionXTween = null;
        private Tween craneDPositionXTween = null;
        private Tween craneERotationZTween = null;
        private Tween centralPointPositionXTween = null;
        private Tween centralPointPositionYTween = null;
        private Tween centralPointRotationXTween = null;
        private Tween centralPointRotationYTween = null;
        private Tween centralPointRotationZTween = null;

        [SerializeField] protected Transform craneA;
        [SerializeField] protected Transform craneB;
        [SerializeField] protected Transform craneC;
        [SerializeField] protected Transform craneD;
        [SerializeField] protected Transform craneE;
        /// <summary>
        /// The container's grab point. MoveCraneForContainer assigns it and OnProgressEnd clears
        /// it, which stops Update from driving it.
        /// </summary>
        [SerializeField] protected Transform centralPointFromSemiTrailer;
        /// <summary>
        /// Moved by CalculateDistances to the target's x and z at its own height, so its local
        /// offsets give crane A's target yaw.
        /// </summary>
        [SerializeField] protected Transform craneARotationHelperPoint;

        /// <summary>
        /// Rock drop sound, toggled together with the particles.
        /// </summary>
        [SerializeField] private AudioSource rocksDropAudioSource;

        #endregion

        /// <summary>
        /// Serialized tolerances exposed through the two properties at the top of the class.
        /// </summary>
        [SerializeField] private float positionOffsetError = .01f;
        [SerializeField] private float rotationOffsetError = .01f;

        protected Coroutine progressCor;
        /// <summary>
        /// Update writes the central point's position only while moveContralPoint is true, and its
        /// yaw only while moveContralPointRotation is true.
        /// </summary>
        protected bool moveContralPoint = false;
        protected bool moveContralPointRotation = false;
        /// <summary>
        /// Handle of the single LoadConditionEnumerator. CheckPosition starts it only when this is
        /// null, and the coroutine nulls it when it ends.
        /// </summary>
        private Coroutine loadConditionCor;

        /// <summary>
        /// Indices in the forward container path of the steps whose end callbacks grab the
        /// container and hand it to the upgrade. MoveCraneForContainerReverse derives the mirrored
        /// indices from them.
        /// </summary>
        protected int moveCentralToChildOfCraneEStepIndex;
        protected int moveCentralToChildOfMinerUpgradeStepIndex;
        /// <summary>
        /// Parents and local poses saved when the container is grabbed, so
        /// MoveCentralToChildOfCraneEReverse can put the container and its central point back
        /// exactly.
        /// </summary>
        protected Transform centralPointOriginalParent;
        protected Transform containerOriginalParent;
        protected Vector3 centralPointOriginalLocalPosition;
        protected Vector3 centralPointOriginalLocalEuler;
        protected Vector3 containerOriginalLocalPosition;
        protected Vector3 containerPointOriginalLocalEuler;
        /// <summary>
        /// Total path time computed after the hand-over step has been retimed, compared with the
        /// simulated time returned when the path was built.
        /// </summary>
        protected float containerMovingRealTime;

        protected float containerMovingSimulatedTime;

        /// <summary>
        /// Scratch values passed from SetNextAnimStepBase to the Beyond0 completion callbacks: the
        /// full wrap-around angle and the step index to read. Every wrapping channel writes to this
        /// same pair.
        /// </summary>
        protected float absRot;
        protected int tmpStep;
        /// <summary>
        /// Clip index passed to SoundManager.PlayClip when the automatic movement sound fades in;
        /// SetNextAnimStepBase sets it.
        /// </summary>
        protected int tmpAudioToPlay;
        /// <summary>
        /// Lift angle computed in MoveCraneForContainer and read later by
        /// MoveCentralToChildOfCraneE to size the central point's yaw window.
        /// </summary>
        private float targetRotationYUp30;

        [SerializeField] protected AudioSource m_AudioSource;

        /// <summary>
        /// Volume from the inspector, captured in Awake. The fades ramp audioVolume between 0 and
        /// this value and map the ratio through Mathfx.Coserp.
        /// </summary>
        private float startAudioVolume;
        private float audioVolume;
        /// <summary>
        /// Volume units per second. At a start volume of 0.5, a full fade takes 0.5 / 1.8, about
        /// 0.28 s.
        /// </summary>
        private float soundSpeed = 1.8f;
        private Coroutine disableAutomaticAudioCor = null;
        private Coroutine enableAutomaticAudioCor = null;

        #endregion

        #region unity calbacks

        /// <summary>
        /// Builds the movement manager and starts the crane audio silent, so the first fade-in
        /// starts from zero.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            automaticMovementManager = new AutomaticMovementManagerMiner(this);
            startAudioVolume = m_AudioSource.volume;
            m_AudioSource.volume = 0;
        }
        
        /// <summary>
        /// Init is called by name after 3 s, and Init2 waits 2 s more, so the trailer is resolved
        /// about 5 s of scaled time after Start. Renaming Init breaks the string call.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Invoke("Init", 3f);
        }

        protected void Init()
        {
            StartCoroutine(Init2());
        }

        protected virtual IEnumerator Init2()
        {
            yield return new WaitForSeconds(2f);
            // The trailer comes from the rover enabler's tyl object. Until this runs, every load
            // check returns early.
            trailer = CrainManipulation.Instance._roverEnabler.tyl.GetComponent<Trailer>();
        }

        #endregion

        /// <summary>
        /// Reattaches saved child pieces to sockets after a load. Each child BuildingPiece is
        /// tested against each Socket, and the first socket whose offset for the piece's name puts
        /// the socket point within PositionOffsetError of the piece claims it.
        /// </summary>
        protected override void OnLoad()
        {
            var pieces = GetComponentsInChildren<BuildingPiece>();
            var sockets = GetComponentsInChildren<Socket>();
            foreach (var piece in pieces)
            {
                foreach (var socket in sockets)
                {
                    try
                    {
                        // The expected spot is the socket position plus the offset turned into
                        // world space, so the test holds even when the miner is rotated.
                        if (socket.GetPieceOffsetByName(piece.Name, out var pieceOffset) &&
                            Vector3.Distance(piece.transform.position,
                                socket.transform.position + socket.transform.TransformVector(pieceOffset.PositionOffset)) <
                            PositionOffsetError)
                        {
                            // Counting the piece, linking it to this miner's own BuildingPiece and
                            // running the socket's after-building action mirror what a live
                            // placement would do.
                            socket.howManyPieceIsPlaced++;
                            piece.AttachedOn = GetComponent<BuildingPiece>();
                            if (socket.DoAfterBuilding != null)
                            {
                                socket.DoAfterBuilding.Invoke(piece);
                            }

                            // Stops at the first match so that one piece is counted on at most one
                            // socket.
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure on one piece and socket pair is logged, and the loops go on
                        // with the next socket.
                        Debug.LogError(@"Exception caught: " + exception.Message);
                        Debug.LogError(@"Stack Trace: " + exception.StackTrace);
                    }
                }
            }

            // Runs the base load only after the sockets have been restored.
            base.OnLoad();
        }

        #region isPlayerPlace

        /// <summary>
        /// Called when the player enters or leaves the miner's place; the load prompt is
        /// re-evaluated at once.
        /// </summary>
        public void SetPlayerPlace(bool _value)
        {
            isPlayerPlace = _value;
            CheckPosition();
        }

        /// <summary>
        /// Turns on load polling only when the player is in place, the trailer is flagged as on the
        /// drop zone, and a tipper or container is attached. In any other case it removes the LOAD
        /// notification, the helmet flag and the load button, and stops polling. It does nothing
        /// until the trailer and rover panel are set.
        /// </summary>
        protected void CheckPosition()
        {
            if (trailer == null)
                return;
            if (roverPanel != null)
            {
                if (isPlayerPlace && Trailer.isOnDropZone)
                {
                    if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper ||
                        (trailer.WhatIsConnected == Trailer.SemiTruckType.Container))
                    {
                        if (!isLoaded)
                        {
                            isLoaded = true;
                        }

                        // At most one polling coroutine runs; repeated calls while one is active
                        // only return.
                        if (loadConditionCor == null)
                        {
                            loadConditionCor = StartCoroutine(LoadConditionEnumerator());
                        }

                        return;
                    }
                }

                roverPanel.removeNotification(
                    new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification
                        .UnloadType.LOAD));
                GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionLoadZone = false;
                minerPanel.SetActiveLoadButton(false, trailer, false);
                if (loadConditionCor != null)
                {
                    StopCoroutine(loadConditionCor);
                    loadConditionCor = null;
                }
            }
        }

        /// <summary>
        /// Polls every 0.25 s while the trailer object still exists, so the prompt follows the
        /// trailer as it moves. A container also needs the miner upgrade. When the trailer is
        /// destroyed, the loop exits, clears the prompt and nulls its handle so CheckPosition can
        /// start a new one.
        /// </summary>
        protected IEnumerator LoadConditionEnumerator()
        {
            while (trailer)
            {
                // Evaluated left to right, so the fill and upgrade checks run only after the
                // distance check passes.
                var conditionLoadZone = DistanceCondition() && MinerNotEmptyCondition() &&
                                        SemiTrailerNotFullCondition();
                if (trailer.WhatIsConnected == Trailer.SemiTruckType.Container)
                {
                    conditionLoadZone = conditionLoadZone && HasUpgradeCondition();
                }

                if (conditionLoadZone)
                {
                    roverPanel.ShowUnloadPanel(true,
                        RoverPanelController.UnloadRoverNotification.UnloadType.LOAD, trailer);
                    GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionLoadZone = true;
                    minerPanel.SetActiveLoadButton(true, trailer, false);
                }
                else
                {
                    roverPanel.removeNotification(
                        new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification
                            .UnloadType.LOAD));
                    GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionLoadZone = false;
                    minerPanel.SetActiveLoadButton(false, trailer, false);
                }

                // Checking four times a second keeps the distance math and UI updates out of every
                // frame.
                yield return new WaitForSeconds(0.25f);
            }

            // Reached only once the trailer is gone, so the prompt is left cleared and not stuck
            // on.
            roverPanel.removeNotification(
                new RoverPanelController.UnloadRoverNotification(RoverPanelController.UnloadRoverNotification.UnloadType
                    .LOAD));
            GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionLoadZone = false;
            minerPanel.SetActiveLoadButton(false, trailer, false);
            loadConditionCor = null;
        }

        #endregion

        #region load barechecks

        /// <summary>
        /// Range check for loading. CalculateDistances also moves the helper point as a side
        /// effect. With a tipper bucket above the helper, the 3D distance must be at most 10.4 and
        /// the horizontal one at least 1.666. Below the helper, only the horizontal distance is
        /// tested. Example: horizontal 8 and height 7 give a 3D distance of 10.63; that fails above
        /// the helper but passes below it.
        /// </summary>
        protected bool DistanceCondition()
        {
            float distance;
            float targetDistance;
            float distanceY;

            if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
            {
                distance = CalculateDistances(trailer.GetRoverBucket().CentralPoint, out targetDistance, out distanceY);
                if (distanceY >= 0)
                {
                    return distance <= 10.4f && targetDistance >= 1.666f;
                }

                return targetDistance <= 10.4f && targetDistance >= 1.666f;
            }
            else if (trailer.WhatIsConnected == Trailer.SemiTruckType.Container)
            {
                // A container must be at least 5 units away horizontally and no more than 10.4
                // away in 3D.
                float container2MinerDistance;
                float c2MDistY;
                return CalculateDistances(trailer._container.CentralPoint, out container2MinerDistance, out c2MDistY) <=
                       10.4f && container2MinerDistance >= 5f;
            }

            // Any other trailer type never qualifies.
            return false;
        }

        protected bool MinerNotEmptyCondition()
        {
            return this.minedResources > 0;
        }

        protected bool HasUpgradeCondition()
        {
            return minerUpgrade != null;
        }

        /// <summary>
        /// A tipper qualifies while its bucket is not full. A container qualifies only if it can
        /// take one more item of this spot's rock resource; with no spot data it never qualifies.
        /// </summary>
        protected bool SemiTrailerNotFullCondition()
        {
            if (trailer.WhatIsConnected == Trailer.SemiTruckType.Tipper)
            {
                return !trailer.GetRoverBucket().IsFull();
            }
            else if (trailer.WhatIsConnected == Trailer.SemiTruckType.Container)
            {
                if (SpotNotMono == null)
                    return false;
                return trailer._container.CanBeAdded(SpotNotMono.MinerSpotVariation.ResourceType.GetItemDataByRockResource(), 1, false);
            }

            return false;
        }

        #endregion

        #region EnterExitTrigerLogic

        /// <summary>
        /// Debounces Refresh: each call cancels the pending one and schedules it 1 s later, so
        /// bursts of trigger events produce a single reset.
        /// </summary>
        public void InvokeRefresh()
        {
            CancelInvoke("Refresh");
            Invoke("Refresh", 1);
        }

        /// <summary>
        /// Resets load state only after the rover has left the enter, exit and block-dropping
        /// triggers. It also removes the wrong-place and wrong-way error notifications from the
        /// rover panel.
        /// </summary>
        private void Refresh()
        {
            if (stayInEnterCollider || stayInExitCollider || stayInBlockDropingTrigger)
                return;

            if (isLoaded)
            {
                isLoaded = false;
            }

            if (hasRoverKeeper)
            {
                hasRoverKeeper = false;
            }

            if (isDone)
            {
                isDone = false;
            }

            if (roverPanel != null)
            {
                roverPanel.removeNotification(
                    new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification
                        .RoverErrorMsg.wrongPlace));
                roverPanel.removeNotification(
                    new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification
                        .RoverErrorMsg.wrongWay));
            }
        }

        #endregion

        #region DropBlockTrigerLogic

        public void OnSomethingEnterMainTrigger()
        {
        }

        public void OnSomethingExitMainTrigger()
        {
        }

        /// <summary>
        /// Starts or stops the drop sound and every particle system together. It also turns the
        /// base class's player-kill trigger on or off at the same moment, so that trigger is only
        /// live while rock is falling.
        /// </summary>
        public void EffectOnAddResources(bool setActive)
        {
            if (setActive)
            {
                rocksDropAudioSource.Play();
                foreach (var addResourceParticle in addResourceParticles)
                {
                    addResourceParticle.Play();
                }
            }
            else
            {
                rocksDropAudioSource.Stop();
                foreach (var addResourceParticle in addResourceParticles)
                {
                    addResourceParticle.Stop();
                }
            }

            playerDeadTrigger.gameObject.SetActive(setActive);
        }

        #endregion

        /// <summary>
        /// Called by the block-dropping trigger. It sets the local flag and the static
        /// restricted-area flag from value. The static drop-zone flag is only ever set here, to
        /// true, and only for a collider tagged Feeder. CheckPosition then re-evaluates the prompt.
        /// </summary>
        public void SemiTrailerCheck(bool value, Collider other)
        {
            stayInBlockDropingTrigger = value;


            Trailer.IsOnRestrictedArea = value;
            if (value)
            {
                if (other.CompareTag("Feeder"))
                {
                    Trailer.isOnDropZone = value;
                }
            }

            CheckPosition();
        }

        /// <summary>
        /// Binds the rover panel and registers this miner as its semi-trailer handler so the panel
        /// can call back into the load methods.
        /// </summary>
        public void SetRoverPanel(RoverPanelController _panelToSet)
        {
            roverPanel = _panelToSet;
            roverPanel.SemiTrailerHandler = this;
        }

        #region loading

        /// <summary>
        /// Starts the tweens for the step the manager has just advanced to. It reads index Step -
        /// 1, so Step must already point past that step. Each channel is tweened only if it differs
        /// from its target. The rotation channels take the shorter way across 0/360.
        /// </summary>
        public void SetNextAnimStepBase()
        {
            NextAnimStepsMiner nextAnimStepMiner = automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1];

            // Sound handling: if audio is already playing, any fade-in stops and a fade-out
            // begins. If this step moves crane A, B, C or D, playAutomaticSound runs 0.1 s later,
            // stops the fade-out and fades back in. If audio is not playing, the sound starts at
            // once.
            tmpAudioToPlay = 9;
            if (m_AudioSource.isPlaying)
            {
                if (enableAutomaticAudioCor != null)
                {
                    StopCoroutine(enableAutomaticAudioCor);
                    enableAutomaticAudioCor = null;
                }

                if (disableAutomaticAudioCor == null)
                {
                    disableAutomaticAudioCor = StartCoroutine(disableAutomaticAudioAfterTime());
                }

                // From the second step on, the step is compared with the previous step's targets;
                // the first step is compared with the live values, using a 0.1 tolerance.
                if (automaticMovementManager.Step - 1 > 0)
                {
                    if (!Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneARotationY,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneARotationY) ||
                        !Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneBRotationZ,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneBRotationZ) ||
                        !Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneCPositionX,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneCPositionX) ||
                        !Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneDPositionX,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneDPositionX))
                    {
                        // The delay is by name; renaming playAutomaticSound breaks it.
                        Invoke("playAutomaticSound", 0.1f);
                    }
                }
                else
                {
                    if (Mathf.Abs(craneARotationY -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneARotationY) >
                        0.1f ||
                        Mathf.Abs(craneBRotationZ -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneBRotationZ) >
                        0.1f ||
                        Mathf.Abs(craneCPositionX -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneCPositionX) >
                        0.1f ||
                        Mathf.Abs(craneDPositionX -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneDPositionX) >
                        0.1f)
                    {
                        Invoke("playAutomaticSound", 0.1f);
                    }
                }
            }
            else
            {
                if (automaticMovementManager.Step - 1 > 0)
                {
                    if (!Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneARotationY,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneARotationY) ||
                        !Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneBRotationZ,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneBRotationZ) ||
                        !Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneCPositionX,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneCPositionX) ||
                        !Mathf.Approximately(
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1 - 1].CraneDPositionX,
                            automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneDPositionX))
                    {
                        playAutomaticSound();
                    }
                }
                else
                {
                    if (Mathf.Abs(craneARotationY -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneARotationY) >
                        0.1f ||
                        Mathf.Abs(craneBRotationZ -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneBRotationZ) >
                        0.1f ||
                        Mathf.Abs(craneCPositionX -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneCPositionX) >
                        0.1f ||
                        Mathf.Abs(craneDPositionX -
                                  automaticMovementManager.NextAnimStep[automaticMovementManager.Step - 1].CraneDPositionX) >
                        0.1f)
                    {
                        playAutomaticSound();
                    }
                }
            }

            // Crane A yaw is skipped when it already matches the target, including the 0 and 360
            // cases counted as equal. When the difference is over 180 the move is split at the
            // 0/360 seam. Example: yaw 350 to 20 gives absRot 330, so i = 360 and absRot becomes
            // 10 + 20 = 30. The first leg 350→360 takes a third of the step time. Its callback
            // jumps to 0 and tweens to 20 in the remaining two thirds.
            if (!Mathf.Approximately(craneARotationY, nextAnimStepMiner.CraneARotationY) &&
                !Mathf.Approximately(Mathf.Abs(craneARotationY - 360), nextAnimStepMiner.CraneARotationY) &&
                !Mathf.Approximately(craneARotationY, Mathf.Abs(nextAnimStepMiner.CraneARotationY - 360)))
            {
                absRot = Mathf.Abs(craneARotationY - nextAnimStepMiner.CraneARotationY);
                if (absRot > 180)
                {
                    // The callback reads the step again through tmpStep, because the manager may
                    // have moved Step on by the time the first leg finishes.
                    tmpStep = automaticMovementManager.Step - 1;
                    var i = craneARotationY > 180 ? 360 : 0;
                    if (Mathf.Approximately(i, 360))
                    {
                        absRot = (360 - craneARotationY) + nextAnimStepMiner.CraneARotationY;
                    }
                    else
                    {
                        absRot = (360 - nextAnimStepMiner.CraneARotationY) + craneARotationY;
                    }

                    // When the target is itself 0 or 360, the first leg already ends on it, so no
                    // second leg or callback is added.
                    if (nextAnimStepMiner.CraneARotationY != 0 && nextAnimStepMiner.CraneARotationY != 360)
                    {
                        // Both legs use linear easing, so the split move keeps one steady angular
                        // speed across the seam.
                        craneARotationYTween = DOTween
                            .To(() => craneARotationY, x => craneARotationY = x, i,
                                nextAnimStepMiner.CraneARotationYTime *
                                ((i == 0 ? craneARotationY : 360 - craneARotationY) / absRot)).SetEase(Ease.Linear)
                            .OnComplete(() => CraneARotationBeyond0());
                    }
                    else
                    {
                        craneARotationYTween = DOTween
                            .To(() => craneARotationY, x => craneARotationY = x, i,
                                nextAnimStepMiner.CraneARotationYTime *
                                ((i == 0 ? craneARotationY : 360 - craneARotationY) / absRot)).SetEase(Ease.Linear);
                    }
                }
                else
                {
                    // Short moves of up to 180 degrees need only one tween.
                    craneARotationYTween = DOTween.To(
                        () => craneARotationY,
                        x => craneARotationY = x,
                        nextAnimStepMiner.CraneARotationY,
                        nextAnimStepMiner.CraneARotationYTime);
                }
            }

            // The central point yaw follows the same wrap rules as crane A, including the 0/360
            // equality check and the single-leg case for a target of 0 or 360.
            if (!Mathf.Approximately(centralPointRotationY, nextAnimStepMiner.CentralPointRotationY) &&
                !Mathf.Approximately(Mathf.Abs(centralPointRotationY - 360), nextAnimStepMiner.CentralPointRotationY) &&
                !Mathf.Approximately(centralPointRotationY, Mathf.Abs(nextAnimStepMiner.CentralPointRotationY - 360)))
            {
                absRot = Mathf.Abs(centralPointRotationY - nextAnimStepMiner.CentralPointRotationY);
                if (absRot > 180)
                {
                    tmpStep = automaticMovementManager.Step - 1;
                    var i = centralPointRotationY > 180 ? 360 : 0;
                    if (Mathf.Approximately(i, 360))
                    {
                        absRot = (360 - centralPointRotationY) + nextAnimStepMiner.CentralPointRotationY;
                    }
                    else
                    {
                        absRot = (360 - nextAnimStepMiner.CentralPointRotationY) + centralPointRotationY;
                    }

                    if (nextAnimStepMiner.CentralPointRotationY != 0 && nextAnimStepMiner.CentralPointRotationY != 360)
                    {
                        centralPointRotationYTween = DOTween
                            .To(() => centralPointRotationY, x => centralPointRotationY = x, i,
                                nextAnimStepMiner.CentralPointRotationYTime *
                                ((i == 0 ? centralPointRotationY : 360 - centralPointRotationY) / absRot))
                            .SetEase(Ease.Linear).OnComplete(() => CentralPointRotationYBeyond0());
                    }
                    else
                    {
                        centralPointRotationYTween = DOTween
                            .To(() => centralPointRotationY, x => centralPointRotationY = x, i,
                                nextAnimStepMiner.CentralPointRotationYTime *
                                ((i == 0 ? centralPointRotationY : 360 - centralPointRotationY) / absRot))
                            .SetEase(Ease.Linear);
                    }
                }
                else
                {
                    centralPointRotationYTween = DOTween.To(
                        () => centralPointRotationY,
                        x => centralPointRotationY = x,
                        nextAnimStepMiner.CentralPointRotationY,
                        nextAnimStepMiner.CentralPointRotationYTime);
                }
            }

            // X and Z rotation of the central point have no 0/360 equality check, and when they
            // wrap they always chain their Beyond0 callback. Update never writes these two values
            // to the transform.
            if (!Mathf.Approximately(centralPointRotationX, nextAnimStepMiner.CentralPointRotationX))
            {
                absRot = Mathf.Abs(centralPointRotationX - nextAnimStepMiner.CentralPointRotationX);
                if (absRot > 180)
                {
                    tmpStep = automaticMovementManager.Step - 1;
                    var i = centralPointRotationX > 180 ? 360 : 0;
                    if (Mathf.Approximately(i, 360))
                    {
                        absRot = (360 - centralPointRotationX) + nextAnimStepMiner.CentralPointRotationX;
                    }
                    else
                    {
                        absRot = (360 - nextAnimStepMiner.CentralPointRotationX) + centralPointRotationX;
                    }

                    centralPointRotationXTween = DOTween.To(
                            () => centralPointRotationX,
                            x => centralPointRotationX = x,
                            i,
                            nextAnimStepMiner.CentralPointRotationXTime *
                            ((i == 0 ? centralPointRotationX : 360 - centralPointRotationX) / absRot)).SetEase(Ease.Linear)
                        .OnComplete(() => CentralPointRotationXBeyond0());
                }
                else
                {
                    centralPointRotationXTween = DOTween.To(
                        () => centralPointRotationX,
                        x => centralPointRotationX = x,
                        nextAnimStepMiner.CentralPointRotationX,
                        nextAnimStepMiner.CentralPointRotationXTime);
                }
            }

            if (!Mathf.Approximately(centralPointRotationZ, nextAnimStepMiner.CentralPointRotationZ))
            {
                absRot = Mathf.Abs(centralPointRotationZ - nextAnimStepMiner.CentralPointRotationZ);
                if (absRot > 180)
                {
                    tmpStep = automaticMovementManager.Step - 1;
                    var i = centralPointRotationZ > 180 ? 360 : 0;
                    if (Mathf.Approximately(i, 360))
                    {
                        absRot = (360 - centralPointRotationZ) + nextAnimStepMiner.CentralPointRotationZ;
                    }
                    else
                    {
                        absRot = (360 - nextAnimStepMiner.CentralPointRotationZ) + centralPointRotationZ;
                    }

                    centralPointRotationZTween = DOTween.To(
                            () => centralPointRotationZ,
                            x => centralPointRotationZ = x,
                            i,
                            nextAnimStepMiner.CentralPointRotationZTime *
                            ((i == 0 ? centralPointRotationZ : 360 - centralPointRotationZ) / absRot)).SetEase(Ease.Linear)
                        .OnComplete(() => CentralPointRotationZBeyond0());
                }
                else
                {
                    centralPointRotationZTween = DOTween.To(
                        () => centralPointRotationZ,
                        x => centralPointRotationZ = x,
                        nextAnimStepMiner.CentralPointRotationZ,
                        nextAnimStepMiner.CentralPointRotationZTime);
                }
            }

            // The remaining channels are plain linear values and tween straight to their targets
            // over their own step times.
            if (!Mathf.Approximately(craneBRotationZ, nextAnimStepMiner.CraneBRotationZ))
            {
                craneBRotationZTween = DOTween.To(
                    () => craneBRotationZ,
                    x => craneBRotationZ = x,
                    nextAnimStepMiner.CraneBRotationZ,
                    nextAnimStepMiner.CraneBRotationZTime);
            }

            if (!Mathf.Approximately(craneCPositionX, nextAnimStepMiner.CraneCPositionX))
            {
                craneCPositionXTween = DOTween.To(
                    () => craneCPositionX,
                    x => craneCPositionX = x,
                    nextAnimStepMiner.CraneCPositionX,
                    nextAnimStepMiner.CraneCPositionXTime);
            }

            if (!Mathf.Approximately(craneDPositionX, nextAnimStepMiner.CraneDPositionX))
            {
                craneDPositionXTween = DOTween.To(
                    () => craneDPositionX,
                    x => craneDPositionX = x,
                    nextAnimStepMiner.CraneDPositionX,
                    nextAnimStepMiner.CraneDPositionXTime);
            }

            if (!Mathf.Approximately(craneERotationZ, nextAnimStepMiner.CraneERotationZ))
            {
                craneERotationZTween = DOTween.To(
                    () => craneERotationZ,
                    x => craneERotationZ = x,
                    nextAnimStepMiner.CraneERotationZ,
                    nextAnimStepMiner.CraneERotationZTime);
            }

            if (!Mathf.Approximately(centralPointPositionX, nextAnimStepMiner.CentralPointPositionX))
            {
                centralPointPositionXTween = DOTween.To(
                    () => centralPointPositionX,
                    x => centralPointPositionX = x,
                    nextAnimStepMiner.CentralPointPositionX,
                    nextAnimStepMiner.CentralPointPositionXTime);
            }

            if (!Mathf.Approximately(centralPointPositionY, nextAnimStepMiner.CentralPointPositionY))
            {
                centralPointPositionYTween = DOTween.To(
                    () => centralPointPositionY,
                    x => centralPointPositionY = x,
                    nextAnimStepMiner.CentralPointPositionY,
                    nextAnimStepMiner.CentralPointPositionYTime);
            }
        }

        /// <summary>
        /// Second leg of a crane A wrap. The first leg ended at 0 or 360; the value is moved to the
        /// other end of the seam and tweened to the target, taking the part of the step time that
        /// matches the remaining angle. Example: ending at 360 with target 20 and absRot 30 jumps
        /// to 0 and runs for 20/30 of the time.
        /// </summary>
        protected void CraneARotationBeyond0()
        {
            if (craneARotationY == 0)
            {
                craneARotationY = 360;
                craneARotationYTween = DOTween.To(
                        () => craneARotationY,
                        x => craneARotationY = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CraneARotationY,
                        automaticMovementManager.NextAnimStep[tmpStep].CraneARotationYTime *
                        ((360 - automaticMovementManager.NextAnimStep[tmpStep].CraneARotationY) / absRot))
                    .SetEase(Ease.Linear);
            }
            else
            {
                craneARotationY = 0;
                craneARotationYTween = DOTween.To(
                        () => craneARotationY,
                        x => craneARotationY = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CraneARotationY,
                        automaticMovementManager.NextAnimStep[tmpStep].CraneARotationYTime *
                        (automaticMovementManager.NextAnimStep[tmpStep].CraneARotationY / absRot))
                    .SetEase(Ease.Linear);
            }
        }

        /// <summary>
        /// Same second-leg logic for the central point's Y rotation.
        /// </summary>
        protected void CentralPointRotationYBeyond0()
        {
            if (centralPointRotationY == 0)
            {
                centralPointRotationY = 360;
                centralPointRotationYTween = DOTween.To(
                        () => centralPointRotationY,
                        x => centralPointRotationY = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationY,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationYTime *
                        ((360 - automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationY) / absRot))
                    .SetEase(Ease.Linear);
            }
            else
            {
                centralPointRotationY = 0;
                centralPointRotationYTween = DOTween.To(
                        () => centralPointRotationY,
                        x => centralPointRotationY = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationY,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationYTime *
                        (automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationY / absRot))
                    .SetEase(Ease.Linear);
            }
        }

        /// <summary>
        /// Same second-leg logic for the central point's X rotation.
        /// </summary>
        protected void CentralPointRotationXBeyond0()
        {
            if (centralPointRotationX == 0)
            {
                centralPointRotationX = 360;
                centralPointRotationXTween = DOTween.To(
                        () => centralPointRotationX,
                        x => centralPointRotationX = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationX,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationXTime *
                        ((360 - automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationX) / absRot))
                    .SetEase(Ease.Linear);
            }
            else
            {
                centralPointRotationX = 0;
                centralPointRotationXTween = DOTween.To(
                        () => centralPointRotationX,
                        x => centralPointRotationX = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationX,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationXTime *
                        (automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationX / absRot))
                    .SetEase(Ease.Linear);
            }
        }

        /// <summary>
        /// Same second-leg logic for the central point's Z rotation.
        /// </summary>
        protected void CentralPointRotationZBeyond0()
        {
            if (centralPointRotationZ == 0)
            {
                centralPointRotationZ = 360;
                centralPointRotationZTween = DOTween.To(
                        () => centralPointRotationZ,
                        x => centralPointRotationZ = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationZ,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationZTime *
                        ((360 - automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationZ) / absRot))
                    .SetEase(Ease.Linear);
            }
            else
            {
                centralPointRotationZ = 0;
                centralPointRotationZTween = DOTween.To(
                        () => centralPointRotationZ,
                        x => centralPointRotationZ = x,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationZ,
                        automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationZTime *
                        (automaticMovementManager.NextAnimStep[tmpStep].CentralPointRotationZ / absRot))
                    .SetEase(Ease.Linear);
            }
        }

        /// <summary>
        /// Copies the tweened values onto the crane transforms each frame while automatic movement
        /// is on and the game is not paused. Each write touches one axis and keeps the others as
        /// they are.
        /// </summary>
        private void Update()
        {
            if (Time.timeScale == 0 || !automaticMovementManager.AutomaticMovement)
                return;
            craneA.localEulerAngles = new Vector3(craneA.localEulerAngles.x, craneARotationY,
                craneA.localEulerAngles.z);
            craneB.localEulerAngles = new Vector3(craneB.localEulerAngles.x, craneB.localEulerAngles.y,
                craneBRotationZ);
            craneC.localPosition = new Vector3(craneCPositionX, craneC.localPosition.y, craneC.localPosition.z);
            craneD.localPosition = new Vector3(craneDPositionX, craneD.localPosition.y, craneD.localPosition.z);
            craneE.localEulerAngles = new Vector3(craneE.localEulerAngles.x, craneE.localEulerAngles.y,
                craneERotationZ);
            // centralPoint
            if (centralPointFromSemiTrailer)
            {
                if (moveContralPoint)
                    centralPointFromSemiTrailer.localPosition = new Vector3(centralPointPositionX, centralPointPositionY,
                        centralPointFromSemiTrailer.localPosition.z);
                if (moveContralPointRotation)
                    centralPointFromSemiTrailer.localEulerAngles = new Vector3(131, centralPointRotationY, 0);
            }
        }

        #endregion

        #region delays

        /// <summary>
        /// Each delay method starts a crane path and returns the seconds its caller should wait:
        /// the path's total time plus a 0.15 s margin.
        /// </summary>
        public float WaitForStartAddResourcesTipper(Transform semiTrailerPoint)
        {
            return MoveCraneToSemiTrailer(semiTrailerPoint) + 0.15f;
        }

        /// <summary>
        /// Plays the recorded tipper path backwards.
        /// </summary>
        public float WaitForStopAddResourcesTipper(Transform semiTrailerPoint)
        {
            return MoveBackCrane() + 0.15f;
        }

        /// <summary>
        /// Stores the time computed when the path is built, before any step is retimed during
        /// playback.
        /// </summary>
        public float WaitForStartAddResourcesContainer(Transform semiTrailerPoint)
        {
            var dt = MoveCraneForContainer(semiTrailerPoint);
            containerMovingSimulatedTime = dt;
            return dt + 0.15f;
        }

        /// <summary>
        /// Extra wait covering the hand-over step's retiming: real time minus simulated time plus
        /// 0.15, never below 0. Example: simulated 20 s and real 23 s give 3.15 s; real 18 s gives
        /// 0.
        /// </summary>
        public float WaitForStartAddResourcesContainerRealTimeDifference(Transform semiTrailerPoint)
        {
            trailer._container.PlaySource();
            return Mathf.Clamp(containerMovingRealTime - containerMovingSimulatedTime + 0.15f, 0, float.MaxValue);
        }

        /// <summary>
        /// Plays the container source again before the reverse path starts.
        /// </summary>
        public float WaitForStopAddResourcesContainer(Transform semiTrailerPoint)
        {
            trailer._container.PlaySource();
            return MoveCraneForContainerReverse(semiTrailerPoint) + 0.15f;
        }

        #endregion

        #region onEvents

        /// <summary>
        /// Hides the load button while loading runs. For a container, it enables the blocking
        /// collider and makes it ignore the rover and trailer, so the moving container can pass
        /// over them.
        /// </summary>
        public void OnProgressStart(bool container)
        {
            minerPanel.SetActiveLoadButton(false, trailer, true);
            if (container)
            {
                minerUpgradeBlockCollider.gameObject.SetActive(true);
                IgnoreCollisionRoverAndBlockUpgradeCollider(true);
            }
        }

        /// <summary>
        /// Brings the load button back and drops the central point reference so Update stops
        /// driving the container. For a container, it plays the container source and hides the
        /// blocking collider.
        /// </summary>
        public void OnProgressEnd(bool container)
        {
            minerPanel.SetActiveLoadButton(true, trailer, true);
            centralPointFromSemiTrailer = null;
            if (container)
            {
                trailer._container.PlaySource();
                minerUpgradeBlockCollider.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Includes inactive colliders, so parts turned on later are covered too. The player's
        /// character controller collider, tagged Player, is left out so the player still collides
        /// with the block.
        /// </summary>
        protected void IgnoreCollisionRoverAndBlockUpgradeCollider(bool value)
        {
            foreach (var o in roverPanel.vController.GetComponentsInChildren<Collider>(true))
            {
                if (!(o.CompareTag("Player") && o.GetComponent<CharacterController>()))
                { 
                     Physics.IgnoreCollision(o, minerUpgradeBlockCollider, value);
                }
            }
            foreach (var o in trailer.GetComponentsInChildren<Collider>(true))
            {
                Physics.IgnoreCollision(o, minerUpgradeBlockCollider, value);
            }
        }

        #endregion

        #region Progress

        public void SetProgress(float value)
        {
            minerPanel.SetProgress(value);
        }

        public void SetActiveProgress(bool value)
        {
            minerPanel.SetActiveProgress(value);
        }

        #endregion

        #region AutomaticMovement

        /// <summary>
        /// Puts the helper point under the target at the helper's own height. targetDistance is the
        /// helper's distance from crane A and distanceY the target's height above the helper.
        /// Returns the hypotenuse. Example: 6 and 2.5 give sqrt(36 + 6.25) = 6.5.
        /// </summary>
        protected float CalculateDistances(Transform semiTrailerPoint, out float targetDistance, out float distanceY)
        {
            craneARotationHelperPoint.position = new Vector3(semiTrailerPoint.position.x,
                craneARotationHelperPoint.position.y, semiTrailerPoint.position.z);
            targetDistance = Vector3.Distance(craneARotationHelperPoint.position, craneA.position);
            distanceY = semiTrailerPoint.position.y - craneARotationHelperPoint.position.y;
            return Mathf.Sqrt(Mathf.Pow(targetDistance, 2) + Mathf.Pow(distanceY, 2));
        }

        /// <summary>
        /// alpha is the target's sideways angle, from the helper's local z over targetDistance.
        /// alphaY is the elevation, from horizontal over 3D distance. Example: local z 3 and
        /// distance 6 give alpha 30°; 6 over 6.5 gives alphaY about 22.6°.
        /// </summary>
        protected void CalculateAlphas(float targetDistance, float realTargetDistance, out float alpha,
            out float alphaY)
        {
            alpha = Mathf.Asin(craneARotationHelperPoint.localPosition.z / targetDistance) * Mathf.Rad2Deg;
            alphaY = Mathf.Acos(targetDistance / realTargetDistance) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// End callback of the step that levels the crane before the hand-over. It retimes the
        /// hand-over step from how far the central point's yaw is from 0/360, at 3 s per 90
        /// degrees, clamped to 1.5–4.5 s. Example: yaw 300 is 60 away, giving 2 s; yaw 30 gives 1
        /// s, raised to 1.5.
        /// </summary>
        protected void ChangeTimeMoveCentralToChildOfMinerUpgrade()
        {
            NextAnimStepsMiner nextAnimStepMiner = automaticMovementManager.NextAnimStep[automaticMovementManager.Step];


            if (m_AudioSource.isPlaying)
            {
                if (enableAutomaticAudioCor != null)
                {
                    StopCoroutine(enableAutomaticAudioCor);
                    enableAutomaticAudioCor = null;
                }

                if (disableAutomaticAudioCor == null)
                {
                    disableAutomaticAudioCor = StartCoroutine(enableAutomaticAudioAfterTime());
                }
            }

            var maxTime = centralPointFromSemiTrailer.localEulerAngles.y > 180
                ? Mathf.Clamp(Mathf.Abs(360 - centralPointFromSemiTrailer.localEulerAngles.y) / 90 * 3, 1.5f, 4.5f)
                : Mathf.Clamp(Mathf.Abs(centralPointFromSemiTrailer.localEulerAngles.y) / 90 * 3, 1.5f, 4.5f);
            // Every duration of the step, crane and central point alike, becomes the same maxTime,
            // so all channels finish together.
            automaticMovementManager.ChangeActualStep(new NextAnimStepsMiner(nextAnimStepMiner.CraneARotationY,
                nextAnimStepMiner.CraneBRotationZ, nextAnimStepMiner.CraneCPositionX, nextAnimStepMiner.CraneDPositionX,
                nextAnimStepMiner.CraneERotationZ,
                maxTime, maxTime, maxTime, maxTime, maxTime, maxTime, nextAnimStepMiner.Ease,
                nextAnimStepMiner.OnEndStep,
                nextAnimStepMiner.CentralPointPositionX, nextAnimStepMiner.CentralPointPositionY,
                nextAnimStepMiner.CentralPointRotationX,
                nextAnimStepMiner.CentralPointRotationY, nextAnimStepMiner.CentralPointRotationZ, maxTime, maxTime,
                maxTime, maxTime, maxTime));
        }

        /// <summary>
        /// End callback of the hand-over step. The container's central point is reparented under
        /// the miner upgrade at a fixed local pose. The tweened fields are set to the same values
        /// so later steps start from where the point really is. Yaw writes stop here.
        /// </summary>
        protected void MoveCentralToChildOfMinerUpgrade()
        {
            
            if (m_AudioSource.isPlaying)
            {
                if (enableAutomaticAudioCor != null)
                {
                    StopCoroutine(enableAutomaticAudioCor);
                    enableAutomaticAudioCor = null;
                }

                if (disableAutomaticAudioCor == null)
                {
                    disableAutomaticAudioCor = StartCoroutine(enableAutomaticAudioAfterTime());
                }
            }

            moveContralPointRotation = false;
            centralPointFromSemiTrailer.parent = minerUpgrade.transform;
            centralPointFromSemiTrailer.transform.localPosition = new Vector3(10.29f, 3.18f, 0.09f);
            centralPointPositionX = 10.29f;
            centralPointPositionY = 3.18f;
            centralPointRotationX = 131f;
            centralPointRotationY = 90f;
            centralPointRotationZ = 0f;
            // Computed after the retiming above;
            // WaitForStartAddResourcesContainerRealTimeDifference compares it with the simulated
            // time.
            containerMovingRealTime = automaticMovementManager.CalculateAllTime();
        }

        /// <summary>
        /// Reverse of the hand-over. The point goes back under crane E at the same local pose the
        /// forward path used, with fields and transform set together so Update does not jump, and
        /// yaw writes start again.
        /// </summary>
        protected void MoveCentralToChildOfMinerUpgradeReverse()
        {
            centralPointFromSemiTrailer.parent = craneE;
            centralPointPositionX = -0.93f;
            centralPointPositionY = -0.44f;
            centralPointRotationX = 131f;
            centralPointRotationY = 180f;
            centralPointRotationZ = 0f;
            centralPointFromSemiTrailer.localEulerAngles = new Vector3(131f, 180, 0f);
            centralPointFromSemiTrailer.localPosition = new Vector3(-0.93f, -0.44f, 0f);
            moveContralPointRotation = true;
        }

        /// <summary>
        /// End callback of the step where the crane reaches the container. The parents and poses of
        /// the central point and its container are saved first. Then the point is reparented under
        /// crane E and the container under the point, so the container follows the crane. The
        /// colliders under the point are disabled after their states are cached.
        /// </summary>
        protected void MoveCentralToChildOfCraneE()
        {
            centralPointOriginalParent = centralPointFromSemiTrailer.parent;
            containerOriginalParent = centralPointOriginalParent.parent;
            centralPointOriginalLocalPosition = centralPointFromSemiTrailer.localPosition;
            containerOriginalLocalPosition = centralPointOriginalParent.localPosition;
            centralPointOriginalLocalEuler = centralPointFromSemiTrailer.localEulerAngles;
            containerPointOriginalLocalEuler = centralPointOriginalParent.localEulerAngles;

            centralPointFromSemiTrailer.parent = craneE;
            centralPointOriginalParent.parent = centralPointFromSemiTrailer;

            cachedColliders = centralPointFromSemiTrailer.CacheCollidersEnabledState(out var ctnCollider);
            foreach (var s in ctnCollider)
            {
                s.enabled = false;
            }

            // Snaps the point to a fixed local pose under crane E and copies it into the tween
            // fields, so the next tweens start from the real pose.
            centralPointFromSemiTrailer.transform.localPosition = new Vector3(-0.93f, -0.44f, 0f);
            centralPointPositionX = centralPointFromSemiTrailer.transform.localPosition.x;
            centralPointPositionY = centralPointFromSemiTrailer.transform.localPosition.y;
            centralPointFromSemiTrailer.localEulerAngles = new Vector3(131, centralPointFromSemiTrailer.localEulerAngles.y, 0);
            centralPointRotationX = centralPointFromSemiTrailer.localEulerAngles.x;
            centralPointRotationY = centralPointFromSemiTrailer.localEulerAngles.y;
            centralPointRotationZ = centralPointFromSemiTrailer.localEulerAngles.z;

            // Half-width of a yaw window around 90 and 270, from the lift angle in [-60, -30].
            // Example: -30 gives 0.5*90+10 = 55, -45 gives 77.5, and -60 gives 100, clamped to 90.
            var robttc=targetRotationYUp30;
            var targetRotationYUp30_2 = Mathf.Clamp(Mathf.Clamp(robttc/-60f,0,1)*(90)+10,0,90);
            var targetCentralPointRotationY = centralPointRotationY;


            // A yaw inside either window is pushed to the window's nearer edge. Example: with a
            // width of 55, yaw 100 becomes 145 and yaw 60 becomes 35. A yaw outside both windows
            // is kept.
            if (centralPointFromSemiTrailer.localEulerAngles.y > (90 - (targetRotationYUp30_2)) &&
                centralPointFromSemiTrailer.localEulerAngles.y < (90 + (targetRotationYUp30_2)))
            {
                if (centralPointFromSemiTrailer.localEulerAngles.y <= 90)
                {
                    targetCentralPointRotationY = 90 - (targetRotationYUp30_2);
                }
                else
                {
                    targetCentralPointRotationY = 90 + (targetRotationYUp30_2);
                }
            }
            else if (centralPointFromSemiTrailer.localEulerAngles.y > (270 - (targetRotationYUp30_2)) &&
                     centralPointFromSemiTrailer.localEulerAngles.y < (270 + (targetRotationYUp30_2)))
            {
                if (centralPointFromSemiTrailer.localEulerAngles.y <= 270)
                {
                    targetCentralPointRotationY = 270 - (targetRotationYUp30_2);
                }
                else
                {
                    targetCentralPointRotationY = 270 + (targetRotationYUp30_2);
                }
            }

            // The current step is rewritten so the point turns to that yaw while the crane moves.
            // It takes at least width/90*3 s (55 gives about 1.83 s), or the step's MaxTime if
            // that is longer.
            if (automaticMovementManager.NextAnimStep.Count > automaticMovementManager.Step)
            {
                NextAnimStepsMiner nextAnimStepMiner = automaticMovementManager.NextAnimStep[automaticMovementManager.Step];
                var maxTime = Mathf.Max((((Mathf.Abs(targetRotationYUp30_2))) / 90) * 3, nextAnimStepMiner.MaxTime);
                automaticMovementManager.ChangeActualStep(new NextAnimStepsMiner(nextAnimStepMiner.CraneARotationY,
                    nextAnimStepMiner.CraneBRotationZ, nextAnimStepMiner.CraneCPositionX,
                    nextAnimStepMiner.CraneDPositionX, nextAnimStepMiner.CraneERotationZ,
                    maxTime, maxTime, maxTime, maxTime, maxTime, maxTime, nextAnimStepMiner.Ease,
                    nextAnimStepMiner.OnEndStep,
                    centralPointPositionX, centralPointPositionY, 131, targetCentralPointRotationY, 0f, maxTime, maxTime,
                    maxTime, maxTime, maxTime));
            }

            // The steps after it, up to the hand-over step, keep their crane targets but hold the
            // central point at this pose, with zero central-point durations.
            for (var i = 1;
                 automaticMovementManager.NextAnimStep.Count > automaticMovementManager.Step + i &&
                 automaticMovementManager.Step + i < moveCentralToChildOfMinerUpgradeStepIndex;
                 i++)
            {
                NextAnimStepsMiner nextAnimStepMiner = automaticMovementManager.NextAnimStep[automaticMovementManager.Step + i];
                automaticMovementManager.ChangeActualStepIndex(new NextAnimStepsMiner(nextAnimStepMiner.CraneARotationY,
                        nextAnimStepMiner.CraneBRotationZ, nextAnimStepMiner.CraneCPositionX,
                        nextAnimStepMiner.CraneDPositionX, nextAnimStepMiner.CraneERotationZ,
                        nextAnimStepMiner.CraneARotationYTime, nextAnimStepMiner.CraneBRotationZTime,
                        nextAnimStepMiner.CraneBRotationZTime, nextAnimStepMiner.CraneDPositionXTime,
                        nextAnimStepMiner.CraneERotationZTime, nextAnimStepMiner.MaxTime, nextAnimStepMiner.Ease,
                        nextAnimStepMiner.OnEndStep,
                        centralPointPositionX, centralPointPositionY, 131, targetCentralPointRotationY,
                        0f, 0, 0, 0, 0, 0),
                    automaticMovementManager.Step + i);
            }

            moveContralPoint = true;
            moveContralPointRotation = true;
        }

        /// <summary>
        /// Undoes MoveCentralToChildOfCraneE. The container is first moved off the central point
        /// onto crane E, since the point cannot be parented under its own child. The point then
        /// goes back into the container, and the container returns to its old parent at sibling
        /// index 0 with both local poses restored.
        /// </summary>
        protected void MoveCentralToChildOfCraneEReverse()
        {
            moveContralPoint = false;
            moveContralPointRotation = false;
            centralPointFromSemiTrailer.LoadCacheCollidersEnabledState(cachedColliders);
            centralPointOriginalParent.parent = craneE;
            centralPointFromSemiTrailer.parent = centralPointOriginalParent;
            centralPointOriginalParent.parent = containerOriginalParent;
            centralPointOriginalParent.SetSiblingIndex(0);
            centralPointFromSemiTrailer.localPosition = centralPointOriginalLocalPosition;
            centralPointOriginalParent.localPosition = containerOriginalLocalPosition;
            centralPointFromSemiTrailer.localEulerAngles = centralPointOriginalLocalEuler;
            centralPointOriginalParent.localEulerAngles = containerPointOriginalLocalEuler;
        }

        /// <summary>
        /// Builds the tipper path. The arm is raised to a clearance angle at yaw 90, turned to the
        /// target yaw, lowered to its final angle, and then extended, first with D and then with C
        /// for far targets. Crane E always takes the opposite of B's angle. Returns the total time.
        /// </summary>
        public float MoveCraneToSemiTrailer(Transform semiTrailerPoint)
        {
            automaticMovementManager.ClearSteps();
            float targetRotationY;
            float craneBTargetRotationZ;
            float craneBTargetTmpRotationZ;
            var craneDTargetPositionX = 0.0f;
            var xyDistances = CalculateDistances(semiTrailerPoint, out var targetDistance, out var distanceY);
            CalculateAlphas(targetDistance, xyDistances, out var alpha, out var alphaY);
            // Target yaw from the helper's side. Example: alpha 30 gives 330 when local x ≥ 0 and
            // 210 otherwise.
            if (craneARotationHelperPoint.localPosition.x >= 0)
            {
                targetRotationY = 360 - alpha;
            }
            else
            {
                targetRotationY = 180 + alpha;
            }

            // For a target above, B tilts to minus the elevation, with the clearance angle 5
            // degrees further, kept in [-60, -25]. Example: alphaY 22.6 gives B -22.6 and
            // clearance -27.6. For a target below, B stays at 0 with a clearance of -25.
            if (distanceY >= 0)
            {
                craneBTargetRotationZ = -alphaY;
                craneBTargetTmpRotationZ = craneBTargetRotationZ - 5.0f;
                craneBTargetTmpRotationZ = Mathf.Clamp(craneBTargetTmpRotationZ, -60.0f, -25.0f);
            }
            else
            {
                craneBTargetRotationZ = 0;
                craneBTargetTmpRotationZ = -25;
            }

            if (targetDistance <= 5)
            {
                craneBTargetRotationZ = Mathf.Clamp(17.96f * targetDistance - 89.82f, -60.0f, craneBTargetRotationZ);
                craneBTargetTmpRotationZ = craneBTargetRotationZ - 5.0f;
                craneBTargetTmpRotationZ = Mathf.Clamp(craneBTargetTmpRotationZ, -60.0f, -25.0f);
            }

            // Raising takes 1.5 s per 25 degrees. Example: -27.6 takes about 1.66 s.
            var maxTime = Mathf.Abs(craneBTargetTmpRotationZ) / 25f * 1.5f;
            var tmpStep1 = new NextAnimStepsMiner(90,
                craneBTargetTmpRotationZ, -4.5f, craneDTargetPositionX, -craneBTargetTmpRotationZ,
                maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                Ease.Linear);
            automaticMovementManager.NextAnimStep.Add(tmpStep1);

            // Turning takes 1.75 s plus 1.75 s per 90 degrees of alpha. Example: 30 degrees takes
            // about 2.33 s.
            maxTime = (alpha / 90) * 1.75f + 1.75f;
            var tmpStep2 = new NextAnimStepsMiner(targetRotationY,
                craneBTargetTmpRotationZ, -4.5f, craneDTargetPositionX, -craneBTargetTmpRotationZ,
                maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                Ease.Linear, null);
            automaticMovementManager.NextAnimStep.Add(tmpStep2);

            var maxTime2 = Mathf.Abs(craneBTargetRotationZ - craneBTargetTmpRotationZ) / 25f * 1.5f;
            var tmpStep3 = new NextAnimStepsMiner(targetRotationY,
                craneBTargetRotationZ, -4.5f, craneDTargetPositionX, -craneBTargetRotationZ,
                maxTime2, maxTime2, maxTime2, maxTime2, maxTime2, maxTime2,
                Ease.Linear);
            automaticMovementManager.NextAnimStep.Add(tmpStep3);

            // Past 5 units, D extends by the excess, up to 2.45, in up to 1.8375 s. Past 7.45, C
            // extends from -4.5 to as far as -7.45, in up to 2 s. Example: d = 9 gives D -2.45 and
            // C -6.05 (1.55/2.95*2 ≈ 1.05 s).
            if (targetDistance > 5)
            {
                var ert = -4.5f;
                var craneDTargetPositionXB = Mathf.Clamp(-1 * (targetDistance - 5), -2.45f, 0);
                var maxTime3 = (Mathf.Clamp(targetDistance, 5, 7.45f) - 5) / 2.45f * 1.8375f;
                var tmpStep3_2 = new NextAnimStepsMiner(targetRotationY,
                        craneBTargetRotationZ, ert, craneDTargetPositionXB, -craneBTargetRotationZ,
                        maxTime3, maxTime3, maxTime3, maxTime3, maxTime3, maxTime3,
                        Ease.Linear,
                        null
                    );
                automaticMovementManager.NextAnimStep.Add(tmpStep3_2);
                if (targetDistance > 7.45f)
                {
                    ert = Mathf.Clamp(-4.5f - (targetDistance - 7.45f), -7.45f, -4.5f);
                    var maxTime3_2 = (Mathf.Clamp(targetDistance, 7.45f, 10.4f) - 7.45f) / 2.95f * 2.0f;
                    var tmpStep3_3 = new NextAnimStepsMiner(targetRotationY,
                            craneBTargetRotationZ, ert, craneDTargetPositionXB, -craneBTargetRotationZ,
                            maxTime3_2, maxTime3_2, maxTime3_2, maxTime3_2, maxTime3_2, maxTime3_2,
                            Ease.Linear,
                            null
                        );
                    automaticMovementManager.NextAnimStep.Add(tmpStep3_3);
                }
            }

            automaticMovementManager.AnimStepStart();
            return automaticMovementManager.CalculateAllTime();
        }

        /// <summary>
        /// Replays the current steps in reverse, ending at the rest pose. Callbacks are cleared so
        /// the forward end callbacks do not fire on the way back.
        /// </summary>
        public float MoveBackCrane()
        {
            automaticMovementManager.Reverse(new NextAnimStepsMiner(90,
                0, -4.5f, 0, 0,
                1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f,
                Ease.Linear));
            automaticMovementManager.ClearEvents();
            automaticMovementManager.AnimStepStart();
            return automaticMovementManager.CalculateAllTime();
        }

        /// <summary>
        /// Reverses the container path and reattaches the two reverse callbacks. The offsets -2 and
        /// -3 map the recorded forward indices onto the list that Reverse produces. Any change to
        /// the step count or to Reverse must keep them aligned.
        /// </summary>
        public float MoveCraneForContainerReverse(Transform semiTrailerPoint)
        {
            automaticMovementManager.Reverse(new NextAnimStepsMiner(90,
                0, -4.5f, 0, 0,
                1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f,
                Ease.Linear));
            automaticMovementManager.ClearEvents();
            automaticMovementManager.NextAnimStep[automaticMovementManager.NextAnimStep.Count -
                                                  moveCentralToChildOfCraneEStepIndex - 2].OnEndStep =
                MoveCentralToChildOfCraneEReverse;
            automaticMovementManager.NextAnimStep[automaticMovementManager.NextAnimStep.Count -
                                                  moveCentralToChildOfMinerUpgradeStepIndex - 3].OnEndStep =
                MoveCentralToChildOfMinerUpgradeReverse;
            automaticMovementManager.AnimStepStart();
            return automaticMovementManager.CalculateAllTime();
        }

        /// <summary>
        /// Builds the container path. It raises and turns to the container, reaches it, and grabs
        /// it at step 4. It then lifts, swings to yaw 0, lowers to -30, retracts C, sets D to -2.36
        /// and levels the arm. After that it hands the container to the upgrade and carries it on
        /// in two final steps.
        /// </summary>
        public float MoveCraneForContainer(Transform semiTrailerPoint)
        {
            automaticMovementManager.ClearSteps();
            // The central point fields start from the container point's current pose, so its first
            // tweens do not jump.
            centralPointFromSemiTrailer = semiTrailerPoint;
            centralPointPositionX = centralPointFromSemiTrailer.transform.localPosition.x;
            centralPointPositionY = centralPointFromSemiTrailer.transform.localPosition.y;
            centralPointRotationX = centralPointFromSemiTrailer.localEulerAngles.x;
            centralPointRotationY = centralPointFromSemiTrailer.localEulerAngles.y;
            centralPointRotationZ = centralPointFromSemiTrailer.localEulerAngles.z;
            float targetRotationY;
            float craneBTargetRotationZ;
            float craneBTargetTmpRotationZ;
            var craneDTargetPositionX = 0.0f;
            var xyDistances = CalculateDistances(semiTrailerPoint, out var targetDistance, out var distanceY);
            CalculateAlphas(targetDistance, xyDistances, out var alpha, out var alphaY);
            if (craneARotationHelperPoint.localPosition.x >= 0)
            {
                targetRotationY = 360 - alpha;
            }
            else
            {
                targetRotationY = 180 + alpha;
            }

            // Unlike the tipper path, a target below gives B a positive angle equal to the
            // elevation.
            if (distanceY >= 0)
            {
                craneBTargetRotationZ = -alphaY;
            }
            else
            {
                craneBTargetRotationZ = alphaY;
            }

            // The clearance is 5 degrees past B only when B is below -20, kept in [-60, -25];
            // otherwise it is -25. E stays at 0 until the grab step.
            if (craneBTargetRotationZ < -20)
            {
                craneBTargetTmpRotationZ = craneBTargetRotationZ - 5.0f;
                craneBTargetTmpRotationZ = Mathf.Clamp(craneBTargetTmpRotationZ, -60.0f, -25.0f);
            }
            else
            {
                craneBTargetTmpRotationZ = -25.0f;
            }

            var maxTime = Mathf.Abs(craneBTargetTmpRotationZ) / 25f * 1.5f;
            var tmpStep1 = new NextAnimStepsMiner(90,
                craneBTargetTmpRotationZ, -4.5f, craneDTargetPositionX, 0.0f,
                maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                Ease.Linear);
            automaticMovementManager.NextAnimStep.Add(tmpStep1);

            maxTime = (alpha / 90) * 1.75f + 1.75f;

            var tmpStep2 = new NextAnimStepsMiner(targetRotationY,
                craneBTargetTmpRotationZ, -4.5f, craneDTargetPositionX, 0.0f,
                maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                Ease.Linear);
            automaticMovementManager.NextAnimStep.Add(tmpStep2);
            var ert = -4.5f;
            craneDTargetPositionX = 0.0f;
            // Extension here uses the 3D distance, not the horizontal one the tipper path uses.
            if (xyDistances > 5)
            {
                craneDTargetPositionX = Mathf.Clamp(-1 * (xyDistances - 5), -2.45f, 0);
                maxTime = (Mathf.Clamp(xyDistances, 5, 7.45f) - 5) / 2.45f * 1.8375f;
                var tmpStep3 = new NextAnimStepsMiner(targetRotationY,
                        craneBTargetTmpRotationZ, -4.5f, craneDTargetPositionX, 0.0f,
                        maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                        Ease.Linear)
                    ;
                automaticMovementManager.NextAnimStep.Add(tmpStep3);
                if (xyDistances > 7.45f)
                {
                    ert = Mathf.Clamp(-4.5f - (xyDistances - 7.45f), -7.45f, -4.5f);
                    maxTime = (Mathf.Clamp(xyDistances, 7.45f, 10.4f) - 7.45f) / 2.95f * 2.0f;
                    var tmpStep3_2 = new NextAnimStepsMiner(targetRotationY,
                            craneBTargetTmpRotationZ, ert, craneDTargetPositionX, 0.0f,
                            maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                            Ease.Linear
                        );
                    automaticMovementManager.NextAnimStep.Add(tmpStep3_2);
                }
            }

            // Lowers B onto the container; the end callback grabs it.
            maxTime = Mathf.Abs(craneBTargetRotationZ - craneBTargetTmpRotationZ) / 25f * 1.5f;
            var tmpStep4 =
                new NextAnimStepsMiner(targetRotationY,
                    craneBTargetRotationZ, ert, craneDTargetPositionX, -craneBTargetRotationZ,
                    maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                    Ease.Linear, MoveCentralToChildOfCraneE
                );
            automaticMovementManager.NextAnimStep.Add(tmpStep4);

            // Must be recorded right after the grab step is added, since the reverse path derives
            // its callback index from it.
            moveCentralToChildOfCraneEStepIndex = automaticMovementManager.NextAnimStep.Count - 1;
            // Lift angle is 30 degrees above B, kept in [-60, -30]. Example: B -22.6 gives -52.6;
            // B 10 gives -20, clamped to -30.
            targetRotationYUp30 = Mathf.Clamp((craneBTargetRotationZ) - (30.0f), -60, -30);
            // (lift + B)/25*1.5 s, clamped to 1.5–10. Example: -52.6 + -22.6 is negative, giving
            // 1.5 s; B 60 with lift -30 gives 30, so 1.8 s.
            var maxTme50 = Mathf.Clamp(((targetRotationYUp30+craneBTargetRotationZ)/25)*1.5f , (1.5f), (10));

            var tmpSteasp7 = new NextAnimStepsMiner(targetRotationY, targetRotationYUp30, ert,
                craneDTargetPositionX, -targetRotationYUp30,
                maxTme50,maxTme50,maxTme50,maxTme50,maxTme50, maxTme50
                , Ease.Linear);
            automaticMovementManager.NextAnimStep.Add(tmpSteasp7);
            // Swinging to yaw 0 takes alpha/90*1.75 s, plus 1.75 s when the target was on the
            // negative x side. Example: alpha 30 gives about 0.58 s, or 2.33 s.
            var my = alpha / 90f * 1.75f;
            if (craneARotationHelperPoint.localPosition.x < 0)
            {
                my += 1.75f;
            }

            var maxTime21 = my;
            var tmpStep8 = new NextAnimStepsMiner(0, targetRotationYUp30, ert,
                craneDTargetPositionX, -targetRotationYUp30,
                maxTime21, maxTime21, maxTime21, maxTime21, maxTime21, maxTime21,
                Ease.Linear
            );
            automaticMovementManager.NextAnimStep.Add(tmpStep8);

            // Lowers to -30 only if the lift went past it. Example: -52.6 takes 22.6/25*1.5 ≈ 1.36
            // s.
            if (!Mathf.Approximately(targetRotationYUp30, -30))
            {
                maxTime21 = (Mathf.Abs(-30 - targetRotationYUp30 ) / 25f * 1.5f);
                var tmpStep9 = new NextAnimStepsMiner(0,-30, ert,
                    craneDTargetPositionX, 30f,
                    maxTime21, maxTime21, maxTime21, maxTime21, maxTime21, maxTime21,
                    Ease.Linear
                );
                automaticMovementManager.NextAnimStep.Add(tmpStep9);
            }

            // Retracts C only if it was extended, at 2 s per 2.95 units.
            if (Mathf.Approximately(ert, -4.5f) == false)
            {
                maxTime = Mathf.Abs(ert + 4.5f) / 2.95f * 2.0f;
                var tmpStep10 =
                    new NextAnimStepsMiner(0, -30, -4.5f, craneDTargetPositionX, 30f,
                        maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                        Ease.Linear);
                automaticMovementManager.NextAnimStep.Add(tmpStep10);
            }

            // Moves D to -2.36 at 1.8375 s per 2.45 units. Example: from 0 it takes about 1.77 s.
            if (!Mathf.Approximately(craneDTargetPositionX, -2.36f))
            {
                maxTime = Mathf.Abs(craneDTargetPositionX + 2.36f) / 2.45f * 1.8375f;
                var tmpStep11 =
                    new NextAnimStepsMiner(0, -30, -4.5f, -2.36f, 30f,
                        maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                        Ease.Linear);
                automaticMovementManager.NextAnimStep.Add(tmpStep11);
            }

            // Levels B and E. The end callback retimes the next step from the container's yaw at
            // that moment.
            maxTime = 1.8000001f;
            var tmpStep12 =
                new NextAnimStepsMiner(0, 0, -4.5f, -2.36f, 0.0f,
                    maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                    Ease.Linear, ChangeTimeMoveCentralToChildOfMinerUpgrade);
            automaticMovementManager.NextAnimStep.Add(tmpStep12);

            // First estimate of the hand-over time, 3 s per 90 degrees from yaw 180, clamped to
            // 1–4.5 s. The callback above replaces it.
            var maxTime5 =
                Mathf.Clamp(
                    Mathf.Abs(180 - centralPointFromSemiTrailer.localEulerAngles.y) / 90 * 3,
                    1f,
                    4.5f);
            // Turns the central point under crane E to yaw 180 at the same local pose the grab
            // snapped it to. The end callback moves it under the upgrade.
            var nextAnimStepMiner12 = new NextAnimStepsMiner(0, 0, -4.5f, -2.36f,
                0.0f,
                maxTime5, maxTime5, maxTime5, maxTime5, maxTime5,
                maxTime5,
                Ease.Linear, MoveCentralToChildOfMinerUpgrade,
                -0.93f, -0.44f, 131f, 180f, 0f, maxTime5, maxTime5, maxTime5, maxTime5, maxTime5);
            automaticMovementManager.NextAnimStep.Add(nextAnimStepMiner12);
            // Recorded for the reverse path's second callback index.
            moveCentralToChildOfMinerUpgradeStepIndex = automaticMovementManager.NextAnimStep.Count - 1;

            // Final carry in the upgrade's local space: crane A to yaw 8.5 in 1 s, then to 45 with
            // C fully out over 5 s.
            maxTime = 1f;
            var tmpStep13 =
                new NextAnimStepsMiner(8.5f, -2, -4.5f, -2.45f,
                    2f,
                    maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                    Ease.Linear, null
                    , 9.18f, 3.41f, 131f, 90, 0, maxTime, maxTime, maxTime, maxTime, maxTime
                );
            automaticMovementManager.NextAnimStep.Add(tmpStep13);
            maxTime = 5f;
            var tmpStep14 =
                new NextAnimStepsMiner(45, -2, -7.45f, -2.45f,
                    2f,
                    maxTime, maxTime, maxTime, maxTime, maxTime, maxTime,
                    Ease.Linear, null
                    , 2.94f, 3.41f, 131f, 90, 0, maxTime, maxTime, maxTime, maxTime, maxTime
                );
            automaticMovementManager.NextAnimStep.Add(tmpStep14);
            automaticMovementManager.AnimStepStart();
            return automaticMovementManager.CalculateAllTime();
        }

        /// <summary>
        /// Forwards the vehicle's load button to the miner panel.
        /// </summary>
        public void OnLoadButtonClickedFromVehicle()
        {
            minerPanel.OnLoadSemiTrailerClicked();
        }

        /// <summary>
        /// Cuts the mined amount to a whole number, then returns it as a float.
        /// </summary>
        public float GetStorageSum()
        {
            return (int)minedResources;
        }

        #region abstracts implementation

        /// <summary>
        /// Stores the upgrade piece that container loading requires.
        /// </summary>
        public void OnUpgrade(BuildingPiece piece)
        {
            minerUpgrade = piece;
        }

        /// <summary>
        /// Resets the placed count on the first Socket found among the children.
        /// </summary>
        public void OnUpgradeDeath(BuildingPiece UBP)
        {
            GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
        }

        /// <summary>
        /// Resistance 1 when immortal, 0 otherwise.
        /// </summary>
        public void SetImortality(bool value)
        {
            vitals.m_Resistance = value ? 1f : 0f;
        }

        #endregion

        /// <summary>
        /// Kills every active crane and central point tween without completing it, so the wrap
        /// callbacks chained by OnComplete do not run.
        /// </summary>
        public void KillTweens()
        {
            if (craneARotationYTween != null)
            {
                if (craneARotationYTween.active)
                {
                    craneARotationYTween.Kill(false);
                }
            }

            if (craneBRotationZTween != null)
            {
                if (craneBRotationZTween.active)
                {
                    craneBRotationZTween.Kill(false);
                }
            }

            if (craneCPositionXTween != null)
            {
                if (craneCPositionXTween.active)
                {
                    craneCPositionXTween.Kill(false);
                }
            }

            if (craneDPositionXTween != null)
            {
                if (craneDPositionXTween.active)
                {
                    craneDPositionXTween.Kill(false);
                }
            }

            if (craneERotationZTween != null)
            {
                if (craneERotationZTween.active)
                {
                    craneERotationZTween.Kill(false);
                }
            }

            if (centralPointPositionXTween != null)
            {
                if (centralPointPositionXTween.active)
                {
                    centralPointPositionXTween.Kill(false);
                }
            }

            if (centralPointPositionYTween != null)
            {
                if (centralPointPositionYTween.active)
                {
                    centralPointPositionYTween.Kill(false);
                }
            }

            if (centralPointRotationXTween != null)
            {
                if (centralPointRotationXTween.active)
                {
                    centralPointRotationXTween.Kill(false);
                }
            }

            if (centralPointRotationYTween != null)
            {
                if (centralPointRotationYTween.active)
                {
                    centralPointRotationYTween.Kill(false);
                }
            }

            if (centralPointRotationZTween != null)
            {
                if (centralPointRotationZTween.active)
                {
                    centralPointRotationZTween.Kill(false);
                }
            }
        }

        #endregion

        /// <summary>
        /// Waits one frame, then, if playing, lowers audioVolume at soundSpeed until the eased
        /// volume reaches 0. It then stops the source, turns looping off and clears its handle.
        /// </summary>
        private IEnumerator disableAutomaticAudioAfterTime()
        {
            yield return null;
            if (m_AudioSource.isPlaying)
            {
                while (m_AudioSource.volume > 0)
                {
                    audioVolume = Mathf.Clamp(audioVolume - (soundSpeed * Time.deltaTime), 0, startAudioVolume);
                    m_AudioSource.volume = Mathfx.Coserp(0, startAudioVolume,
                        audioVolume / startAudioVolume);
                    yield return null;
                }

                m_AudioSource.Stop();
                m_AudioSource.loop = false;
            }

            disableAutomaticAudioCor = null;
        }

        /// <summary>
        /// Waits one frame, starts the clip at tmpAudioToPlay from the vehicle clips if nothing is
        /// playing, then raises the volume back to startAudioVolume and clears its handle.
        /// </summary>
        private IEnumerator enableAutomaticAudioAfterTime()
        {
            yield return null;
            if (!m_AudioSource.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.PlayClip(m_AudioSource,
                    MonoSingleton<SoundManager>.Instance.vehicleClips, tmpAudioToPlay, true);
            }

            while (m_AudioSource.volume < startAudioVolume)
            {
                audioVolume = Mathf.Clamp(audioVolume + (soundSpeed * Time.deltaTime), 0, startAudioVolume);
                m_AudioSource.volume = Mathfx.Coserp(0, startAudioVolume,
                    audioVolume / startAudioVolume);
                yield return null;
            }

            enableAutomaticAudioCor = null;
        }

        /// <summary>
        /// Cancels both fades before starting a fade-in, so only one fade ever changes the volume.
        /// </summary>
        public void playAutomaticSound()
        {
            if (enableAutomaticAudioCor != null)
            {
                StopCoroutine(enableAutomaticAudioCor);
                enableAutomaticAudioCor = null;
            }

            if (disableAutomaticAudioCor != null)
            {
                StopCoroutine(disableAutomaticAudioCor);
                disableAutomaticAudioCor = null;
            }
            enableAutomaticAudioCor = StartCoroutine(enableAutomaticAudioAfterTime());
        }
    }
}
