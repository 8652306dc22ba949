/*
 * Drives an FAQ list by cloning a section template and a question template under a content
 * transform, one clone per section and per question in the FAQ data, in data order. Every clone
 * goes into one list. Vertical button navigation, the first selection and an
 * expand-all/collapse-all toggle all work from that list. The toggle clicks each question whose
 * open state differs from a target state. Its icon and label follow a shared flag that is
 * recomputed from the nodes before each use.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars.UI
{
	public class FAQPanelManager : MonoBehaviour 
	{
	    #region public var

	    /// <summary>
	    /// Holds section headers and questions interleaved in build order; navigation and the
	    /// toggle both walk it by index.
	    /// </summary>
	    public List<FAQNode> faqNodes = new List<FAQNode>();
	    [Header("Expand All references")]
	    [SerializeField]
	    private bool areAllTabsExpanded = true;

		#endregion

		#region inspector var

		[SerializeField]
		private FAQData faqData;

		[SerializeField]
		private FAQNode exampleFAQNode;

		[SerializeField]
		private FAQNode exampleFAQSection;

		[SerializeField]
		private Transform content;

	    [SerializeField]
	    private ChangePanel.ChangePanel changePanel;

	    [SerializeField]
	    private ScrollRectScroller scrollRectScroller;

	    [SerializeField]
	    private Sprite ExpandAllSprite;

	    [SerializeField]
	    private Sprite CollapseAllSprite;

	    [SerializeField]
	    private Image ExpandAllImage;

	    [SerializeField]
	    private TextMeshProUGUI ExpandAllText;

	    [SerializeField] 
	    private TabGroupCanvasKnowledge tabGroup;
	    
	    #endregion
	    
		#region main methods 		
		/// <summary>
		/// Old clones are destroyed first so a rebuild does not duplicate entries. The templates
		/// are switched on only while cloning, so the clones start active while the templates end
		/// hidden. At least two nodes must exist afterwards, since navigation links neighbours and
		/// node 0 becomes the panel's first selection.
		/// </summary>
		private void BuildFAQ()
		{
			DestroyPreviousNodes();
			exampleFAQNode.gameObject.SetActive(true);
			exampleFAQSection.gameObject.SetActive(true);

			foreach (var faqDataSection in faqData.FaqDataSectionList)
			{
				BuildFAQSection(faqDataSection);
			}

			exampleFAQNode.gameObject.SetActive(false);
			exampleFAQSection.gameObject.SetActive(false);

			RefreshButtonNavigations();
			changePanel.firstSelected = faqNodes[0].QuestionButton.gameObject;
		}

		private void BuildFAQSection(FAQDataSection faqDataSection)
		{
			// Section headers are FAQNode clones too, so they take part in navigation but are
			// skipped by the toggle.
			var node = Instantiate(exampleFAQSection, content);
			node.questionTranslate.translation = faqDataSection.SectionTranslationKey;
			faqNodes.Add(node);

			foreach (var faqDataNode in faqDataSection.FAQDataNodesList)
			{			
				BuildFAQNode(faqDataNode);
			}
		}

		private void BuildFAQNode(FAQDataNode faqDataNode)
		{
			var node = Instantiate(exampleFAQNode, content);
			node.questionTranslate.translation = faqDataNode.QuestionTranslationKey;
			node.answerTranslate.translation = faqDataNode.AnswerTranslationKey;
			faqNodes.Add(node);
		}

	    private void DestroyPreviousNodes()
	    {
		    foreach (var faqNode in faqNodes)
		    {
			    // DestroyImmediate removes the objects at once rather than at frame end, so they
			    // are gone before the new clones are added in the same call.
			    DestroyImmediate(faqNode.gameObject);
		    }
		    faqNodes.Clear();
	    }
	    
	    #endregion
	    
	    #region methods extenction

	    /// <summary>
	    /// Example with all questions closed: the check gives true, every closed question is
	    /// clicked open, the flag flips to false and the label shows collapse-all. With any node
	    /// open: the check gives false, each open question is clicked shut, the flag becomes true
	    /// and the label shows expand-all.
	    /// </summary>
	    public void RefreshExpandAll()
	    {
		    areAllTabsExpanded = AreAllTabsExpandedCheck();
		    foreach (var faqNode in faqNodes)
		    {
			    if (faqNode.IsOpen != areAllTabsExpanded && faqNode.IsSectionName == false)
			    {
				    faqNode.SelectionClick();
			    }
		    }
		    areAllTabsExpanded = !areAllTabsExpanded;
		    RefreshExpandAllIconAndText();
		    SetSelectedFirstFAQNode();
	    }
	    

	    /// <summary>
	    /// True only when no node in the list is open, which includes an empty list.
	    /// </summary>
	    public bool AreAllTabsExpandedCheck()
	    {
		    foreach (var faqNode in faqNodes)
		    {
			    if (faqNode.IsOpen)
			    {
				    return false;
			    }
		    }
		    return true;
	    }

	    public void RefreshExpandAllIconAndText()
	    {
		    if (areAllTabsExpanded)
		    {
			    ExpandAllImage.sprite = ExpandAllSprite;
			    ExpandAllText.text = ExpandAllText.text = Language.Get(KeyTranslation.ExpandAll);
		    }
		    else
		    {
			    ExpandAllImage.sprite = CollapseAllSprite;
			    ExpandAllText.text = Language.Get(KeyTranslation.CollapseAll);
		    }
		    // The localized text is uppercased after either branch.
		    ExpandAllText.text = ExpandAllText.text.ToUpper();
	    }
	    
	    /// <summary>
	    /// Links each button to its neighbours in list order; the first has no up target and the
	    /// last no down target. With exactly two nodes the loop body does not run and the end cases
	    /// link them.
	    /// </summary>
	    public void RefreshButtonNavigations()
	    {
		    faqNodes[0].QuestionButton.SetNavigationDown(faqNodes[1].QuestionButton);
		    faqNodes[0].QuestionButton.SetNavigationUp(null);

		    for (int i = 1; i < faqNodes.Count-1; i++)
		    {
			    faqNodes[i].QuestionButton.SetNavigationDown(faqNodes[i+1].QuestionButton);
			    faqNodes[i].QuestionButton.SetNavigationUp(faqNodes[i-1].QuestionButton);
		    }
		    faqNodes[faqNodes.Count-1].QuestionButton.SetNavigationDown(null);
		    faqNodes[faqNodes.Count-1].QuestionButton.SetNavigationUp(faqNodes[faqNodes.Count-2].QuestionButton);
	    }
	    
	    private void SetSelectedFirstFAQNode()
	    {
		    Touchscreen.Instance.eventSystem.SetSelectedGameObject(GetFirstActiveObject());
	    }

	    /// <summary>
	    /// Returns the question button of the first active child of content, or null when none is
	    /// active; each active child is expected to carry an FAQNode.
	    /// </summary>
	    public virtual GameObject GetFirstActiveObject()
	    {
		    GameObject firstActiveObject = null;
		    for (int i = 0, count = content.childCount; i < count; i ++)
		    {
			    if (content.transform.GetChild(i).gameObject.activeSelf)
			    {
				    firstActiveObject = content.transform.GetChild(i).GetComponent<FAQNode>().QuestionButton.gameObject;
				    return firstActiveObject;
			    }
		    }

		    return firstActiveObject;
	    }
	    
	    /// <summary>
	    /// Updates only the flag and label, clicking no node, for use after a single node changes.
	    /// </summary>
	    public void OnSelectionExpandAllCheck()
	    {
		    areAllTabsExpanded = AreAllTabsExpandedCheck();
		    RefreshExpandAllIconAndText();
	    }
	    
	    #endregion
	}
}
