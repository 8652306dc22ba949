/*
 * Unity UI layout group that spreads active children holding a Button evenly along an arc of the
 * given radius. Enabling and both layout input passes recompute the positions. The SetLayout
 * passes do nothing because the positions are set directly.
 */
using UnityEngine;
using UnityEngine.UI;
public class RadialLayout : LayoutGroup
{
    public float radius;
    [Range(0, 360)]
    public float MinAngle, MaxAngle, StartAngle;

    protected override void OnEnable() { base.OnEnable(); CalculateRadial(); }
    public override void SetLayoutHorizontal() { }
    public override void SetLayoutVertical() { }
    public override void CalculateLayoutInputVertical() { CalculateRadial(); }
    public override void CalculateLayoutInputHorizontal() { CalculateRadial(); }

    [SerializeField] private bool isClockwise;

    /// <summary>
    /// A child counts as a slot only when it is active in the hierarchy and has a Button on itself
    /// or a descendant; other children are neither counted nor moved.
    /// </summary>
    private static bool IsSlot(Transform t)
    {
        return t.gameObject.activeInHierarchy && t.GetComponentInChildren<Button>() != null;
    }

    void CalculateRadial()
    {
        int childCount = 0;
        for (int i = 0; i < transform.childCount; i++)
            if (IsSlot(transform.GetChild(i))) childCount++;
        m_Tracker.Clear();
        if (childCount == 0) { return; }

        // The arc from MinAngle to MaxAngle is divided by the slot count, so 0 to 360 with 4 slots
        // gives 90-degree steps; the end angle itself is never reached.
        float angleSlice = (MaxAngle - MinAngle) / childCount;
        float angleStep = StartAngle;
        // Counter-clockwise starts 90 degrees later so that StartAngle 0 still lands at the top:
        // angle 90 in the cos/sin form below gives (0, 1), just like angle 0 in the sin/cos form.
        if (isClockwise)
            angleStep = StartAngle;
        else
            angleStep = StartAngle + 90;

        for (int i = 0; i < transform.childCount; i++)
        {
            RectTransform child = IsSlot(transform.GetChild(i)) ? transform.GetChild(i) as RectTransform : null;
            if (child != null)
            {
                // Marks anchors, position and pivot as driven by this layout. Because the tracker
                // was cleared above, children that stop being slots are released.
                m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Pivot);

                Vector3 pos;
                if (isClockwise)
                    pos = new Vector3(Mathf.Sin(angleStep * Mathf.Deg2Rad), Mathf.Cos(angleStep * Mathf.Deg2Rad), 0);
                else
                    pos = new Vector3(Mathf.Cos(-1 * angleStep * Mathf.Deg2Rad), Mathf.Sin(angleStep * Mathf.Deg2Rad), 0);

                // The unit direction scaled by radius is the offset from the centre, since anchors
                // and pivot are moved to the middle next.
                child.localPosition = pos * radius;

                child.anchorMin = child.anchorMax = child.pivot = new Vector2(0.5f, 0.5f);

                angleStep += angleSlice;
            }
        }
    }
}
