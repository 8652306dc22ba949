/*
 * Drives a three-axis hangar crane that carries a semi-trailer body between a trailer (endpoint 0)
 * and two storage places (endpoints 1 and 2). RunChange resolves the endpoints and computes world
 * pickup and drop points. It then builds an array of numeric step codes, freezes the trailer,
 * blocks saving and vehicle reset, and calls Decision once. Decision runs one code per call.
 * Movement codes tween a single crane part along one axis and call Decision again when the tween
 * completes, while targeting and hand-off codes act at once and call it directly, so the whole
 * path runs as one chain until code 11 lifts the locks. The steps share pathIndex,
 * currenttrailerpos and GrabberContent, and the trigger callbacks keep istylinside, which
 * RunChange requires for any move that touches the trailer.
 */
using DG.Tweening;
using UltimateSurvival;
using UnityEngine;
using System.Linq;
using Sirenix.OdinInspector;
using Evlemex.OccupyMars.QuestSystem;

namespace Evlemex.OccupyMars
{
    public class HangarGantry : MonoBehaviour
    {
        /// <summary>
        /// Receives the busy flag at the start of every step, and again when code 11 clears it.
        /// </summary>
        public GantryControllPanel ControllPanel;

        /// <summary>
        /// Moved only along its local Z by code 1; gantry (code 2, local X) and gantryGrabber (code
        /// 3, local Y) supply the other two axes.
        /// </summary>
        public Transform mainGantry;

        public Transform gantry;

        /// <summary>
        /// Also becomes the parent of the carried load, so the load rides along with every later
        /// move.
        /// </summary>
        public Transform gantryGrabber;

        /// <summary>
        /// The load currently held, or null; code 3 picks its sound by it, codes 8 and 10 fill it,
        /// and codes 7 and 9 hand it off and clear it.
        /// </summary>
        public Transform GrabberContent;

        /// <summary>
        /// Grabber world position captured by RunChange; code 6 targets it so the crane goes back
        /// to its starting height and X position between pickup and drop.
        /// </summary>
        public Vector3 BasePoint;

        /// <summary>
        /// World pickup point (code 4) and drop point (code 5); currenttrailerpos is the target
        /// that move codes 1 to 3 read, so code 4, 5 or 6 must run before them.
        /// </summary>
        public Vector3 trailerpos1;
        public Vector3 trailerpos2;
        public Vector3 currenttrailerpos;

        private Vector3 lastposition;

        public bool place1;
        public bool place2;

        /// <summary>
        /// Endpoints 1 and 2 as returned by GettrailerTransfrom.
        /// </summary>
        public Transform transplace1;
        public Transform transplace2;

        public ContenerPlace conplace1;
        public ContenerPlace conplace2;

        /// <summary>
        /// Endpoints of the current move, set by RunChange; codes 9 and 10 read their
        /// ContenerPlace, so a storage endpoint needs that component.
        /// </summary>
        public Transform fromplace;
        public Transform toplace;

        public MeshRenderer steelRope;

        public Trailer.SemiTruckType currentType;

        public AudioSource _as;

        #region ДЛЯ хранения маршрута

        /// <summary>
        /// pathIndex points at the code now running in path; RunChange resets the index and
        /// rebuilds the array.
        /// </summary>
        private int pathIndex;
        private int[] path;

        private RoverEnabler mEnabler;
        public RoverEnabler MEnabler
        {
            get
            {
                // Fetched from the CrainManipulation singleton on first use and cached; the Unity
                // null check also refetches if the cached object was destroyed.
                if (!mEnabler)
                {
                    mEnabler = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
                }
                return mEnabler;
            }
            set
            {
                mEnabler = value;
            }
        }

        #endregion

        private void Start()
        {
            // Init runs half a second after Start, so until then trailer keeps whatever value it
            // already had.
            Invoke("Init", 0.5f);
        }

        private void Init()
        {
            if (_as != null)
            {
                _as.enabled = false;
            }

            // Replaces any trailer assigned in the inspector with the Trailer on the singleton
            // rover enabler's tyl object.
            trailer = MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.GetComponent<Trailer>();
        }

