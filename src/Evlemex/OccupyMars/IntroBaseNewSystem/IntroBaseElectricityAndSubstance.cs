/*
 * Sets up the intro base's power and water links to its intro pieces, and restores their look when
 * a save is loaded. Init runs on a fresh start: it creates one power cable and one water cable
 * between the serialized piece/hub pairs and hides each cable's tube renderer. It then fills the
 * water device and the first oxygen section, and saves both cable IDs with ES2. InitOnPlayLoad
 * runs on loading a save: it marks the source pieces built, refills the water device and defers
 * OnLoad to DataManager.OnLoadDataAfter3xBuildings. OnLoad uses the saved IDs to find the cables
 * again and hide their tubes, and OnDestroy removes that subscription.
 */
using DG.Tweening;
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;
using Evlemex.OccupyMars.CableSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.IntroBaseNewSystem
{
	public class IntroBaseElectricityAndSubstance : BuildingRoomCreatorElecSubs
	{
		/// <summary>
		/// Each field pairs a piece with the name of one of its hubs, and each pair forms one end
		/// of a cable; both cables below use hub index 0.
		/// </summary>
		[SerializeField]
		private BuildingPiece electtricityPiece;

		[SerializeField]
		private string electricityHub;

		[SerializeField]
		private BuildingPiece waterPiece;

		[SerializeField]
		private string waterHub;

		[SerializeField]
		private BuildingPiece connectedElectricityIntroPiece;

		[SerializeField]
		private string connectedElectricityIntroPieceHub;

		[SerializeField]
		private BuildingPiece connectedWaterIntroPiece;

		[SerializeField]
		private string connectedWaterIntroPieceHub;

		public override void Init()
		{
			CableConnectorCreator powerCableCreator = new CableConnectorCreator();
			// Both offsets are zero and the rotation is identity; the new BuildingCable comes back
			// through the out parameter so its tube can be hidden on the next line.
			powerCableCreator.createCable(SubstanceType.Power, new CableConnectorCreator.ConnectedHubs(electtricityPiece, electricityHub, 0), new CableConnectorCreator.ConnectedHubs(connectedElectricityIntroPiece, connectedElectricityIntroPieceHub, 0), out BuildingCable powerCable, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), Quaternion.identity);
			(powerCable.Cable as CableSystemFreezeTube).tubeRenderer.gameObject.SetActive(value: false);
			CableConnectorCreator waterCableCreator = new CableConnectorCreator();
			waterCableCreator.createCable(SubstanceType.Water, new CableConnectorCreator.ConnectedHubs(waterPiece, waterHub, 0), new CableConnectorCreator.ConnectedHubs(connectedWaterIntroPiece, connectedWaterIntroPieceHub, 0), out BuildingCable waterCable, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), Quaternion.identity);
			(waterCable.Cable as CableSystemFreezeTube).tubeRenderer.gameObject.SetActive(value: false);
			waterPiece.GetComponent<SingleWaterDevice>().setActualStore(waterPiece.GetComponent<SingleWaterDevice>().maxStoreValue);
			connectedWaterIntroPiece.GetBuilding().OxygenSections[0].AddGeneratedToStore(connectedWaterIntroPiece.GetBuilding().OxygenSections[0].getMaxStore());
			// OnLoad reads these same two keys, so a key renamed here and not there leaves
			// ES2.Exists false on reload and the tube visible.
			ES2.Save<int>(waterCable.ID, "BuildingSpecificData?tag=IntBaseWaterCableID");
			ES2.Save<int>(powerCable.ID, "BuildingSpecificData?tag=IntBaseElecCableID");
		}

		public override void InitOnPlayLoad()
		{
            electtricityPiece.SetState(PieceState.Builded, false, false);
            waterPiece.SetState(PieceState.Builded, false, false);
			waterPiece.GetComponent<SingleWaterDevice>().setActualStore(waterPiece.GetComponent<SingleWaterDevice>().maxStoreValue);
			// DataManager.OnLoadDataAfter3xBuildings is reached through the type name, so
			// OnDestroy must unsubscribe or the event keeps calling OnLoad on this object.
			DataManager.OnLoadDataAfter3xBuildings += OnLoad;
		}

		protected void OnLoad()
		{
			// Both lookups share one try, so an exception in the water lookup also skips hiding
			// the power tube. Such an exception can come from no building for the ID or a cast
			// that yields null. Only the water ID is logged.
			try
			{
				if (ES2.Exists("BuildingSpecificData?tag=IntBaseWaterCableID"))
				{
					((Component)(GameControllerSecond.Instance.SaveIDManager.TryGetBuildingOfID(ES2.Load<int>("BuildingSpecificData?tag=IntBaseWaterCableID")) as BuildingCable).Cable as CableSystemFreezeTube).tubeRenderer.gameObject.SetActive(value: false);
				}
				if (ES2.Exists("BuildingSpecificData?tag=IntBaseElecCableID"))
				{
					((Component)(GameControllerSecond.Instance.SaveIDManager.TryGetBuildingOfID(ES2.Load<int>("BuildingSpecificData?tag=IntBaseElecCableID")) as BuildingCable).Cable as CableSystemFreezeTube).tubeRenderer.gameObject.SetActive(value: false);
				}
			}
			catch
			{
				if (ES2.Exists("BuildingSpecificData?tag=IntBaseWaterCableID"))
				{
					Debug.LogError("Changed Cable ID: " + ES2.Load<int>("BuildingSpecificData?tag=IntBaseWaterCableID"));
				}
			}
			// This sits after the try/catch, so the oxygen section is refilled even when a lookup
			// failed; it assumes OxygenSections has at least one entry.
			connectedWaterIntroPiece.GetBuilding().OxygenSections[0].AddGeneratedToStore(connectedWaterIntroPiece.GetBuilding().OxygenSections[0].getMaxStore());
		}

		private void OnDestroy()
		{
			DataManager.OnLoadDataAfter3xBuildings -= OnLoad;
		}
	}
}
