using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using Statistics;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The wrist device's tech tree screen, as the gameplay scene holds it: the TreeController with its technology data
/// (an asset: technology i is entry i), one node per technology in its category's list, the tree's UI manager with a
/// page per category, and the statistics object the tasks read. <see cref="Start"/> starts them as the wrist device
/// does when the scene starts (GlobalStatistics.Init, then TreeController.Init).
/// </summary>
public class TechTreeScreen
{
    public TreeController Controller;
    public TechTreeUIManager UIManager;
    /// <summary>The tree's panel (tabs, pages, tooltip), which a research table borrows for its technology page.</summary>
    public TechTreePanel Panel;
    public GlobalStatistics Statistics;
    public readonly global::TechTree.TechnologyData Data = ScriptableObject.CreateInstance<global::TechTree.TechnologyData>();
    readonly Dictionary<TechTreeEnums.Category, List<TechTreeTechnology>> m_Lists = new Dictionary<TechTreeEnums.Category, List<TechTreeTechnology>>();
    readonly List<TechTreeTechnology> m_All = new List<TechTreeTechnology>();
    readonly GameObject m_Root;
    readonly global::TechTree.TreeCategory m_Category;

    public TechTreeScreen(GameScene scene)
    {
        Statistics = scene.Statistics;
        m_Root = new GameObject("TechTree");
        Controller = m_Root.AddComponent<TreeController>();
        Controller.technologyData = Data;
        // The wrist device holds the tree.
        scene.Pipboy.techTree = Controller;
        m_Category = Child(m_Root, "Category").AddComponent<global::TechTree.TreeCategory>();

        UIManager = Child(m_Root, "UIManager").AddComponent<TechTreeUIManager>();
        UIManager.treeController = Controller;
        foreach (var field in new[] { "techTreeWaterMarkBG", "techTreeTopBar", "techTreeBottomBar", "toolTipBackGround", "progressBar",
                                      "developmentPointsPanel", "horizontalScrollBar", "techTreeTopBarLine" })
            GameScene.Set(UIManager, field, Child(UIManager.gameObject, field).AddComponent<Image>());
        GameScene.Set(UIManager, "scrollbar", Child(UIManager.gameObject, "Scrollbar").AddComponent<Scrollbar>());
        GameScene.Set(UIManager, "techTreeContentRect", Child(UIManager.gameObject, "Content").AddComponent<RectTransform>());
        GameScene.Set(UIManager, "unlockInfoTranslate", Child(UIManager.gameObject, "UnlockInfo").AddComponent<Translate>());
        var progress = Child(UIManager.gameObject, "ProgressBar").AddComponent<ProgressBarTechTree>();
        GameScene.Set(progress, "progressBarImg", Child(progress.gameObject, "Fill").AddComponent<Image>());
        GameScene.Set(progress, "devPoints", Child(progress.gameObject, "Points").AddComponent<TextMeshProUGUI>());
        GameScene.Set(UIManager, "progressBarTechTree", progress);
        var pages = new List<TechTreeUIData>();
        foreach (var category in new[] { TechTreeEnums.Category.Botany, TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity,
                                         TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics })
        {
            var page = Child(m_Root, category + "Page").AddComponent<TechTreeUIData>();
            GameScene.Set(page, "techTreeType", category);
            pages.Add(page);
            m_Lists[category] = new List<TechTreeTechnology>();
        }
        GameScene.Set(UIManager, "technologyTreesDataList", pages);
        GameScene.Set(Controller, "treeUIManager", UIManager);
        GameScene.Set(Controller, "currentTech", TechTreeEnums.Category.Botany);
        GameScene.Set(Controller, "allTechnologies", m_All);
        GameScene.Set(Controller, "botanyTechnologies", m_Lists[TechTreeEnums.Category.Botany]);
        GameScene.Set(Controller, "chemistryTechnologies", m_Lists[TechTreeEnums.Category.Chemistry]);
        GameScene.Set(Controller, "electricityTechnologies", m_Lists[TechTreeEnums.Category.Electricity]);
        GameScene.Set(Controller, "materialsTechnologies", m_Lists[TechTreeEnums.Category.Materials]);
        GameScene.Set(Controller, "mechanicsTechnologies", m_Lists[TechTreeEnums.Category.Mechanics]);

        var panelObject = Child(m_Root, "TechTreePanel");
        panelObject.SetActive(false);
        Panel = panelObject.AddComponent<TechTreePanel>();
        Panel.techTreeController = Controller;
        Panel.scrollRect = Child(panelObject, "Scroll").AddComponent<ScrollRect>();
        var tips = Child(panelObject, "ToolTips");
        Child(tips, "Canvas").AddComponent<Canvas>();
        var toolTip = tips.AddComponent<ToolTipSystem>();
        toolTip.ToolTip = Child(tips, "ToolTip").AddComponent<RectTransform>();
        toolTip.ObjectRectTransform = Child(tips, "Window").AddComponent<RectTransform>();
        GameScene.Set(Panel, "toolTipSystem", toolTip);
        GameScene.Set(Panel, "changePanel", panelObject.AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>());
        GameScene.Set(Panel, "uiManager", UIManager);
        GameScene.Set(Panel, "objectToRemoteMove", Child(panelObject, "Tree").AddComponent<RectTransform>());
        GameScene.Set(Panel, "buttonKeepSelectedStatus", panelObject.AddComponent<ButtonKeepSelectedStatus>());
        var tabs = new List<TechTreePanel.Category>();
        foreach (var page in pages)
        {
            var tab = new TechTreePanel.Category();
            var button = Child(panelObject, page.name + "Tab");
            Child(button, "Label");
            GameScene.Set(tab, "categoryType", System.Enum.Parse<TechTreePanel.CategoryType>(page.name.Replace("Page", "").ToUpper()));
            GameScene.Set(tab, "categoryButton", button.AddComponent<Button>());
            GameScene.Set(tab, "categoryImage", button.AddComponent<Image>());
            GameScene.Set(tab, "panel", page.gameObject);
            tabs.Add(tab);
        }
        GameScene.Set(Panel, "categories", tabs);
        GameScene.Set(Controller, "treePanel", Panel);
    }

