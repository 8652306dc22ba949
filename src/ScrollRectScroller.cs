/*
 * Scrolls a ScrollRect so a given RectTransform comes into view, by tweening normalizedPosition.
 * The target is checked against two marker RectTransforms, rectScrollingTarget first and
 * rectScrollingTargetDown second. When the target lies past one of them by more than a size-based
 * threshold, ScrollToTarget receives the marker-to-target distance. Dragging on that axis is off
 * during the tween. EndMove turns it back on; in tablet mode SetOffScrollRect turns it on only
 * when the content is at least as long as the viewport.
 */
using DG.Tweening;
using System.Collections;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectScroller : MonoBehaviour
{
    public ScrollRect ScrollRect
    {
        get
        {
            return this.scrollRect;
        }
        set
        {
            this.scrollRect = value;
        }
    }

    /// <summary>
    /// A scrollRect set in the Inspector replaces the serialized scrollTransform with its own
    /// transform; without one, the serialized value is kept.
    /// </summary>
    private void Awake()
    {
        if (this.scrollRect)
        {
            this.scrollTransform = this.scrollRect.transform as RectTransform;
        }
    }

    public void ScrollToTargetIfIsNotOnScreen(RectTransform target)
    {
        // With waitFrame set, the measure-and-scroll step runs one frame later in WaitFrame, while
        // the tablet axis check below still starts now.
        if (this.waitFrame)
        {
            base.StartCoroutine(this.WaitFrame(target));
        }
        else if (this.isHorizontal)
        {
            this.MainMethodHorizontal(target);
        }
        else
        {
            this.MainMethodVertical(target);
        }
        if (isPanelInTablet)
        {
            SetOffScrollRect();
        }
    }

    /// <summary>
    /// Restarts the delayed axis check, stopping any pending one so only the newest runs. Nothing
    /// starts unless this object and the scroll rect's object are both active themselves.
    /// </summary>
    public void SetOffScrollRect()
    {
        if(corScroll != null)
        {
            StopCoroutine(corScroll);
        }
        if (scrollRect.gameObject.activeSelf && this.gameObject.activeSelf)
        {
            corScroll = StartCoroutine(SetOffScrollRectCoroutine());
        }
    }

    // to prevent scroll bouncing if 'Elastic' movement mode
    private IEnumerator SetOffScrollRectCoroutine()
    {
        // Waits 0.05 s of real time, unaffected by timeScale, and clears the handle. Without a
        // viewport the axis flags are left as they are.
        yield return new WaitForSecondsRealtime(0.05f);
        corScroll = null;
        if (!scrollRect.viewport)
        {
            yield break;
        }
        if (this.isHorizontal)
        {
            // Only content strictly shorter than the viewport turns the axis off. For example,
            // 300-wide content in a 400-wide viewport cannot be dragged, while equal widths keep
            // dragging on.
            if(scrollRect.content.rect.width < scrollRect.viewport.rect.width)
            {
                scrollRect.horizontal = false;
            }
            else
            {
                scrollRect.horizontal = true;
            }
        }
        else
        {
            if (scrollRect.content.rect.height < scrollRect.viewport.rect.height)
            {
                scrollRect.vertical = false;
            }
            else
            {
                scrollRect.vertical = true;
            }
        }
    }

    private void MainMethodVertical(RectTransform target)
    {
        bool scrolled = false;
        Vector3 worldPointInWidget = this.scrollTransform.GetWorldPointInWidget(target.GetWidgetWorldPoint());
        Vector3 targetOffset = this.scrollTransform.GetWorldPointInWidget(this.rectScrollingTarget.GetWidgetWorldPoint()) - worldPointInWidget;
        // The slack scales with the target's own height: a 100-high target with the default
        // tresholdParameter of 20 gives 5 units.
        float threshold = target.sizeDelta.y / this.tresholdParameter;
        // The offset is the marker point minus the target point. It scrolls when the marker's y is
        // below the target's y by more than the threshold; only if that did not happen is the
        // lower marker tried, so at most one ScrollToTarget call is made.
        if (targetOffset.y < -threshold)
        {
            this.scrollRect.vertical = false;
            this.ScrollToTarget(targetOffset);
            scrolled = true;
        }
        if (!scrolled)
        {
            Vector3 targetDownOffset = this.scrollTransform.GetWorldPointInWidget(this.rectScrollingTargetDown.GetWidgetWorldPoint()) - worldPointInWidget;
            float thresholdDown = target.sizeDelta.y / this.tresholdParameter;
            if (targetDownOffset.y > thresholdDown)
            {
                this.scrollRect.vertical = false;
                this.ScrollToTarget(targetDownOffset);
            }
        }
    }

    /// <summary>
    /// Mirror of MainMethodVertical on x with the signs reversed. The first marker triggers when
    /// its x exceeds the target's x by more than width / tresholdParameter, the second when its x
    /// is smaller by more than that.
    /// </summary>
    private void MainMethodHorizontal(RectTransform target)
    {
        bool scrolled = false;
        Vector3 worldPointInWidget = this.scrollTransform.GetWorldPointInWidget(target.GetWidgetWorldPoint());
        Vector3 targetOffset = this.scrollTransform.GetWorldPointInWidget(this.rectScrollingTarget.GetWidgetWorldPoint()) - worldPointInWidget;
        float threshold = target.sizeDelta.x / this.tresholdParameter;
        if (targetOffset.x > threshold)
        {
            this.scrollRect.horizontal = false;
            this.ScrollToTarget(targetOffset);
            scrolled = true;
        }
        if (!scrolled)
        {
            Vector3 targetDownOffset = this.scrollTransform.GetWorldPointInWidget(this.rectScrollingTargetDown.GetWidgetWorldPoint()) - worldPointInWidget;
            float thresholdDown = target.sizeDelta.x / this.tresholdParameter;
            if (targetDownOffset.x < -thresholdDown)
            {
                this.scrollRect.horizontal = false;
                this.ScrollToTarget(targetDownOffset);
            }
        }
    }

    private IEnumerator WaitFrame(RectTransform target)
    {
        yield return null;
        if (this.isHorizontal)
        {
            this.MainMethodHorizontal(target);
        }
        else
        {
            this.MainMethodVertical(target);
        }
        yield break;
    }

    public void ScrollToTarget(Vector3 difference)
    {
        if (this.isHorizontal)
        {
            difference.y = 0f;
        }
        else
        {
            difference.x = 0f;
        }
        difference.z = 0f;
        RectTransform contentRect = this.content.GetComponent<RectTransform>();
        // Only the scrolled axis is kept, divided by content size minus scroll rect size. Example:
        // content 1000 high, scroll rect 400 high and difference.y of -120 give -0.2, so a
        // normalizedPosition y of 0.5 becomes 0.7.
        Vector2 normalizedOffset = new Vector2(difference.x / (contentRect.rect.size.x - this.scrollTransform.rect.size.x), difference.y / (contentRect.rect.size.y - this.scrollTransform.rect.size.y));
        Vector2 endValue = this.scrollRect.normalizedPosition - normalizedOffset;
        if (this.scrollRect.movementType != ScrollRect.MovementType.Unrestricted)
        {
            endValue.x = Mathf.Clamp01(endValue.x);
            endValue.y = Mathf.Clamp01(endValue.y);
        }
        // Tablet panels jump with zero duration and rerun the axis check when done. Others ease
        // over 0.5 s with OutExpo and then EndMove re-enables dragging. SetUpdate(true) lets both
        // run while timeScale is 0.
        if (isPanelInTablet)
        {
            this.scrollRect
            .DONormalizedPos(endValue, 0)
            .SetUpdate(true)
            .OnComplete(SetOffScrollRect);
        }
        else
        {
            this.scrollRect
            .DONormalizedPos(endValue, 0.5f)
            .SetUpdate(true)
            .SetEase(Ease.OutExpo)
            .OnComplete(EndMove);
        }
    }

    private void EndMove()
    {
        if (this.isHorizontal)
        {
            this.scrollRect.horizontal = true;
        }
        else
        {
            this.scrollRect.vertical = true;
        }
    }

    [SerializeField]
    private ScrollRect scrollRect;

    [SerializeField]
    private RectTransform scrollTransform;

    [SerializeField]
    private RectTransform rectScrollingTarget;

    [SerializeField]
    private RectTransform rectScrollingTargetDown;

    [SerializeField]
    private float tresholdParameter = 20f;

    [SerializeField]
    private float minThresholdParameter = 0.05f;

    [SerializeField]
    private Transform content;

    [SerializeField]
    private bool waitFrame;

    [SerializeField]
    private bool isHorizontal;

    [SerializeField]
    private bool isPanelInTablet;

    private Coroutine corScroll;
}
