/*
 * Tooltip for a tech tree feature that shows the feature's name. When a knowledge section is
 * assigned, the panel's shared read-more link is shown and opens that section in the knowledge
 * base.
 */
using KnowlageBase;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Todo;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class ToolTipTriggerTechTreeFeature : ToolTipTrigger, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField] private TechTreeFeatureElement featureElement;
    [SerializeField] private KnowledgeSection sectionToFind;

    public KnowledgeSection SectionToFind { get => sectionToFind; set => sectionToFind = value; }

    private void Start()
    {
        // An element assigned in the inspector is kept; GetComponent is only the fallback.
        if (featureElement != null)
        {
            return;
        }

        featureElement = GetComponent<TechTreeFeatureElement>();
    }

    public override void PrepareToolTip()
    {
        ToolTipSystem.SetInspectedRectTransform(GetComponent<RectTransform>());

        content = featureElement.FeatureName;

        ToolTipSystem.SetInfo(content);

        ToolTipSystem.RepositionToolTip();
        ToolTipSystem.Open();
        if (sectionToFind)
        {
            ToolTipSystem.ReadMoreLink.SetActive(true);
            // Several triggers share one link, so old listeners are cleared first; otherwise a
            // click would also open sections from earlier hovers.
            ToolTipSystem.ReadMoreLink.GetComponent<Button>().onClick.RemoveAllListeners();
            ToolTipSystem.ReadMoreLink.GetComponent<Button>().onClick.AddListener((() =>
            {
                OpenKnowledgeBaseSection();
            }));
        }

        else
        {
            // Hidden so a link left visible by another feature does not carry over.
            ToolTipSystem.ReadMoreLink.SetActive(false);
            
        }
    }

    public void OpenKnowledgeBaseSection()
    {
        // Does nothing unless a section is assigned and the touchscreen's change panel group is
        // active and enabled. The "KnowLedge" group is enabled before the section is opened.
        if (sectionToFind&& PlayerTouchscreen.Instance.PipboyChangePanelGroup.isActiveAndEnabled)
        {
            PlayerTouchscreen.Instance.PipboyChangePanelGroup.EnableGroup("KnowLedge");
            GameControllerSecond.Instance.PipboyGUI.knowledge.OpenSectionFromTooltip(sectionToFind);
        }
    }

    public void OnClickFeature()
    {
        if (sectionToFind)
        {
            // Moves selection onto the read-more link before opening the section.
            GameControllerSecond.MasterChangePanel.setSelected(ToolTipSystem.ReadMoreLink);
        }
        OpenKnowledgeBaseSection();
    }
    
}
