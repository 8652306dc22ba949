/*
 * A tech tree feature entry that holds its image, button, name and tooltip trigger and takes part
 * in the panel's cancel handling. Cancel always reports itself as handled and asks for removal;
 * scrolling is never handled.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.UI;

public class TechTreeFeatureElement : MonoBehaviour, IUICancelElement
{
    [SerializeField] private Image featureImage;
    [SerializeField] private Button featureButton;
    [SerializeField] private string featureName;
    [SerializeField] private ToolTipTriggerTechTreeFeature featureTooltip;

    public Button FeatureButton
    {
        get => featureButton;
        set => featureButton = value;
    }

    public Image FeatureImage
    {
        get => featureImage;
        set => featureImage = value;
    }

    public string FeatureName
    {
        get => featureName;
        set => featureName = value;
    }

    public ToolTipTriggerTechTreeFeature ToolTipTriggerTechTreeFeature
    {
        get => featureTooltip;
        set => featureTooltip = value;
    }
    
    //from IUIElement
    public GameObject GetFirstSelected()
    {
        // No child is offered for first selection.
        return null;
    }
    
    public bool OnCancel(out bool removeElement)
    {
        // Cancel is always consumed and the element removed from the cancel chain. The work is
        // done in OnCancelForce, which only writes a log message.
        removeElement = true;
        OnCancelForce();
        return true;
    }

    public void OnCancelForce()
    {
        Debug.Log("Jest cancel na feature element");
    }

    public bool OnScrollHorizontal(float value)
    {
        // Returning false lets the scroll pass on to other handlers.
        return false;
    }

    /// <summary>
    /// Need to return true if scroll is handled
    /// </summary>
    /// <param name="value"></param>
    /// <returns>Need to return true if scroll is handled</returns>
    public bool OnScrollVertical(float value)
    {
        return false;
    }
}