        /// <summary>
        /// Runs the code at path[pathIndex]; it serves both as the first call from RunChange and as
        /// every tween's completion callback.
        /// </summary>
        private void Decision()
        {

            // A call that finds isworking false runs path[pathIndex] as it stands, which is
            // path[0] after RunChange; every call that finds it true advances one step first.
            if (isworking)
            {
                pathIndex++;
            }
            
            isworking = true;

            ControllPanel.ShowInProgress(isworking);

            switch (path[pathIndex])
            {
                case 1:
                    _as.Stop();
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 18);

                    // The world target is converted into the parent's local space and only its Z
                    // is used, so the part slides along one axis for 3 seconds with InOutQuint
                    // easing before calling back.
                    mainGantry.DOLocalMoveZ(mainGantry.parent.InverseTransformPoint(currenttrailerpos).z, 3).SetEase(Ease.InOutQuint).OnComplete(Decision);
                    break;
                case 2:
                    _as.Stop();
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 18);
                    gantry.DOLocalMoveX(gantry.parent.InverseTransformPoint(currenttrailerpos).x, 3).SetEase(Ease.InOutQuint).OnComplete(Decision);

                    break;
                case 3:
                    _as.Stop();
                    if (GrabberContent != null)
                    {
                        // Clip 21 plays when the grabber moves with a load, clip 19 when it is
                        // empty.
                        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 21);
                    }
                    else
                    {
                        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 19);
                    }
                    gantryGrabber.DOLocalMoveY(gantryGrabber.parent.InverseTransformPoint(currenttrailerpos).y, 3).SetEase(Ease.InOutQuint).OnComplete(Decision);
                    break;
                case 4:
                    _as.Stop();
                    // Codes 4, 5 and 6 only choose the target for the following moves and continue
                    // at once, recursing within the same frame.
                    currenttrailerpos = trailerpos1;
                    Decision();
                    break;
                case 5:
                    _as.Stop();
                    currenttrailerpos = trailerpos2;
                    Decision();
                    break;
                case 6:
                    _as.Stop();
                    currenttrailerpos = BasePoint;
                    Decision();
                    break;
                case 7:
                    _as.Stop();
                    // Code 7 sets the load down on the trailer; sibling index 0 matters because
                    // code 8 takes ParentPoint's first child when picking up.
                    GrabberContent.SetParent(trailer.ParentPoint);
                    GrabberContent.SetSiblingIndex(0);

                    GrabberContent.localPosition = Vector3.zero;
                    GrabberContent.localRotation = Quaternion.Euler(Vector3.zero);

                    trailer.SetFromCrusher(GrabberContent.gameObject.GetComponent<SemiTrailerData>().semiTrailerType, GrabberContent);

                    GrabberContent = null;
                    trailer.isUp = true;

                    Decision();
                    break;
                case 8:
                    _as.Stop();
                    // Code 8 lifts the load off the trailer; making it kinematic keeps physics
                    // from moving it while it is parented to the grabber.
                    GrabberContent = trailer.ParentPoint.GetChild(0);

                    GrabberContent.GetComponent<Rigidbody>().isKinematic = true;
                    GrabberContent.SetParent(gantryGrabber);

                    trailer.WhatIsConnected = Trailer.SemiTruckType.None;
                    Decision();
                    break;
                case 9:
                    _as.Stop();
                    // Code 9 stores the load in the toplace slot matching its type and records
                    // that slot so code 10 can find it later; a type outside the four cases is not
                    // reparented.
                    toplace.GetComponent<ContenerPlace>().isOccupy = true;
                    var contplace = toplace.GetComponent<ContenerPlace>();

                    switch (GrabberContent.GetComponent<SemiTrailerData>().semiTrailerType)
                    {
                        case Trailer.SemiTruckType.Tipper:
                            GrabberContent.SetParent(contplace.TipperSpace);
                            if (trailer._roverBucket != null)
                            {
                                trailer._roverBucket.ConnectedRover = null;
                            }
                            contplace.CurrentOcuppySpace = contplace.TipperSpace;
                            contplace.currentType = Trailer.SemiTruckType.Tipper;


                            GrabberContent.localRotation = Quaternion.Euler(new Vector3(49f, 90f, -181.6f));
                            GrabberContent.localPosition = Vector3.zero;
                            // The pose is set relative to the slot, then the load is shifted in X
                            // and Z by the root-minus-third-child offset, which puts its third
                            // child on the slot origin; e.g. root (10, 0, 5) and child (12, 1, 4)
                            // give offset (-2, 0, 1), so the child ends at (10, 1, 5).
                            GrabberContent.position += new Vector3(GrabberContent.position.x - GrabberContent.GetChild(2).position.x, 0, (GrabberContent.position.z - GrabberContent.GetChild(2).position.z));
                            break;
                        case Trailer.SemiTruckType.Container:
                            GrabberContent.SetParent(contplace.ContenerSpace);
                            if (trailer._roverBucket != null)
                            {
                                trailer._roverBucket.ConnectedRover = null;
                            }
                            contplace.CurrentOcuppySpace = contplace.ContenerSpace;
                            contplace.currentType = Trailer.SemiTruckType.Container;


                            GrabberContent.localRotation = Quaternion.Euler(new Vector3(49f, 90, -181.6f));
                            GrabberContent.localPosition = Vector3.zero;
                            GrabberContent.position += new Vector3(GrabberContent.position.x - GrabberContent.GetChild(2).position.x, 0, (GrabberContent.position.z - GrabberContent.GetChild(2).position.z));
                            break;
                        case Trailer.SemiTruckType.Tank:
                            GrabberContent.SetParent(contplace.TankSpace);
                            GrabberContent.GetComponentInChildren<TanksPanel>().connectedRover = null;
                            GrabberContent.GetChild(0).GetComponent<BoxCollider>().enabled = true;
                            contplace.CurrentOcuppySpace = contplace.TankSpace;
                            contplace.currentType = Trailer.SemiTruckType.Tank;

                            GrabberContent.localRotation = Quaternion.Euler(new Vector3(49f, 90, -181.6f));
                            GrabberContent.localPosition = Vector3.zero;
                            GrabberContent.position += new Vector3(GrabberContent.position.x - GrabberContent.GetChild(2).position.x, 0, (GrabberContent.position.z - GrabberContent.GetChild(2).position.z));
                            break;
                        case Trailer.SemiTruckType.Tank3in1:
                            GrabberContent.SetParent(contplace.Tank3in1Space);
                            GrabberContent.GetComponentInChildren<TanksPanel>().connectedRover = null;
                            GrabberContent.GetChild(0).GetComponent<BoxCollider>().enabled = true;
                            contplace.CurrentOcuppySpace = contplace.Tank3in1Space;
                            contplace.currentType = Trailer.SemiTruckType.Tank3in1;

                            GrabberContent.localRotation = Quaternion.Euler(new Vector3(49f, 90, -181.6f));
                            GrabberContent.localPosition = Vector3.zero;
                            GrabberContent.position += new Vector3(GrabberContent.position.x - GrabberContent.GetChild(2).position.x, 0, (GrabberContent.position.z - GrabberContent.GetChild(2).position.z));
                            break;
                    }

                    GrabberContent.GetComponent<SemiTrailerData>().attached = false;
                    GrabberContent = null;
                    Decision();
                    break;
                case 10:
                    _as.Stop();
                    // Code 10 frees the source slot and takes the first child of its recorded
                    // space as the load.
                    fromplace.GetComponent<ContenerPlace>().isOccupy = false;
                    fromplace.GetComponent<ContenerPlace>().currentType = Trailer.SemiTruckType.None;

                    GrabberContent = fromplace.GetComponent<ContenerPlace>().CurrentOcuppySpace.GetChild(0);

                    GrabberContent.SetParent(gantryGrabber);
                    Decision();
                    break;
                case 11:
                    _as.Stop();
                    // Code 11 ends the chain without calling Decision: it unfreezes the trailer,
                    // clears isworking and restores the save and vehicle-reset locks taken by
                    // RunChange.
                    if (trailer != null)
                    {
                        trailer.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                        trailer.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                    }
                    isworking = false;

                    DataManager.Instance.RestoreLastStateOfCanSaveLoad();

                    if (MEnabler)
                    {
                        MEnabler.VehicleReset.Blocked = false;
                    }

                    ControllPanel.ShowInProgress(isworking);
                    break;
                case 12:
                    // Code 12 runs after the load leaves the trailer and clears the trailer's link
                    // before the crane moves away.
                    trailer.ResetTrailer();
                    trailer.ConnectedObject = null;
                    Decision();
                    break;
            }
        }

        /// <summary>
        /// Builds the path as a pickup half plus a drop half. For example, place 1 to place 2
        /// yields 4,1,2,3,10,6,3,2 then 5,1,2,3,9,6,3,2,1,11, eighteen steps: target pickup, move Z
        /// and X, lower, grab, raise, return X, then the same to the drop point, release, raise,
        /// return X and Z, and finish.
        /// </summary>
        public void RunChange(int from, int to)
        {
            pathIndex = 0;
            // Captured before any move so code 6 can return the grabber here.
            BasePoint = gantryGrabber.transform.position;

            fromplace = GettrailerTransfrom(from);
            toplace = GettrailerTransfrom(to);

            Trailer.SemiTruckType whatisconnected;

            // A move touching the trailer is dropped unless a trailer is inside the trigger;
            // fromplace, toplace and BasePoint are already updated by then.
            if (from == 0 || to == 0)
            {
                if (istylinside == false)
                {
                    return;
                }
            }

            if (trailer != null)
            {
                // Frozen so the trailer cannot shift while the crane works; code 11 releases it.
                trailer.gameObject.GetComponent<Rigidbody>().isKinematic = true;
                trailer.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

            }

            switch (from)
            {
                case 0:
                    path = new[] { 4, 1, 2, 3, 8, 6, 3, 12, 2 };
                    // The pickup point is the trailer's grab point for the body type it carries;
                    // an unlisted type leaves trailerpos1 unchanged.
                    switch (trailer.WhatIsConnected)
                    {
                        case Trailer.SemiTruckType.Tipper:
                            trailerpos1 = trailer.keeperGrabPoint.position;
                            break;
                        case Trailer.SemiTruckType.Container:
                            trailerpos1 = trailer.containerGrabPoint.position;
                            break;
                        case Trailer.SemiTruckType.Tank:
                            trailerpos1 = trailer.tankGrabPoint.position;
                            break;
                        case Trailer.SemiTruckType.Tank3in1:
                            trailerpos1 = trailer.tank3In1GrabPoint.position;
                            break;
                    }
                    break;
                default:
                    path = new[] { 4, 1, 2, 3, 10, 6, 3, 2 };
                    trailerpos1 = fromplace.GetComponent<ContenerPlace>().CurrentOcuppySpace.position;
                    break;
            }

            switch (to)
            {
                case 0:
                    path = path.Concat(new[] { 5, 1, 2, 3, 7, 6, 3, 2, 1, 11 }).ToArray();
                    // The load's type is read from the first child of fromplace's recorded space,
                    // so this branch relies on a storage source.
                    whatisconnected = fromplace.GetComponent<ContenerPlace>().CurrentOcuppySpace.GetChild(0).GetComponent<SemiTrailerData>().semiTrailerType;

                    switch (whatisconnected)
                    {
                        case Trailer.SemiTruckType.Tipper:
                            trailerpos2 = trailer.keeperGrabPoint.position;
                            break;
                        case Trailer.SemiTruckType.Container:
                            trailerpos2 = trailer.containerGrabPoint.position;
                            break;
                        case Trailer.SemiTruckType.Tank:
                            trailerpos2 = trailer.tankGrabPoint.position;
                            break;
                        case Trailer.SemiTruckType.Tank3in1:
                            trailerpos2 = trailer.tank3In1GrabPoint.position;
                            break;
                    }
                    CheckMission(whatisconnected);

                    // The trailer animation trigger and the change event fire when the move
                    // begins, not when the load arrives.
                    trailer.m_Animator.SetTrigger("PickUp");

                    MonoSingleton<GameEvents>.Instance.CallOnTrailerChange();

                    break;
                default:

                    path = path.Concat(new[] { 5, 1, 2, 3, 9, 6, 3, 2, 1, 11 }).ToArray();
                    switch (from)
                    {
                        case 0:
                            switch (trailer.WhatIsConnected)
                            {
                                case Trailer.SemiTruckType.Tipper:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().TipperSpace.position;
                                    break;
                                case Trailer.SemiTruckType.Container:
                                    // A container coming from the trailer is the only case dropped
                                    // 1.1 units above its slot origin.
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().ContenerSpace.position +
                                                  Vector3.up * 1.1f;
                                    break;
                                case Trailer.SemiTruckType.Tank:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().TankSpace.position;
                                    break;
                                case Trailer.SemiTruckType.Tank3in1:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().Tank3in1Space.position;
                                    break;
                            }
                            break;
                        default:
                            // From a storage place, the drop slot follows the type recorded in the
                            // source ContenerPlace.
                            switch (fromplace.GetComponent<ContenerPlace>().currentType)
                            {
                                case Trailer.SemiTruckType.Tipper:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().TipperSpace.position;
                                    break;
                                case Trailer.SemiTruckType.Container:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().ContenerSpace.position;
                                    break;
                                case Trailer.SemiTruckType.Tank:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().TankSpace.position;
                                    break;
                                case Trailer.SemiTruckType.Tank3in1:
                                    trailerpos2 = toplace.GetComponent<ContenerPlace>().Tank3in1Space.position;
                                    break;
                            }
                            break;
                    }
                    break;
            }

            // Saving and loading stay blocked, and vehicle reset stays off, until code 11 restores
            // them.
            DataManager.Instance.SaveLastStateOfCanSaveLoad();
            DataManager.Instance.BlockCanSaveLoad(true, true);

            if (MEnabler)
            {
                MEnabler.VehicleReset.Blocked = true;
            }


            Decision();
        }

        /// <summary>
        /// Maps an endpoint number to its transform, and any number other than 0, 1 or 2 gives
        /// null; the parameter shadows the field, hence this.trailer.
        /// </summary>
        public Transform GettrailerTransfrom(int trailer)
        {
            switch (trailer)
            {
                case 0:
                    return this.trailer.keeperGrabPoint;
                case 1:
                    return transplace1;
                case 2:
                    return transplace2;
                default:
                    return null;
            }
        }

        [SerializeField]
        private Hangar hangar;

        public Trailer trailer;
        public bool istylinside;
        /// <summary>
        /// Происходит ли анимация ГАНТРИ или нет
        /// </summary>
        public bool isworking;

        /// <summary>
        /// Sets istylinside while a tagged trailer is in the trigger and registers any collider
        /// under a UnitVitals with the hangar; OnTriggerExit reverses both.
        /// </summary>
        private  void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Semi Trailer"))
            {
                istylinside = true;
            }

            UnitVitals unitVitals = other.GetComponentInParent<UnitVitals>();
            if (unitVitals)
            {
                hangar.addObjectToInsideList(unitVitals);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Semi Trailer"))
            {
                istylinside = false;
            }
            
            UnitVitals unitVitals = other.GetComponentInParent<UnitVitals>();
            if (unitVitals)
            {
                hangar.removeObjectToInsideList(unitVitals);
            }
        }

        /// <summary>
        /// Ends the TakeKeeper quest when a Tipper is moved onto the trailer and the quest allows
        /// ending; does nothing when no QuestController exists.
        /// </summary>
        private void CheckMission(Trailer.SemiTruckType value)
        {
            if (!MonoSingleton<QuestController>.Instance)
            {
                return;
            }
            
            if(value == Trailer.SemiTruckType.Tipper && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("TakeKeeper"))
            {
                MonoSingleton<QuestController>.Instance.QuestEnd("TakeKeeper");
            }

        }
    }
}
