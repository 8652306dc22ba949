/*
 * Runs the greenhouse steps of the campaign. It remembers which greenhouse pieces the player
 * built, restores them after a load, and hooks their events to end the quests for planting, soil
 * production, soil filling and replanting. Built pieces are stored as a ';'-separated string of
 * IDs under one ES2 tag. OnBuildingLoaded looks pieces up by name, while the DoAfter methods read
 * GameControllerSecond's last built object after a 0.3 second Invoke. InitCampaign chooses which
 * step to resume from quest states; each handler ends its quest, detaches itself and prepares the
 * next step's targets and handlers.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.QuestSystem;
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

public class GreenhouseInCampaign : MonoBehaviour
{
    /// <summary>
    /// Marker set whose positions are moved to the greenhouse, its fields and its plugs as the
    /// steps advance.
    /// </summary>
    public GreenhouseTargets greenhouseTargets;

    public Transform greenhouseTarget;
    public Transform fertelizerPanelTarget;

    public Transform panelControllerTarget;

    private BuildingPiece greenhousePiece;
    private Fertelizer fertelizer;
    private GreenHouse greenHouse;
    /// <summary>
    /// Containers are added before their null check, so entries may be null; OnDestroy skips those
    /// when unsubscribing.
    /// </summary>
    private List<BasePlantsContainer> plantsContainer = new List<BasePlantsContainer>();

    private PowerHubManager powerManager;
    private WaterHubManager waterManager;
    private WaterHubManager oxygenManager;

    /// <summary>
    /// Remembered piece IDs, each followed by ';', so splitting yields a trailing empty entry.
    /// </summary>
    string buildingsID = "";

    private void Start()
    {
        MonoSingleton<QuestController>.Instance.OnCampaignInit += InitCampaign;
        DataManager.OnLoadDataAfter2xBuildings += OnBuildingLoaded;
        // Restores the remembered IDs from the save; without the tag no building counts as built.
        if (ES2.Exists("GameData?tag=GreenhouseBuildings"))
        {
            buildingsID = ES2.Load<string>("GameData?tag=GreenhouseBuildings");
        }
    }

    private void InitCampaign()
    {
        // Without a greenhouse, no step is resumed.
        if (greenHouse is null) return;

        // Once the water and electricity mission is ended, only the field targets are prepared.
        // Otherwise the first open quest among ProduceSoil (only when a fertilizer exists),
        // FillFieldsWithSoil and ReplantPlantsToTheField decides which handler is attached.
        if (MonoSingleton<QuestController>.Instance.CheckIsEnd("SupplyWaterAndElectricityToGreenhouse"))
        {
            PrepareTargetsForMissionBuildFields();
        }
        else
        {
            if (fertelizer && !MonoSingleton<QuestController>.Instance.CheckIsEnd("ProduceSoil"))
            {
                fertelizer.OnSoilCreate += SoilCreated;
            }
            else
            {
                if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("FillFieldsWithSoil"))
                {
                    SettupPanelController();
                }
                else
                {
                    if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("ReplantPlantsToTheField"))
                    {
                        PrepareForMissionReplants();
                    }
                }
            }
        }
    }

    private void RememberBuilding(BuildingPiece pieceToRemember)
    {
        Debug.LogError("NEED REWORK TO WORK WITH ID SYSTEM");
        // Appends the ID and rewrites the whole string under the same tag; repeated IDs are not
        // filtered.
        buildingsID += pieceToRemember.ID.ToString() + ";";
        ES2.Save(buildingsID, "GameData?tag=GreenhouseBuildings");
    }

    private Transform GetBuilding(string pieceName)
    {
        // Matching is by substring per entry, so the first entry containing the name wins; the
        // trailing empty entry never matches a non-empty name.
        string[] idsOfbuildings = buildingsID.Split(';');
        for (int i = 0; i < idsOfbuildings.Length; i++)
        {
            if (idsOfbuildings[i].Contains(pieceName))
            {
                return GetBuildingFromDictionary(idsOfbuildings[i]);
            }
        }
        return null;
    }

    private Transform GetBuildingFromDictionary(string id)
    {
        Debug.LogError("NEED REWORK TO WORK WITH ID SYSTEM");
        return null;
    }

    private bool WasBuildied(string buildingName)
    {
        // A substring test over the whole saved string, so the name counts if it appears inside
        // any remembered ID.
        return buildingsID.Contains(buildingName);
    }

    private void OnBuildingLoaded()
    {
        // Any failing lookup stops the remaining steps, and the exception is only logged.
        try
        {
            if (WasBuildied("GreenHouse"))
            {
                Transform building = GetBuilding("GreenHouse");
                greenHouse = building.GetComponent<GreenHouse>();
                greenhousePiece = building.GetComponent<BuildingPiece>();
                powerManager = building.GetComponent<PieceParameters>().powerDevice.inHub;
                waterManager = building.GetComponent<PieceParameters>().waterDevice.inHub;
                oxygenManager = building.GetComponent<PieceParameters>().oxygenDevice.inHub;
                greenhouseTargets.SetTargetPosition(this);
            }
            if (WasBuildied("GH_SamplingMachine"))
            {
                BasePlantsContainer pc = GetBuilding("GH_SamplingMachine").GetComponentInChildren<BasePlantsContainer>();
                plantsContainer.Add(pc);
                if (pc)
                {
                    pc.OnPlantWasSeeded += DoAfterSeed;
                }
            }
            if (WasBuildied("GH_Pot"))
            {
                BasePlantsContainer pc = GetBuilding("GH_Pot").GetComponentInChildren<BasePlantsContainer>();
                plantsContainer.Add(pc);
                if (pc)
                {
                    pc.OnPlantWasSeeded += DoAfterSeed;
                }
            }
            if (WasBuildied("GH_Fertelizer"))
            {
                Transform building2 = GetBuilding("GH_Fertelizer");
                fertelizer = building2.GetComponentInChildren<Fertelizer>();
                fertelizerPanelTarget.transform.position = fertelizer.transform.position;
            }
        }

        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    public void DoAfterBuildGreenhouse()
    {
        // Invoke calls by method name, so renaming GetGreenhouse would stop it being called. The
        // named method reads lastBuildedObject 0.3 s later.
        Invoke("GetGreenhouse", 0.3f);
    }

    public void PrepareTargetsForMissionBuildFields()
    {
        // Field sockets are told apart by "L_1", "L_2" and "L_3" in their names. A missing one
        // leaves that field null, and with several matches the last socket wins.
        Socket[] sockets = greenhousePiece.GetComponentsInChildren<Socket>();
        Transform field1 = null, field2 = null, field3 = null;
        for (int i = 0; i < sockets.Length; i++)
        {
            if (sockets[i].name.Contains("L_1")) field1 = sockets[i].transform;
            if (sockets[i].name.Contains("L_2")) field2 = sockets[i].transform;
            if (sockets[i].name.Contains("L_3")) field3 = sockets[i].transform;
        }

        greenhouseTargets.SetGreenhouseStep();
        greenhouseTargets.SetBuildFields(field1, field2, field3);
    }

    public void DoAfterBuild()
    {
        Invoke("TryGetPlantsContainer", 0.3f);
    }

    public void CheckWasSeed()
    {
        // A saved true flag ends the planting quest after the same 0.3 s delay, without waiting
        // for a new seeding event.
        if (ES2.Exists("GameData?tag=CampaignSeedingInGreenhouse") && ES2.Load<bool>("GameData?tag=CampaignSeedingInGreenhouse"))
        {
            Invoke("EndQuestPlantsInsideGreenhouse", 0.3f);
        }
    }

    public void DoAfterBuildFertelizer()
    {
        Invoke("GetFertelizer", 0.3f);
    }

    private void GetGreenhouse()
    {
        // Nothing is set up when no piece was last built.
        greenhousePiece = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;
        if (greenhousePiece)
        {
            greenHouse = greenhousePiece.GetComponent<GreenHouse>();
            greenhouseTarget.transform.position = greenhousePiece.transform.position;
            powerManager = greenhousePiece.GetComponent<PieceParameters>().powerDevice.inHub;
            waterManager = greenhousePiece.GetComponent<PieceParameters>().waterDevice.inHub;
            oxygenManager = greenhousePiece.GetComponent<PieceParameters>().oxygenDevice.inHub;
            greenhouseTargets.SetTargetPosition(this);
            // The greenhouse must have at least three fields, or indexing throws before the piece
            // is remembered.
            greenhouseTargets.SetTargetsForFields(greenHouse.fields[0], greenHouse.fields[1], greenHouse.fields[2]);

            RememberBuilding(greenhousePiece);
        }
    }

    private void TryGetPlantsContainer()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject)
        {
            BasePlantsContainer pc = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject.GetComponentInChildren<BasePlantsContainer>();
            plantsContainer.Add(pc);
            if (pc)
            {
                pc.OnPlantWasSeeded += DoAfterSeed;
            }
            RememberBuilding(MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject);
        }
    }

    private void DoAfterSeed(string plantName)
    {
        // Only a seeding reported exactly as "Tomato Seedling" counts, and only while the
        // controller still allows ending the quest.
        if (plantName == "Tomato Seedling" && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("PlantPotatoesInsideGreenhouse"))
        {
            EndQuestPlantsInsideGreenhouse();
        }
    }

    private void EndQuestPlantsInsideGreenhouse()
    {
        // The flag is saved before the quest ends so CheckWasSeed can end it again later.
        ES2.Save(true, "GameData?tag=CampaignSeedingInGreenhouse");
        MonoSingleton<QuestController>.Instance.QuestEnd("PlantPotatoesInsideGreenhouse");
    }

    public Transform GetPowerPlug()
    {
        // Uses the hub's first plug; the hub is set by OnBuildingLoaded or GetGreenhouse and is
        // null before either runs.
        return powerManager.plugs[0].transform;
    }

    public Transform GetWaterPlug()
    {
        return waterManager.plugs[0].transform;
    }

    public Transform GeOxygenPlug()
    {
        return oxygenManager.plugs[0].transform;
    }

    private void GetFertelizer()
    {
        BuildingPiece piece = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;

        if (piece)
        {
            fertelizer = piece.GetComponentInChildren<Fertelizer>();
            // The panel target follows the fertilizer's own transform, not the building's root.
            fertelizerPanelTarget.transform.position = fertelizer.transform.position;
            fertelizer.OnSoilCreate += SoilCreated;
            RememberBuilding(piece);
        }
    }

    private void SoilCreated(int soilValue)
    {
        // Any positive soil amount ends ProduceSoil. The handler then detaches, so later soil is
        // ignored, and the soil-filling step begins.
        if (soilValue > 0 && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("ProduceSoil"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("ProduceSoil");
            fertelizer.OnSoilCreate -= SoilCreated;
            SettupPanelController();
        }
    }

    private void SettupPanelController()
    {
        // Reads GreenHouse again from greenhousePiece, which must therefore already be set.
        greenHouse = greenhousePiece.GetComponent<GreenHouse>();
        panelControllerTarget.position = greenHouse.panelController.FieldsPanel.transform.position;
        greenHouse.panelController.FieldsPanel.OnSoilFieldUpdate += SoilFieldUpdate;
    }

    private void SoilFieldUpdate(int Fieldvalue)
    {
        // The first positive field update ends FillFieldsWithSoil, detaches this handler and moves
        // on to the replanting step.
        if (Fieldvalue > 0 && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("FillFieldsWithSoil"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("FillFieldsWithSoil");
            greenHouse.panelController.FieldsPanel.OnSoilFieldUpdate -= SoilFieldUpdate;
            PrepareForMissionReplants();
        }
    }

    private void PrepareForMissionReplants()
    {
        // Empty field slots are skipped here, yet SetTargetsForFields below still receives slots 0
        // to 2 as they are.
        for (int i = 0; i < greenHouse.fields.Length; i++)
        {
            if (greenHouse.fields[i])
            {
                greenHouse.fields[i].OnSeededInField += CheckMisionReplant;
            }
        }
        greenhouseTargets.SetGreenhouseStep();
        greenhouseTargets.SetTargetsForFields(greenHouse.fields[0], greenHouse.fields[1], greenHouse.fields[2]);
    }

    private void CheckMisionReplant(Plant value)
    {
        // The first seeding in any field ends the quest, then the handler detaches from every
        // non-null field.
        if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("ReplantPlantsToTheField"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("ReplantPlantsToTheField");
            for (int i = 0; i < greenHouse.fields.Length; i++)
            {
                if (greenHouse.fields[i])
                {
                    greenHouse.fields[i].OnSeededInField -= CheckMisionReplant;
                }
            }
        }
    }

    /// <summary>
    /// Detaches from the quest controller, the data manager, each plant container, the fertilizer
    /// and the fields.
    /// </summary>
    private void OnDestroy()
    {
        if (MonoSingleton<QuestController>.Instance)
        {
            MonoSingleton<QuestController>.Instance.OnCampaignInit -= InitCampaign;
        }

        DataManager.OnLoadDataAfter2xBuildings -= OnBuildingLoaded;

        for (int i = 0; i < plantsContainer.Count; i++)
        {
            if (plantsContainer[i])
            {
                plantsContainer[i].OnPlantWasSeeded -= DoAfterSeed;
            }
        }

        if (fertelizer)
        {
            fertelizer.OnSoilCreate -= SoilCreated;
        }

        if (greenHouse)
        {
            for (int i = 0; i < greenHouse.fields.Length; i++)
            {
                if (greenHouse.fields[i])
                {
                    greenHouse.fields[i].OnSeededInField -= CheckMisionReplant;
                }
            }
        }
    }
}
