/*
 * Dome hub building that adds a nitrogen pool and a soil value to HubBuilding, saving both under a
 * key taken from the piece ID. Each hourUpdate refreshes the actual values and updates every plant
 * container. It then takes a sixth of each container's nitrogen out of the pool, never going below
 * zero. OnLoad restores the dome's own data, then each container, then re-links child pieces to
 * their sockets. Adding a fertilizer piece links it to the dome and starts it; removing it stops
 * it.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;
using TechTree.Features;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class Dome : HubBuilding
	{
		protected Fertelizer fertelizer;

		[SerializeField]
		protected int maxSoilLevel;

		public override Value<float> Nitrogen
		{
			get
			{
				return nitrogen;
			}
			set
			{
				nitrogen = value;
			}
		}

		public override Value<int> Soil
		{
			get
			{
				return soil;
			}
			set
			{
				soil = value;
			}
		}

		public int MaxSoilLevel
		{
			get
			{
				return maxSoilLevel;
			}
		}

		protected Value<float> nitrogen = new Value<float>(0f);

		public Value<int> soil = new Value<int>(0);

		/// <summary>
		/// Sums the integer soil of every container, so containers with 2 and 3 give 5.
		/// </summary>
		public int GetActualSoilLevel()
		{
			int soilLevel = 0;
			foreach (BasePlantsContainer incubatorsAndShelf in incubatorsAndShelfs)
			{
				soilLevel += incubatorsAndShelf.soil;
			}
			return soilLevel;
		}

		public override void updateDomeFieldPanel()
		{
			panel.UpdateContainerTextByParameter(SelectedParam.Power);
			panel.UpdateContainerTextByParameter(SelectedParam.Water);
			panel.UpdateContainerTextByParameter(SelectedParam.Nitrogen);
		}

		protected void Load_V9()
		{
			DomeES2_V9 domeData = ES2.Load<DomeES2_V9>("BuildingSpecificData?tag=DomeParam" + pieceParameters.BuildingPiece.ID);
			nitrogen.Set(domeData.nitrogen);
			soil.Set(domeData.soil);
		}

		/// <summary>
		/// The dome data loads first, then each non-null container, and the panel text refreshes
		/// last.
		/// </summary>
		protected override void OnLoad()
		{
			if (ES2.Exists("BuildingSpecificData?tag=DomeParam" + pieceParameters.BuildingPiece.ID))
			{
				Load_V9();
			}
			foreach (BasePlantsContainer basePlantsContainer in incubatorsAndShelfs)
			{
				if (!(basePlantsContainer == null))
				{
					basePlantsContainer.onLoad();
				}
			}
			// A piece counts as sitting on a socket when the socket has an offset entry for its
			// name and the piece lies within 0.2 units of that offset. Only the first matching
			// socket is used, and it gets the count increment, the attachment to this dome and the
			// DoAfterBuilding call.
			BuildingPiece[] pieces = GetComponentsInChildren<BuildingPiece>();
			Socket[] sockets = GetComponentsInChildren<Socket>();
			foreach (BuildingPiece buildingPiece in pieces)
			{
				foreach (Socket socket in sockets)
				{
					Socket.PieceOffset value;
					if (socket.GetPieceOffsetByName(buildingPiece.Name, out value) && Vector3.Distance(buildingPiece.transform.position, socket.transform.position + socket.transform.TransformVector(value.PositionOffset)) < 0.2f)
					{
						socket.howManyPieceIsPlaced++;
						buildingPiece.AttachedOn = GetComponent<BuildingPiece>();
						if (socket.DoAfterBuilding == null)
						{
							break;
						}
						socket.DoAfterBuilding.Invoke(buildingPiece);
						break;
					}
				}
			}
			panel.UpdateContainerTextByParameter(SelectedParam.Power);
			panel.UpdateContainerTextByParameter(SelectedParam.Water);
			panel.UpdateContainerTextByParameter(SelectedParam.Nitrogen);
		}

		public override void UpdateActualAll()
		{
			base.UpdateActualAll();
			updateActualNitrogen();
		}

		/// <summary>
		/// For example, a pool of 10 with containers holding nitrogen 12 and 6 becomes 10 - 2 - 1 =
		/// 7. Destroyed containers are skipped.
		/// </summary>
		public override void hourUpdate()
		{
			UpdateActualAll();
			float nitrogenLevel = nitrogen.Get();
			foreach (BasePlantsContainer basePlantsContainer in incubatorsAndShelfs)
			{
				if ((bool)basePlantsContainer)
				{
					basePlantsContainer.UpdateAllPlants();
					nitrogenLevel -= basePlantsContainer.nitrogen / 6f;
				}
			}
			if (nitrogenLevel < 0f)
			{
				nitrogenLevel = 0f;
			}
			nitrogen.Set(nitrogenLevel);
		}

		protected override void OnSave()
		{
			base.OnSave();
			ES2.Save(new DomeES2_V9(this), "BuildingSpecificData?tag=DomeParam" + pieceParameters.BuildingPiece.ID);
		}

		public override float GetNitrogen()
		{
			return nitrogen.Get();
		}

		public override void AddNitrogen(float value)
		{
			nitrogen.Set(nitrogen.Get() + value);
		}

		/// <summary>
		/// When canProduceEnergy is true, the container's power is set to zero and its light is
		/// refreshed. Otherwise, the base logic decides.
		/// </summary>
		protected override bool updateActualPowerSub(BasePlantsContainer item, float use, float orignalHowManyTooHigh, ref float howManyTooHigh)
		{
			if (!MainTimeControler.powerManager.canProduceEnergy)
			{
				return base.updateActualPowerSub(item, use, orignalHowManyTooHigh, ref howManyTooHigh);
			}
			item.allPowerGet = 0f;
			item.changeLight();
			return true;
		}

		/// <summary>
		/// Matches the fertilizer by piece name, links it to this dome and starts it.
		/// </summary>
		public override void SomeoneAddToHubBuilding(BuildingPiece build)
		{
			base.SomeoneAddToHubBuilding(build);
			if (build.Name.Equals("GH_Fertelizer"))
			{
				fertelizer = build.GetComponentInChildren<Fertelizer>(true);
				fertelizer.AssignBuildingWithPlants(this);
				fertelizer.startFertelizer();
			}
		}

		public override void onUpgradeDeath(BuildingPiece UBP)
		{
			base.onUpgradeDeath(UBP);
			if (UBP.Name.Equals("GH_Fertelizer"))
			{
				fertelizer = UBP.GetComponentInChildren<Fertelizer>(true);
				fertelizer.stopFertelizer();
			}
		}
	}
}
