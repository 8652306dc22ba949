/*
 * Shows one shared tooltip panel that fades in after tweenDelay and fades out after half that
 * delay. While shown, the panel sits under rectTransform; when closed, it returns to its original
 * parent. Triggers call SetInspectedRectTransform, SetInfo, RepositionToolTip and then Open, and
 * RepositionToolTip reads inspectedRectTransform, so that must be set first. RepositionToolTip
 * also adds the panel to the master change panel's selectable queue so a cancel input reaches
 * OnCancel. Open and Close each kill the other's sequence, so only the latest fade runs.
 */
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using KnowlageBase;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;

public class ToolTipSystem : MonoBehaviour, IUICancelElement
{
    [SerializeField]
    protected RectTransform toolTip;
    [SerializeField]
    protected RectTransform rectTransform;
    [SerializeField]
    protected CanvasGroup toolTipCanvas;
    [SerializeField]
    private float tweenSpeed;
    [SerializeField]
    private float tweenDelay;
    [SerializeField]
    protected GameObject readMoreLink;
    [SerializeField]
    private TextMeshProUGUI contentText;
    /// <summary>
    /// Original parent, captured in Awake and restored by BackToParent.
    /// </summary>
    private Transform parent;
    private RectTransform inspectedRectTransform;

    private Sequence showSequence;
    private Sequence hideSequence;
    [SerializeField]  private Vector2 minToolTipSize;
    [SerializeField] private Vector2 maxToolTipSize;

    public GameObject ReadMoreLink { get => readMoreLink; set => readMoreLink = value; }
    public RectTransform ObjectRectTransform { get => rectTransform; set => rectTransform= value; }
    
    public RectTransform ToolTip { get => toolTip; set => toolTip = value; }
    public Vector2 MinToolTipSize { get => minToolTipSize; set => minToolTipSize = value; }
    public Vector2 MaxToolTipSize { get => maxToolTipSize; set => maxToolTipSize = value; }

    private void Awake()
    {
        // Cached before any RepositionToolTip call moves the panel, so closing can always return
        // it here.
        parent = toolTip.transform.parent;
        if (readMoreLink)
        {
            readMoreLink.SetActive(false);
        }
    }

    public void BackToParent()
    {
        
        // Assigning transform.parent keeps the world position, so the panel does not jump while it
        // fades out.
        toolTip.transform.parent = parent;
        if (readMoreLink)
        {
            readMoreLink.SetActive(false);
        }
    }

    public void SetInspectedRectTransform(RectTransform rectTransform)
    {
        inspectedRectTransform = rectTransform;
    }
    
    public void Open()
    {
        if (hideSequence!=null)
        {
            hideSequence.Kill();
        }
        
        showSequence = DOTween.Sequence();
        // SetUpdate(true) runs the fade on unscaled time, so it still plays when Time.timeScale is
        // 0. With tweenDelay 0.4 the panel waits 0.4 s before fading in, while Close waits 0.2 s.
        showSequence.AppendInterval(tweenDelay).Append(toolTipCanvas.DOFade(1, tweenSpeed)).SetUpdate(true);
    }

    public void Close()
    {
        if (showSequence!=null)
        {
            showSequence.Kill();
        }
        
        hideSequence = DOTween.Sequence();
        hideSequence.AppendInterval(tweenDelay/2).Append(toolTipCanvas.DOFade(0, tweenSpeed)).SetUpdate(true);
        // The reparent happens at once, not after the fade ends.
        BackToParent();
    }

    public void CloseBySelectionLose()
    {
        if (GameControllerSecond.MasterChangePanel!=null)
        {
            GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
        }
        Close();
    }

    public void RepositionToolTip()
    {
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);
        
        toolTip.transform.parent = rectTransform;
        // As last sibling, the panel draws above the container's other children.
        toolTip.transform.SetAsLastSibling();
        // Scale and rotation are reset so the panel takes on the container's transform instead of
        // values adjusted during reparenting.
        toolTip.transform.localScale = new Vector3(1,1,1);
        toolTip.transform.localRotation = Quaternion.identity;
        toolTip.transform.position = inspectedRectTransform.transform.position;
        // The point is offset half the panel width right and half its height down: for a 300x120
        // panel, that is +150, -60 from the inspected element. KeepFullyOnScreen's result for that
        // point becomes the final local position.
        toolTip.transform.localPosition = toolTip.KeepFullyOnScreen(rectTransform, toolTip.transform.localPosition + new Vector3(toolTip.sizeDelta.x/2, -toolTip.sizeDelta.y/2,0));
        
    }

    public void SetInfo(string content)
    {
        contentText.text = content;
    }

    /// <summary>
    /// Always tells the queue to drop this element and reports the cancel as handled.
    /// </summary>
    public bool OnCancel(out bool removeElement)
    {
        removeElement = true;
        OnCancelForce();
        return true;
    }

    public void OnCancelForce()
    {
        Close();
    }

    /// <summary>
    /// Scroll input is never consumed here.
    /// </summary>
    public bool OnScrollVertical(float value)
    {
        return false;
    }

    public bool OnScrollHorizontal(float value)
    {
        return false;
    }
    
    public GameObject GetFirstSelected()
    {
        return null;
    }
}
