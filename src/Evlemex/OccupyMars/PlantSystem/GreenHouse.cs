/*
 * A greenhouse building that holds up to three incubators, shelfs and fields, an optional
 * fertelizer and seed machine, shared nitrogen and soil values, and an animated cover plate. Child
 * pieces report placement through someoneAddToGH, which wires the container into a slot and the
 * panelController. They report completion through someoneBuildInGH, which enables a panel segment,
 * and removal through onUpgradeDeath, which clears the slot and the socket count. Shelf and field
 * slots are matched by the piece's truncated local z position; incubators fill slots in child
 * order. hourUpdate drives every container's growth and drains nitrogen. onSave and onLoad persist
 * the greenhouse through ES2 and then cascade to each container.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvival.Building;
using UnityEngine.Events;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine.AI;
using Evlemex;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class GreenHouse : MonoBehaviour, IBuildingWithPlants, IErrorOffsetSnapper
    {
        /// <summary>
        /// Slot index i in each container array matches panel segment i and, for shelfs and fields,
        /// entry i of the positions array.
        /// </summary>
        [SerializeField] public Incubator[] incubators = new Incubator[3];
        [SerializeField, HideInInspector] public Shelf[] shelfs = new Shelf[3];
        [SerializeField] public Field[] fields = new Field[3];
        [SerializeField, HideInInspector] public WaterTank[] waterTanks = new WaterTank[3];

        public Animator coverPlateAnimator;
        /// <summary>
        /// Read by openCloseCoverPlate to pick a direction, and saved with the greenhouse.
        /// </summary>
        [HideInInspector] public bool coverPlateOpened;

        public Fertelizer fertelizer;
        [HideInInspector] public SeedMachine seedMachine;

        /// <summary>
        /// Shared nitrogen pool that hourUpdate drains and clamps at 0.
        /// </summary>
        public Value<float> nitrogen = new Value<float>(0);
        public Value<int> soil = new Value<int>(0);
        public Value<int> temperature = new Value<int>(0);

        public PanelController panelController;
        /// <summary>
        /// Integer local z positions of the shelf slots; the array index is the slot index.
        /// </summary>
        [SerializeField] private int[] shelfsPositions;
        [SerializeField] private int[] fieldsPositions;

        /// <summary>
        /// Distance tolerance onUpgradeDeath uses to match a removed piece to the socket it
        /// occupied.
        /// </summary>
        [SerializeField] private float positionOffsetError = 0.01f;
        [SerializeField] private float rotationOffsetError = 0.01f;

        public PieceParameters pieceParameters;

        private Coroutine disableAnimatorCoroutine;
        /// <summary>
        /// Seconds to wait after closing before the cover plate animator is turned off.
        /// </summary>
        private float disableAnimatorDelay = 5;

        public float PositionOffsetError
        {
            get { return positionOffsetError; }
            set { positionOffsetError = value;   }
        }

        public float RotationOffsetError
        {
            get { return rotationOffsetError; }
            set { rotationOffsetError = value; }
        }

        public Value<float> Nitrogen
        {
            get { return nitrogen; }
            set { nitrogen = value; }
        }

        public Value<int> Soil
        {
            get { return soil; }
            set { soil = value; }
        }

        /// <summary>
        /// Exposes the panel controller through its base type for code that only knows
        /// IBuildingWithPlants.
        /// </summary>
        public BasePlantController BasePlantController
        {
            get { return panelController; }
        }

        public SingleWaterDevice WaterDevice
        {
            get { return pieceParameters.waterDevice; }
        }

        public SinglePowerDevice PowerDevice
        {
            get { return pieceParameters.powerDevice; }
        }
        public float CalculateUse(SelectedParam param)
        {
            return panelController.CalculateUse(param);
        }

        public BuildingRoom GetRoom()
        {
            return panelController.GetRoom();
        }

        public void openCloseCoverPlate()
        {
            if (coverPlateOpened)
                closeCoverPlate();
            else
                openCoverPlate();
        }

        [ContextMenu("Open")]
        public void openCoverPlate()
        {
            // Cancels any pending disable, so the animator isn't turned off while the plate opens.
            if (disableAnimatorCoroutine != null) {
                StopCoroutine(disableAnimatorCoroutine);
                disableAnimatorCoroutine = null;
            }
            // Awake leaves the animator disabled, so it must be enabled before SetBool can drive
            // the open animation.
            coverPlateAnimator.enabled = true;
            coverPlateOpened = true;
            coverPlateAnimator.SetBool("Open", coverPlateOpened);
        }

        [ContextMenu("Hide")]
        public void closeCoverPlate()
        {
            if (disableAnimatorCoroutine != null) {
                StopCoroutine(disableAnimatorCoroutine);
                disableAnimatorCoroutine = null;
            }
            coverPlateOpened = false;
            coverPlateAnimator.SetBool("Open", coverPlateOpened);
            // After closing, the animator is turned off once the close has had time to play.
            disableAnimatorCoroutine = StartCoroutine(DisableAnimatorOverTime());
        }

        /// <summary>
        /// The panel recomputes supplied amounts first, then each container grows its plants and
        /// takes a sixth of its nitrogen from the pool. With a pool of 10, an incubator at 6 and a
        /// field at 12, the result is 10-1-2=7; a negative result is stored as 0.
        /// </summary>
        public void hourUpdate()
        {
            panelController.UpdateActualAll();
            float nitr = nitrogen.Get();
            foreach (Incubator incubator in incubators)
            {
                if (incubator != null)
                {
                    incubator.UpdateAllPlants();
                    nitr -= (incubator.nitrogen / 6);
                }
            }

            foreach (Shelf shelf in shelfs)
            {
                if (shelf != null)
                {
                    shelf.UpdateAllPlants();
                    nitr -= (shelf.nitrogen / 6);
                }
            }

            foreach (Field field in fields)
            {
                if (field != null)
                {
                    field.UpdateAllPlants();
                    nitr -= (field.nitrogen / 6);
                }
            }
            if (nitr < 0)
                nitr = 0;
            nitrogen.Set(nitr);
        }

        void Awake()
        {
            // The animator stays off until the cover plate is first opened.
            coverPlateAnimator.enabled = false;
            DataManager.OnSaveData += onSave;
            DataManager.OnLoadDataAfter2xBuildings += onLoad;
            // Only pieces built step by step get BuildFinish, and with it the manager
            // registration.
            if (GetComponent<BuildStepByStep>())
                GetComponent<BuildStepByStep>().OnBuildComplete += BuildFinish;
        }

        public void onUpgradeDeath(BuildingPiece _build)
        {
            // Finds the socket this piece occupied, where the socket position plus its offset for
            // this piece name lies within PositionOffsetError, and decrements its count once.
            foreach (Socket socket in GetComponentsInChildren<Socket>())
            {
                Socket.PieceOffset pieceOffset;
                if (socket.GetPieceOffsetByName(_build.Name, out pieceOffset))
                {
                    if (Vector3.Distance(_build.transform.position, socket.transform.position + socket.transform.TransformVector(pieceOffset.PositionOffset)) < PositionOffsetError)
                    {
                        socket.howManyPieceIsPlaced--;
                        break;
                    }
                }
            }


            switch (_build.Name)
            {
                case "GH_Pot":
                    for (int i = 0; i < shelfsPositions.Length; i++)
                    {
                        // The cast truncates toward zero, so a local z of 2.9 matches slot
                        // position 2.
                        if (shelfsPositions[i] == (int)_build.transform.localPosition.z)
                        {
                            panelController.ShelfsPanel.DesableSegment(i);
                            panelController.ShelfsPanel.onDestroyingPlantsContainer(shelfs[i]);
                            panelController.ShelfsPanel.SetToZeroTextByContainerId(i, shelfs[i]);
                            shelfs[i] = null;
                            break;
                        }
                    }
                    break;
                case "GH_SamplingMachine":
                    // Incubators are cleared by child order, the ith incubator in the piece
                    // (inactive ones included) mapping to slot i.
                    Incubator[] incubs = _build.GetComponentsInChildren<Incubator>(true);
                    for (int i = 0; i < incubs.Length; i++)
                    {
                        panelController.IncubatorsPanel.DesableSegment(i);
                        panelController.IncubatorsPanel.onDestroyingPlantsContainer(incubators[i]);
                        // The panel is notified and its text zeroed while the slot still holds the
                        // container; the slot is only nulled afterwards.
                        panelController.IncubatorsPanel.SetToZeroTextByContainerId(i, incubators[i]);
                        incubators[i] = null;
                    }
                    break;
                case "GH_LowField":
                    for (int i = 0; i < fieldsPositions.Length; i++)
                    {
                        if (fieldsPositions[i] == (int)_build.transform.localPosition.z)
                        {
                            panelController.FieldsPanel.DesableSegment(i);
                            panelController.FieldsPanel.onDestroyingPlantsContainer(fields[i]);
                            panelController.FieldsPanel.SetToZeroTextByContainerId(i, fields[i]);
                            fields[i] = null;
                            break;
                        }
                    }
                    break;
                case "GH_Fertelizer":
                    // Takes the fertelizer from the removed piece, stops it, and shows the
                    // no-fertilizer marker.
                    fertelizer = _build.GetComponentInChildren<Fertelizer>(true);
                    fertelizer.stopFertelizer();
                    removeFertelizer();
                    break;
                case "GH_SeedMachine":
                    seedMachine = null;
                    break;
                default:
                    break;
            }

        }

        void OnDestroy()
        {
            DataManager.OnSaveData -= onSave;
            DataManager.OnLoadDataAfter2xBuildings -= onLoad;
            if (GetComponent<BuildStepByStep>())
                GetComponent<BuildStepByStep>().OnBuildComplete -= BuildFinish;

            // The tutorial counter is decremented only for a fully built greenhouse, matching the
            // increment in BuildFinish.
            if (GetComponent<BuildingPiece>().State == PieceState.Builded)
            {
                TutorialController.Instance.decrementNpcGreenHouseCounter(GetComponent<PieceParameters>());
            }

            MainTimeControler.gHManager.RemoveBuildingWithPlants(this);
        }

        public void removeFertelizer()
        {
            // Shows the no-fertilizer marker; addFertelizer hides it again.
            transform.FindDeepChild("CH_Fertilizer_NO").gameObject.SetActive(true);
        }

        public void onLoad()
        {
            // This key must match the one built in onSave; nothing is restored when no entry
            // exists.
            string key = "BuildingSpecificData?tag=GHParam" + pieceParameters.BuildingPiece.ID.ToString();
            if (ES2.Exists(key))
            {
                GreenHouseES2 ghes2 = ES2.Load<GreenHouseES2>(key);
                nitrogen.Set(ghes2.nitrogen);
                soil.Set(ghes2.soil);
                if (ghes2.coverPlateOpened)
                {
                    // Toggles the plate; from the default closed state this opens it.
                    openCloseCoverPlate();
                }

                // Containers load after the greenhouse values, and the panels refresh after all
                // containers have loaded.
                foreach (Shelf shelf in shelfs)
                {
                    if (shelf != null)
                    {
                        shelf.onLoad();
                    }
                }

                foreach (Incubator incubator in incubators)
                {
                    if (incubator != null)
                    {
                        incubator.onLoad();
                    }
                }

                foreach (Field field in fields)
                {
                    if (field != null)
                    {
                        field.onLoad();
                    }
                }

                panelController.updateFieldPanel();
                panelController.updateIncubatorPanel();
                panelController.updateShelfPanel();
            }
        }

        public void onSave()
        {
            // The snapshot is taken before the containers save their own data.
            GreenHouseES2 ghes2 = new GreenHouseES2(this);

            foreach (Shelf shelf in shelfs)
            {
                if (shelf != null)
                {
                    shelf.onSave();
                }
            }

            foreach (Incubator incubator in incubators)
            {
                if (incubator != null)
                {
                    incubator.onSave();
                }
            }

            foreach (Field field in fields)
            {
                if (field != null)
                {
                    field.onSave();
                }
            }

            // A missing or destroyed pieceParameters skips saving greenhouse values and logs an
            // error, although the containers were already saved above.
            if (pieceParameters)
            {
                string tag = "BuildingSpecificData?tag=GHParam" + pieceParameters.BuildingPiece.ID.ToString();
                ES2.Save(ghes2, tag);
            }
            else
            {
                Debug.LogError("GreenHouse not saved");
            }
        }

        private void BuildFinish()
        {
            // Registers with the greenhouse manager so the building starts receiving its timed
            // updates; OnDestroy removes it.
            TutorialController.Instance.incrementNpcGreenHouseCounter(GetComponent<PieceParameters>());
            MainTimeControler.gHManager.AddBuildingWithPlants(this);
        }

        public void addFertelizer()
        {
            transform.FindDeepChild("CH_Fertilizer_NO").gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs from each container's onCompleteBuild and only enables panel segments; the slots
        /// were filled earlier by someoneAddToGH.
        /// </summary>
        public void someoneBuildInGH(BuildingPiece _build)
        {
            switch (_build.Name)
            {
                case "GH_Pot":
                    for (int i = 0; i < shelfsPositions.Length; i++)
                    {
                        if (shelfsPositions[i] == (int)_build.transform.localPosition.z)
                        {
                            panelController.ShelfsPanel.EnableSegment(i);
                            break;
                        }
                    }
                    break;
                case "GH_SamplingMachine":
                    Incubator[] incubs = _build.GetComponentsInChildren<Incubator>(true);
                    for (int i = 0; i < incubs.Length; i++)
                    {
                        panelController.IncubatorsPanel.EnableSegment(i);
                    }
                    break;
                case "GH_LowField":
                    for (int i = 0; i < fieldsPositions.Length; i++)
                    {
                        if (fieldsPositions[i] == (int)_build.transform.localPosition.z)
                        {
                            panelController.FieldsPanel.EnableSegment(i);
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public void someoneAddToGH(BuildingPiece _build)
        {
            switch (_build.Name)
            {
                case "GH_Pot":
                    for (int i = 0; i < shelfsPositions.Length; i++)
                    {
                        if (shelfsPositions[i] == (int)_build.transform.localPosition.z)
                        {
                            shelfs[i] = _build.GetComponent<Shelf>();
                            shelfs[i].index = i;
                            shelfs[i].plantController = panelController;
                            // Subscribing here makes the panel segment light up when this
                            // container finishes building.
                            shelfs[i].onCompleteBuild += someoneBuildInGH;
                            shelfs[i].buildingPiece = _build;
                            panelController.ShelfsPanel.UpdateTextByContainerId(i, shelfs[i]);
                            shelfs[i].buildStepByStep.OnBuildComplete += shelfs[i].TriggerTutorialBuildGH;
                            break;
                        }
                    }
                    break;
                case "GH_SamplingMachine":
                    Incubator[] incubs = _build.GetComponentsInChildren<Incubator>(true);
                    for (int i = 0; i < incubs.Length; i++)
                    {
                        incubators[i] = incubs[i];
                        incubators[i].index = i;
                        incubators[i].plantController = panelController;
                        incubators[i].onCompleteBuild += someoneBuildInGH;
                        incubators[i].buildingPiece = _build;
                        panelController.IncubatorsPanel.UpdateTextByContainerId(i, incubators[i]);
                    }
                    // The piece must hold at least one Incubator, since only the first one gets
                    // the tutorial hook.
                    incubs[0].buildStepByStep.OnBuildComplete += incubs[0].TriggerTutorialBuildGH;
                    break;
                case "GH_LowField":
                    for (int i = 0; i < fieldsPositions.Length; i++)
                    {
                        if (fieldsPositions[i] == (int)_build.transform.localPosition.z)
                        {
                            fields[i] = _build.GetComponent<Field>();

                            fields[i].index = i;
                            fields[i].plantController = panelController;
                            // afterPlaceField runs before the build-complete subscription and
                            // before the panel text update.
                            fields[i].afterPlaceField();
                            fields[i].onCompleteBuild += someoneBuildInGH;
                            fields[i].buildingPiece = _build;
                            panelController.FieldsPanel.UpdateTextByContainerId(i, fields[i]);
                            break;
                        }
                    }
                    break;
                case "GH_Fertelizer":
                    fertelizer = _build.GetComponentInChildren<Fertelizer>(true);
                    // The fertelizer is given this greenhouse before it starts, then the
                    // no-fertilizer marker is hidden.
                    fertelizer.AssignBuildingWithPlants(this);
                    fertelizer.startFertelizer();
                    addFertelizer();
                    break;
                case "GH_SeedMachine":
                    seedMachine = _build.GetComponentInChildren<SeedMachine>(true);
                    seedMachine.buildStepByStep.OnBuildComplete += seedMachine.TriggerTutorialBuildGH;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards to every non-null container in all three arrays.
        /// </summary>
        public void ForceUpdateAnimators()
        {
            foreach (Incubator b in incubators) {
                if (b != null)
                    b.ForceUpdateAnimators();
            }
            foreach (Shelf b in shelfs) {
                if (b != null)
                    b.ForceUpdateAnimators();
            }
            foreach (Field b in fields) {
                if (b != null)
                    b.ForceUpdateAnimators();
            }
        }

        /// <summary>
        /// Waits disableAnimatorDelay seconds, then a further count of seconds equal to the length
        /// of layer 0's current clip-info array, before turning the animator off.
        /// </summary>
        private IEnumerator DisableAnimatorOverTime()
        {
            yield return new WaitForSeconds(disableAnimatorDelay);
            yield return new WaitForSeconds(coverPlateAnimator.GetCurrentAnimatorClipInfo(0).Length);
            coverPlateAnimator.enabled = false;
            // Clearing the handle tells openCoverPlate and closeCoverPlate nothing is pending.
            disableAnimatorCoroutine = null;
        }
    }
}