    /// <summary>
    /// A technology node and its entry in the technology data: the points it costs, its tasks (campaign and free play
    /// take the same list), whether it is researched at a table, and the technologies it needs.
    /// </summary>
    public TechTreeTechnology Add(string name, TechTreeEnums.Category category, int devPoints, List<TreeBaseReceipe> tasks = null,
                                  bool table = false, params TechTreeTechnology[] requires)
    {
        tasks ??= new List<TreeBaseReceipe>();
        var cost = ScriptableObject.CreateInstance<DevPointsCost>();
        cost.Init(devPoints);
        Data.technologyList.Add(new global::TechTree.SimpleTechnology
        {
            ID = Data.technologyList.Count, technologyName = name, category = category, unlockInTable = table,
            technologyCosts = new List<TechnologyCost> { cost }, receipeList = tasks, receipeListFreeplay = tasks,
        });

        var node = Child(m_Root, name);
        node.AddComponent<Image>();
        node.AddComponent<Button>();
        node.AddComponent<EventTrigger>();
        Child(node, "Hold").AddComponent<Image>();
        Child(node, "Name").AddComponent<TextMeshProUGUI>();
        var tech = node.AddComponent<TechTreeTechnology>();
        GameScene.Set(tech, "technologyId", Data.technologyList.Count - 1);
        GameScene.Set(tech, "technologyName", name);
        GameScene.Set(tech, "allReceipes", new List<TreeBaseReceipe>(tasks));
        GameScene.Set(tech, "allReceipesFreePlay", new List<TreeBaseReceipe>(tasks));
        tech.itemImage = Child(node, "Icon").AddComponent<Image>();
        tech.categoryImage = Child(node, "CategoryIcon").AddComponent<Image>();
        GameScene.Set(tech, "treeCategory", m_Category);
        GameScene.Set(tech, "panelTechTree", Panel);
        // One requirement box per task, then one per needed technology.
        var boxes = new List<TechTreeRequirementElement>();
        for (int i = 0; i < tasks.Count + requires.Length; i++)
        {
            var box = Child(node, "Requirement" + i);
            box.AddComponent<Image>();
            boxes.Add(Child(box, "Element").AddComponent<TechTreeRequirementElement>());
        }
        GameScene.Set(tech, "reqList", boxes);
        var required = new List<TechTreeTechnology.TechTreeTechnologyRequirement>();
        foreach (var r in requires)
            required.Add(new TechTreeTechnology.TechTreeTechnologyRequirement { TechnologiesRequiredToUnlock = r });
        GameScene.Set(tech, "technologiesRequired", required);
        m_All.Add(tech);
        m_Lists[category].Add(tech);
        return tech;
    }

    /// <summary>
    /// Each category's first technology (the campaign starts with it) and a next one that needs it, so no category is
    /// finished at the start.
    /// </summary>
    public void AddStarters(params TechTreeEnums.Category[] categories)
    {
        foreach (var category in categories)
            Add(category + "Next", category, 1, null, false, Add(category + "Basics", category, 0));
    }

    /// <summary>What the wrist device does for its tree when the scene starts (the statistics are started by then).</summary>
    public void Start()
    {
        GameScene.Deserialized(m_Root);
        Panel.gameObject.SetActive(true);
        Controller.Init();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
