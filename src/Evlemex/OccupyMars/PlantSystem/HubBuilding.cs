/*
 * Coordinates the plant containers (incubators and shelves) placed inside a hub building. It keeps
 * them in incubatorsAndShelfs by slot index, splits the building's water, power and nitrogen among
 * them, forwards save and load to them, and keeps the HubBuildingPanel segment with the same index
 * in step. Awake hooks Setup to the building's completion. Setup then listens to the water and
 * power devices, links the panel and registers with MainTimeControler.gHManager; OnDestroy removes
 * that registration. A container piece is stored when added through SomeoneAddToHubBuilding, its
 * panel segment is enabled when its own build completes, and onUpgradeDeath clears both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;
using Mirror;
using DG.Tweening;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using WBench;
using Evlemex.OccupyMars.BuildingRoomSystem;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class HubBuilding : BasePlantController, IBuildingWithPlants, IErrorOffsetSnapper
	{
		/// <summary>
		/// A slot index here is also the panel segment index; a null slot is empty and the loops
		/// below skip it.
		/// </summary>
		public BasePlantsContainer[] incubatorsAndShelfs = new BasePlantsContainer[4];
		public HubBuildingPanel panel;
		protected List<DOTweenAnimation> animationList = new List<DOTweenAnimation>();
		/// <summary>
		/// Largest distance at which onUpgradeDeath treats a socket's offset position as the spot
		/// of a removed piece.
		/// </summary>
		[SerializeField]
		private float positionOffsetError = 0.01f;

		[SerializeField]
		private float rotationOffsetError = 0.01f;

		[SerializeField] protected Transform animationRoot;

		public float PositionOffsetError
		{
			get => this.positionOffsetError;
			set => this.positionOffsetError = value;
		}

		public float RotationOffsetError
		{
			get => this.rotationOffsetError;
			set => this.rotationOffsetError = value;
		}

		/// <summary>
		/// Nitrogen and Soil have no backing value at this level: reads give null and writes are
		/// dropped unless a subclass overrides them.
		/// </summary>
		public virtual UltimateSurvival.Value<float> Nitrogen
		{
			get { return null; }
			set { }
		}

		public virtual UltimateSurvival.Value<int> Soil
		{
			get { return null; }
			set { }
		}

		public BasePlantController BasePlantController => this;

		public SingleWaterDevice WaterDevice => pieceParameters.waterDevice;

		public SinglePowerDevice PowerDevice => pieceParameters.powerDevice;

		[ContextMenu("Zarejestruj Callbacki")]
		protected override void Setup()
		{
			// Setup removes itself from OnBuildComplete, so the callbacks it adds are registered
			// once for the subscription made in Awake.
			GetComponent<BuildStepByStep>().OnBuildComplete -= this.Setup;
			waterDevice.HowManyValueCanGet.AddChangeListener(updateActualWater);
			powerDevice.HowManyValueCanGet.AddChangeListener(updateActualPower);
			panel.hubBuilding = this;
			MainTimeControler.gHManager.AddBuildingWithPlants(this);
		}

		void Start()
		{
			// Handlers added here are removed in OnDestroy.
			DataManager.OnLoadDataAfterBuildings += OnLoad;
			DataManager.OnSaveData += OnSave;

			if (animationRoot)
			{
				this.animationList.AddRange(animationRoot.GetComponents<DOTweenAnimation>());

				for (int i = 0; i < animationList.Count; i++)
				{
					// Animations whose id contains BlockerFootnote get their end text replaced by
					// a string from Language.Get.
					if (animationList[i].id.Contains("BlockerFootnote"))
					{
						animationList[i].endValueString = Language.Get(KeyTranslation.NohydroponicShelvesPlantIncubator);
					}
				}
			}
		}

		/// <summary>
		/// Water and power are recomputed first, so each container's UpdateAllPlants runs after its
		/// share has been refreshed.
		/// </summary>
		public virtual void hourUpdate()
		{
			UpdateActualAll();
			foreach (var incubatorsAndShelf in incubatorsAndShelfs)
			{
				if (!incubatorsAndShelf) continue;
				incubatorsAndShelf.UpdateAllPlants();
			}
		}

		public override void UpdateActualAll()
		{
			updateActualWater();
			updateActualPower();
		}

		protected override void updateActualPower()
		{
			foreach (var incubatorsAndShelf in incubatorsAndShelfs)
			{
				if (incubatorsAndShelf == null) continue;
				// Each container gets a sixth of its power value before its light is refreshed,
				// e.g. power 12 gives allPowerGet 2; the base class runs after all containers are
				// set.
				incubatorsAndShelf.allPowerGet = incubatorsAndShelf.power / 6.0f;
				incubatorsAndShelf.changeLight();
			}

			base.updateActualPower();
		}

		protected override void updateActualWater()
		{
			foreach (var incubatorsAndShelf in incubatorsAndShelfs)
			{
				if (incubatorsAndShelf == null) continue;
				// Same split as power: water 9 gives allWaterGet 1.5, then the water particle
				// effect is refreshed.
				incubatorsAndShelf.allWaterGet = incubatorsAndShelf.water / 6.0f;
				incubatorsAndShelf.changeWaterParticle();
			}

			base.updateActualWater();
		}

		protected override void updateActualNitrogen()
		{
			foreach (var incubatorsAndShelf in incubatorsAndShelfs)
			{
				if (incubatorsAndShelf == null) continue;
				// Nitrogen is split the same way but has no visual to refresh.
				incubatorsAndShelf.allNitrogenGet = incubatorsAndShelf.nitrogen / 6.0f;
			}

			base.updateActualNitrogen();
		}

		/// <summary>
		/// Picks the socket of this building's own BuildingPiece nearest to the given piece; an
		/// earlier socket wins a tie, and no sockets gives null.
		/// </summary>
		protected Socket GetBuildSocket(BuildingPiece piece)
		{
			List<Socket> Sockets = GetComponent<BuildingPiece>().Sockets;

			float smallestDistance = float.MaxValue;
			Socket smallestDistancePiece = null;

			for (int i = 0; i < Sockets.Count; i++)
			{
				float distance = Vector3.Distance(piece.transform.position, Sockets[i].transform.position);
				if (distance < smallestDistance)
				{
					smallestDistancePiece = Sockets[i];
					smallestDistance = distance;
				}
			}

			return smallestDistancePiece;
		}

		/// <summary>
		/// Every piece maps to slot 0 here; MainWorkshop overrides this with a position-based
		/// index.
		/// </summary>
		protected virtual int GetInsideBuildingIndex(BuildingPiece build)
		{
			return 0;
		}

		/// <summary>
		/// Called when a stored container finishes building; the piece name picks the segment
		/// picture, and other names change nothing.
		/// </summary>
		public virtual void SomeoneBuildInHubBuilding(BuildingPiece build)
		{
			switch (build.Name)
			{
				case "HQ_SeedingPot":
					int containerId = GetInsideBuildingIndex(build);
					panel.EnableSegment(containerId, HubBuildingPanel.SegmentTypes.Incubator);
					break;
				case "HQ_MediumPot":
					containerId = GetInsideBuildingIndex(build);
					panel.EnableSegment(containerId, HubBuildingPanel.SegmentTypes.Hydroponic);
					break;
			}
		}

		/// <summary>
		/// Called when a piece is placed in the building, before its build completes. Container
		/// pieces are stored at their slot with this as controller, and their completion is wired
		/// to SomeoneBuildInHubBuilding. The scrubber, workbench and chemlab only get their links
		/// or tutorial triggers.
		/// </summary>
		public virtual void SomeoneAddToHubBuilding(BuildingPiece build)
		{
			switch (build.Name)
			{
				case "HQ_SeedingPot":
					Incubator a = build.GetComponentInChildren<Incubator>(true);
					a.plantController = this;
					int containerId = GetInsideBuildingIndex(build);
					incubatorsAndShelfs[containerId] = a;
					incubatorsAndShelfs[containerId].onCompleteBuild += SomeoneBuildInHubBuilding;
					incubatorsAndShelfs[containerId].buildingPiece = build;
					a.buildStepByStep.OnBuildComplete += a.TriggerTutorialBuildHQ;
					break;

				case "HQ_MediumPot":
					Shelf b = build.GetComponentInChildren<Shelf>(true);
					b.plantController = this;
					containerId = GetInsideBuildingIndex(build);
					incubatorsAndShelfs[containerId] = b;
					incubatorsAndShelfs[containerId].onCompleteBuild += SomeoneBuildInHubBuilding;
					incubatorsAndShelfs[containerId].buildingPiece = build;
					b.buildStepByStep.OnBuildComplete += b.TriggerTutorialHQ;
					break;

				case "CO2Scrobber":
					build.GetComponent<CO2Scrubber>().parentPiece = GetComponent<PieceParameters>();
					break;

				case "WorkbenchTable":
					var trigger = build.GetComponent<WorkbenchEnable>();
					build.GetComponent<BuildStepByStep>().OnBuildComplete +=
						trigger.TriggerTutorialHQ;
					break;

				case "HQ_Chemlab":
					var trigger2 = build.GetComponent<ChemlabEnable>();
					build.GetComponent<BuildStepByStep>().OnBuildComplete +=
						trigger2.TriggerTutorialHQ;
					break;
			}
		}

		public virtual void onUpgradeDeath(BuildingPiece UBP)
		{
			// Only the first socket whose offset for this piece name lands within
			// PositionOffsetError of the removed piece has its placed count lowered.
			Socket[] newSocket = GetComponentsInChildren<Socket>();
			foreach (Socket singleSocket in newSocket)
			{
				if (
					singleSocket.GetPieceOffsetByName(UBP.Name, out Socket.PieceOffset pieceOffset) &&
					Vector3.Distance(UBP.transform.position,
						singleSocket.transform.position +
						singleSocket.transform.TransformVector(pieceOffset.PositionOffset)) < PositionOffsetError)
				{
					singleSocket.howManyPieceIsPlaced--;
					break;
				}
			}

			switch (UBP.Name)
			{
				case "HQ_SeedingPot":
					Incubator incubator = UBP.GetComponentInChildren<Incubator>(true);
					panel.onDestroyingPlantsContainer(incubator);
					int containerId = GetInsideBuildingIndex(UBP);
					// The panel text is zeroed while the slot still holds the container, then the
					// slot is emptied and its segment hidden.
					panel.SetToZeroTextByContainerId(containerId, incubatorsAndShelfs[containerId]);
					incubatorsAndShelfs[containerId] = null;
					panel.DisableSegment(containerId);
					break;

				case "HQ_MediumPot":
					Shelf shelf = UBP.GetComponentInChildren<Shelf>(true);
					panel.onDestroyingPlantsContainer(shelf);
					containerId = GetInsideBuildingIndex(UBP);
					panel.SetToZeroTextByContainerId(containerId, incubatorsAndShelfs[containerId]);
					incubatorsAndShelfs[containerId] = null;
					panel.DisableSegment(containerId);
					break;
			}
		}

		/// <summary>
		/// Sums calculateUseSub over filled slots; an empty building gives 0.
		/// </summary>
		public override float CalculateUse(SelectedParam param)
		{
			float temp = 0;
			foreach (var incubators in incubatorsAndShelfs)
			{
				if (!incubators) continue;
				temp += calculateUseSub(param, incubators);
			}

			return temp;
		}

		protected override void updateActualParam(SelectedParam param, float actual,
			updateActualParamDelegate delegateMethod)
		{
			// Need per call is a sixth of total use, and the shortfall is need minus actual, e.g.
			// use 30 and actual 3 give need 5 and shortfall 2. Nothing is handed out when need is
			// zero or supply covers it.
			var checkNeed = this.CalculateUse(param) / 6.0f;
			float checkActual = checkNeed - actual;

			if (checkNeed != 0 && checkActual > 0.0f)
			{
				float tempCheckActual = checkActual;
				// Containers are visited in slot order with the first shortfall and a running
				// remainder passed by ref; a false return from the delegate stops the rest.
				for (int i = 0; i < incubatorsAndShelfs.Length; i++)
				{
					if (incubatorsAndShelfs[i] != null)
						if (!delegateMethod(this.incubatorsAndShelfs[i], checkNeed, tempCheckActual, ref checkActual))
							break;
				}
			}
		}
		
		/// <summary>
		/// Containers restore their state first, so the power and water text drawn afterwards
		/// reflects loaded values.
		/// </summary>
		protected virtual void OnLoad()
		{
			foreach (var container in incubatorsAndShelfs)
			{
				if (container != null)
					container.onLoad();
			}

			panel.UpdateContainerTextByParameter(SelectedParam.Power);
			panel.UpdateContainerTextByParameter(SelectedParam.Water);
		}

		protected virtual  void OnSave()
		{
			foreach (var container in incubatorsAndShelfs)
			{
				if (container != null)
					container.onSave();
			}
		}

		void Awake()
		{
			GetComponent<BuildStepByStep>().OnBuildComplete += Setup;
		}

		void OnDestroy()
		{
			DataManager.OnLoadDataAfterBuildings -= OnLoad;
			DataManager.OnSaveData -= OnSave;

			GetComponent<BuildStepByStep>().OnBuildComplete -= Setup;
			MainTimeControler.gHManager.RemoveBuildingWithPlants(this);
		}

		public override void updateIncubatorPanel()
		{
			panel.UpdateContainerTextByParameter(SelectedParam.Power);
			panel.UpdateContainerTextByParameter(SelectedParam.Water);
		}

		public override void updateShelfPanel()
		{
			panel.UpdateContainerTextByParameter(SelectedParam.Power);
			panel.UpdateContainerTextByParameter(SelectedParam.Water);
		}

		public override BuildingRoom GetRoom()
		{
			// Uses the first room of the piece's RoomHandler.
			return this.pieceParameters.RoomHandler.Rooms[0];
		}

		/// <summary>
		/// Finds the slot holding this exact container and updates that segment's fruit image; an
		/// unknown container changes nothing. setFruitIcon and setGrowStatus below look up the slot
		/// the same way.
		/// </summary>
		public override void disableFruitIcon(BasePlantsContainer plantContainer)
		{
			for (int i = 0; i < incubatorsAndShelfs.Length; i++)
			{
				if (incubatorsAndShelfs[i] == plantContainer)
				{
					panel.disableFruitImage(i);
					return;
				}
			}
		}

		public override void setFruitIcon(BasePlantsContainer plantContainer, Sprite sprite)
		{
			for (int i = 0; i < incubatorsAndShelfs.Length; i++)
			{
				if (incubatorsAndShelfs[i] == plantContainer)
				{
					panel.setFruitImage(i, sprite);
					return;
				}
			}
		}

		public override void setGrowStatus(BasePlantsContainer plantContainer, float value)
		{
			for (int i = 0; i < incubatorsAndShelfs.Length; i++)
			{
				if (incubatorsAndShelfs[i] == plantContainer)
				{
					panel.setGrowStatus(i, value);
					return;
				}
			}
		}

		public override void ForceUpdateAnimators()
		{
			foreach (var container in incubatorsAndShelfs)
			{
				if (container)
					container.ForceUpdateAnimators();
			}
		}
	}
}
