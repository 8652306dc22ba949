/*
 * Tracks the potato planting campaign step. It listens for potato seedlings planted in registered
 * containers, keeps progress in ES2 and moves the HQ planting target forward. It ends the quest
 * once both temperature and power on the HQ panel reach their required values. Init runs on the
 * campaign init event, seeding events come from containers registered after build or load, and
 * panel changes arrive once PrepareHQPanel subscribes.
 */
using System.Collections.Generic;
using UltimateSurvival;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.QuestSystem;
using UnityEngine;
using UltimateSurvivalMod;

public class PlantsInCampaign : MonoBehaviour
{
    [SerializeField] private HQPlantingTargets tergets;
    private bool panelIsPrepare;
    private HubBuildingPanel hqPanel;
    List<BasePlantsContainer> plantsContainer = new List<BasePlantsContainer>();
    /// <summary>
    /// Index 0 records the temperature goal and index 1 the power goal; saved as a list so progress
    /// survives reloads.
    /// </summary>
    List<bool> panelStatus = new List<bool>{ false, false };
    // Start is called before the first frame update
    void Start()
    {
        MonoSingleton<QuestController>.Instance.OnCampaignInit += Init;
    }

    private void Init()
    {
        // Resumes after load: if the potato was already seeded and the quest has not ended, the
        // target advances.
        if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("22.4 PlantingPotato") && ES2.Exists("GameData?tag=CampaignPotato")) 
        {
            SetPanelTarget();
        }
    }


    public void InitSeedingEvents()
    {
        Invoke(nameof(GetContainer), 0.3f);
    }

    public void GetContainerAfterLoad(Transform building) 
    {
        BasePlantsContainer plantsConsumer = building.GetComponentInChildren<BasePlantsContainer>();
        plantsContainer.Add(plantsConsumer);
        plantsConsumer.OnPlantWasSeeded += this.DoAfterSeed;
    }

    private void GetContainer() 
    {
        if (GameControllerSecond.Instance.lastBuildedObject)
        {
            BasePlantsContainer plantsConsumer = GameControllerSecond.Instance.lastBuildedObject.GetComponentInChildren<BasePlantsContainer>();
            plantsContainer.Add(plantsConsumer);
            if(plantsConsumer)
                plantsConsumer.OnPlantWasSeeded += this.DoAfterSeed;
        }
    }

    public void PrepareHQPanel(HubBuildingPanel panel)
    {
        // Runs once; the saved goal list replaces the defaults only when it exists.
        if (!panelIsPrepare) 
        {
            if (ES2.Exists("GameData?tag=CampaignPotatoPanelStatus") ) 
            {
                panelStatus = ES2.LoadList<bool>("GameData?tag=CampaignPotatoPanelStatus");
            }
            hqPanel = panel;
            panelIsPrepare = true;
            tergets.SetPanelTarget(panel.transform);
            panel.OnValueChange += this.OnPlayerUsePanel;
        }
    }

    private void DoAfterSeed(string plantName) 
    {
        // Only the potato seedling counts; the seeded flag is saved even when the quest cannot end
        // yet, so CheckWasSeed and Init can act on it later.
        if (plantName == "Potato Seedling") 
        {
            ES2.Save(true, "GameData?tag=CampaignPotato");
            if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("22.4 PlantingPotato"))
            {
                SetPanelTarget();
            }
        }
    }

    public void CheckWasSeed() 
    {
        if (ES2.Exists("GameData?tag=CampaignPotato") && ES2.Load<bool>("GameData?tag=CampaignPotato")) 
        {
            Invoke(nameof(SetPanelTarget), 0.3f);
        }
    }

    private void OnPlayerUsePanel(SelectedParam valueType, float currentValue, float requireValue) 
    {
        // A goal is met once the current value reaches the required one and is saved the first
        // time; while both hold, every panel change calls QuestEnd.
        if (valueType == SelectedParam.Temperature && currentValue >= requireValue && !panelStatus[0]) 
        {
            panelStatus[0] = true;
            ES2.Save(panelStatus, "GameData?tag=CampaignPotatoPanelStatus");
        }
        else if (valueType == SelectedParam.Power && currentValue >= requireValue && !panelStatus[1]) 
        {
            panelStatus[1] = true;
            ES2.Save(panelStatus, "GameData?tag=CampaignPotatoPanelStatus");
        }
        if (panelStatus[0] && panelStatus[1]) 
        {
            QuestEnd();
        }
    }

    private void SetPanelTarget()
    {
        tergets.SetNext();
    }

    void QuestEnd() 
    {
        MonoSingleton<QuestController>.Instance.QuestEnd("22.4 PlantingPotato");
    }

    /// <summary>
    /// Unhooks from the quest controller, each registered container and the HQ panel, checking each
    /// first for a destroyed or missing object.
    /// </summary>
    private void OnDestroy()
    {
        if (MonoSingleton<QuestController>.Instance) 
        {
            MonoSingleton<QuestController>.Instance.OnCampaignInit -= Init;
        }
        
        for (int i = 0; i < plantsContainer.Count; i++)
        {
            if(plantsContainer[i])
                plantsContainer[i].OnPlantWasSeeded -= this.DoAfterSeed;
        }
        if (hqPanel) 
        {
            hqPanel.OnValueChange -= this.OnPlayerUsePanel;
        }
    }
}
