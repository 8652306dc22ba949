/*
 * Forwards gameplay events to Unity Analytics as custom events. Start waits one second, takes the
 * GameEvents singleton, subscribes one handler to each event and then raises the game-opened event
 * itself, so OnGameOpened reports right away. Each handler clears a single shared dictionary, adds
 * its keys and sends it through SendEvent. On quit the game-exit event is raised before the
 * handlers are unsubscribed, so OnGameClosed still sends.
 */
using System.Collections;using System.Collections.Generic;using System.Text;using UltimateSurvival;using UnityEngine;using UnityEngine.Analytics;using Statistics;using UltimateSurvival.Building;
public class GameAnalytics : MonoBehaviour{
	/// <summary>
	/// Stays null until Start's one-second wait ends; AssingEvents, UnassignEvents and
	/// OnApplicationQuit all read it.
	/// </summary>
	GameEvents events;
	IEnumerator Start(){yield return new WaitForSeconds(1);
		events = MonoSingleton<GameEvents>.Instance;
		AssingEvents();events.CallOnGameOpened();}
	/// <summary>
	/// One dictionary is shared by every handler. Each handler clears it first, so keys from the
	/// previous event are not sent again and Add never meets a duplicate key.
	/// </summary>
	private Dictionary<string ,object>dictonaryParam=new Dictionary<string,object>();
	void SendEvent(string eventName, Dictionary<string, object> parameters){Analytics.CustomEvent(eventName, parameters);}
	/// <summary>
	/// The system language is stored as its enum value, not a string, unlike the vehicle and table
	/// types below.
	/// </summary>
	void OnGameOpened(){dictonaryParam.Clear();dictonaryParam.Add("GameLanguage",Application.systemLanguage);dictonaryParam.Add("GameVersion","1.0v");SendEvent("OnGameOpened", dictonaryParam);}
	/// <summary>
	/// Time.time gives the seconds since the game started, measured at the moment of quitting.
	/// </summary>
	void OnGameClosed(){dictonaryParam.Clear();dictonaryParam.Add("GameClosed",Time.time);dictonaryParam.Add("GameVersion","1.0v");SendEvent("OnGameClosed", dictonaryParam);}
	/// <summary>
	/// OverallPlayingTime is Time.time when the mission completes, not the time spent in that
	/// mission.
	/// </summary>
	void OnMissionCompleted(string id){dictonaryParam.Clear();dictonaryParam.Add("MissionCompleted",id);dictonaryParam.Add("OverallPlayingTime",Time.time);SendEvent("OnMissionCompleted", dictonaryParam);}
	void OnBuildingFinished(string id){dictonaryParam.Clear();dictonaryParam.Add("BuildingFinished",id);SendEvent("OnBuildingFinished", dictonaryParam);}
	void OnBuildingPlaced(string id){dictonaryParam.Clear();dictonaryParam.Add("BuildingPlaced",id);SendEvent("OnBuildingPlaced", dictonaryParam);}
	void OnBuildingDestroyed(string id){dictonaryParam.Clear();dictonaryParam.Add("BuildingDestroyed",id);SendEvent("OnBuildingDestroyed", dictonaryParam);}
	void OnBuildingEnter(string id){dictonaryParam.Clear();dictonaryParam.Add("BuildingEnter",id);SendEvent("OnBuildingEnter", dictonaryParam);}
	/// <summary>
	/// The building id goes under "BuildingStayTime", and the duration is stored under a separate
	/// key.
	/// </summary>
	void OnBuldingStayTime(string id,float time){dictonaryParam.Clear();dictonaryParam.Add("BuildingStayTime",id);dictonaryParam.Add("CurrentlyTimeSpendOfThisType",time);SendEvent("OnBuildingStayTime",dictonaryParam);}
	void OnVehicleEnter(VehicleType type){dictonaryParam.Clear();dictonaryParam.Add("VehicleType",type.ToString());SendEvent("OnVehicleEnter", dictonaryParam);}
	void OnVehicleDestroyed(VehicleType type){dictonaryParam.Clear();dictonaryParam.Add("VehicleType",type.ToString());SendEvent("OnVehicleDestroyed", dictonaryParam);}
	/// <summary>
	/// Sent under the name "OnVehicleRecharged", which differs from the handler and source event
	/// names.
	/// </summary>
	void OnVehicleRechargeCompleted(VehicleType type){dictonaryParam.Clear();dictonaryParam.Add("VehicleType",type.ToString());SendEvent("OnVehicleRecharged", dictonaryParam);}
	void OnVehicleFellOff(VehicleType type){dictonaryParam.Clear();dictonaryParam.Add("VehicleType",type.ToString());SendEvent("OnVehicleFellOff", dictonaryParam);}
	/// <summary>
	/// Sent as "OnVehicleTraveled", with the distance under the key "Count".
	/// </summary>
	void OnVehicleDistanceTraveled(VehicleType type,float distance){dictonaryParam.Clear();dictonaryParam.Add("VehicleType",type.ToString());dictonaryParam.Add("Count",distance);SendEvent("OnVehicleTraveled",dictonaryParam);}
	void OnTableEnter(TableType type){dictonaryParam.Clear();dictonaryParam.Add("TableType",type.ToString());SendEvent("OnTableEnter",dictonaryParam);}
	/// <summary>
	/// Uses the event name "OnPartRepaired", the same one OnPartRepaired sends. The two are told
	/// apart only by the "BoardType" or "BoardPartType" key.
	/// </summary>
	void OnBoardRepaired(string type){dictonaryParam.Clear();dictonaryParam.Add("BoardType",type);SendEvent("OnPartRepaired",dictonaryParam);}
    void OnTabletRepaired(string type) { dictonaryParam.Clear(); dictonaryParam.Add("BoardType", type); SendEvent("OnTabletRepaired", dictonaryParam); }
    void OnBoardStartRepaired(string type){dictonaryParam.Clear();dictonaryParam.Add("BoardType",type);SendEvent("OnBoardStartRepair", dictonaryParam);}
	void OnPartRepaired(string name){dictonaryParam.Clear();dictonaryParam.Add("BoardPartType",name);SendEvent("OnPartRepaired",dictonaryParam);}
	void OnProductCreated(string name){dictonaryParam.Clear();dictonaryParam.Add("ProductCreatedType",name);SendEvent("OnProductCreated",dictonaryParam);}
	/// <summary>
	/// ChangeValue is an unsigned amount. The current total is looked up in GlobalStatistics by the
	/// resource type's name at the time the event is sent.
	/// </summary>
	void OnResourceChange(RockResources type,ulong value){dictonaryParam.Clear();dictonaryParam.Add("ResourceType",type.ToString());dictonaryParam.Add("ChangeValue",value);
		dictonaryParam.Add("CurrentResourceAmmount",MonoSingleton<GlobalStatistics>.Instance.resourcesStatistics.currentResourcesCount.GetRecordValue(type.ToString()));
		SendEvent("OnResourceChange",dictonaryParam);}
	void OnBuildingSubstanceSupply(BuildingPiece piece,SubstanceType subsType){dictonaryParam.Clear();dictonaryParam.Add("NameValue",piece.Name);dictonaryParam.Add("SubsType",subsType.ToString());SendEvent("OnBuildingSubstanceSupply",dictonaryParam);}
	/// <summary>
	/// The construction-start event maps to OnBuildingPlaced, and construction-finished maps to
	/// OnBuildingFinished. Calling this twice subscribes each handler twice, so every event would
	/// be sent twice.
	/// </summary>
	public void AssingEvents(){
		events.OnGameOpened += OnGameOpened; events.OnGameExit += OnGameClosed;
		events.OnMissionCompleted += OnMissionCompleted;
		events.OnBuildingStay += OnBuldingStayTime;events.OnBuildingEnter += OnBuildingEnter;events.OnBuildingDestroyed += OnBuildingDestroyed;events.OnBuildingStartConstructing += OnBuildingPlaced;
		events.OnBuildingFinishedConstructing += OnBuildingFinished;
		events.OnVehicleEnter += OnVehicleEnter;events.OnVehicleFellOff += OnVehicleFellOff;events.OnVehicleDestroyed += OnVehicleDestroyed;events.OnVehicleDistanceTraveled += OnVehicleDistanceTraveled;events.OnVehicleRechargeCompleted+=OnVehicleRechargeCompleted;
		events.OnTableEnter += OnTableEnter;
		events.OnPartRepaired += OnPartRepaired;events.OnBoardRepaired += OnBoardRepaired; events.OnTabletRepaired += OnTabletRepaired;events.OnProductCreated += OnProductCreated;events.OnBoardStartRepair += OnBoardStartRepaired;
		events.OnBuildingSubstanceSupply += OnBuildingSubstanceSupply;
	}
	/// <summary>
	/// Each subscription in AssingEvents must have a matching removal here; a handler added there
	/// but left out here keeps the delegate attached after quit.
	/// </summary>
	public void UnassignEvents(){
		events.OnGameOpened -= OnGameOpened;
		events.OnGameExit -= OnGameClosed;
		events.OnMissionCompleted -= OnMissionCompleted;
		events.OnBuildingStay -= OnBuldingStayTime;events.OnBuildingEnter -= OnBuildingEnter;events.OnBuildingDestroyed -= OnBuildingDestroyed;
		events.OnBuildingStartConstructing -= OnBuildingPlaced;
		events.OnBuildingFinishedConstructing -= OnBuildingFinished;
		events.OnVehicleEnter -= OnVehicleEnter;
		events.OnVehicleFellOff -= OnVehicleFellOff;
		events.OnVehicleDestroyed -= OnVehicleDestroyed;
		events.OnVehicleDistanceTraveled -= OnVehicleDistanceTraveled;
		events.OnVehicleRechargeCompleted -= OnVehicleRechargeCompleted;events.OnTableEnter -= OnTableEnter;
		events.OnPartRepaired -= OnPartRepaired;events.OnBoardRepaired -= OnBoardRepaired;events.OnTabletRepaired -= OnTabletRepaired;events.OnProductCreated -= OnProductCreated;events.OnBoardStartRepair -= OnBoardStartRepaired;
		events.OnBuildingSubstanceSupply -= OnBuildingSubstanceSupply;
	}
	/// <summary>
	/// The exit event is raised before unsubscribing, because OnGameClosed would not run otherwise.
	/// </summary>
	void OnApplicationQuit(){events.CallOnGameExit();UnassignEvents();}
}
