// Stand-in for Unity's UnityEngine.UI layout (uGUI): layout groups placing their children, ContentSizeFitter, LayoutElement, LayoutRebuilder, CanvasScaler, GraphicRaycaster; plus UnityEngine.RectOffset for the paddings.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        protected DrivenRectTransformTracker m_Tracker;
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        protected Vector2 m_TotalPreferredSize;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;
        public float preferredWidth => m_TotalPreferredSize.x;
        public float preferredHeight => m_TotalPreferredSize.y;

        // Children that take part: active rect transforms without a LayoutElement that ignores layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform t in transform)
            {
                if (!(t is RectTransform rt) || !rt.gameObject.activeInHierarchy) continue;
                var le = rt.GetComponent<LayoutElement>();
                if (le != null && le.enabled && le.ignoreLayout) continue;
                m_RectChildren.Add(rt);
            }
            m_Tracker.Clear();
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected override void OnEnable() { base.OnEnable(); LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
        protected override void OnDisable() { m_Tracker.Clear(); base.OnDisable(); }

        // Places a child's top-left corner at pos (from the parent's top-left, y going down) with the given size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
            rect.anchorMin = rect.anchorMax = Vector2.up;
            Vector2 sd = rect.sizeDelta; sd[axis] = size; rect.sizeDelta = sd;
            Vector2 ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = ap;
        }
        /// <summary>
        /// Takes only an enabled LayoutElement's preferred size, or else the current rect size.
        /// Unity's LayoutUtility instead asks every ILayoutElement on the object, such as Text or
        /// Image, and weighs them by layout priority.
        /// </summary>
        internal static float PreferredSize(RectTransform rt, int axis)
        {
            var le = rt.GetComponent<LayoutElement>();
            if (le != null && le.enabled)
            {
                float p = axis == 0 ? le.preferredWidth : le.preferredHeight;
                if (p >= 0f) return p;
            }
            return rt.rect.size[axis];
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        // Lays the children one after another along the axis at their preferred sizes.
        protected void Arrange(int axis, bool isVertical)
        {
            bool along = (axis == 1) == isVertical;
            float start = axis == 0 ? m_Padding.left : m_Padding.top;
            float pos = start, total = 0f;
            foreach (var child in rectChildren)
            {
                float size = PreferredSize(child, axis);
                if (along) { SetChildAlongAxis(child, axis, pos, size); pos += size + m_Spacing; total = pos - m_Spacing - start; }
                else { SetChildAlongAxis(child, axis, start, size); total = Mathf.Max(total, size); }
            }
            m_TotalPreferredSize[axis] = total + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>
        /// Empty here, because the height is worked out during SetLayoutVertical. Unity's group
        /// computes its minimum, preferred and flexible height in this call.
        /// </summary>
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() => Arrange(0, false);
        public override void SetLayoutVertical() => Arrange(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() => Arrange(0, true);
        public override void SetLayoutVertical() => Arrange(1, true);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }

        int Columns()
        {
            int n = Math.Max(1, rectChildren.Count);
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return (n + m_ConstraintCount - 1) / m_ConstraintCount;
            float width = rectTransform.rect.width - m_Padding.horizontal + m_Spacing.x + 0.001f;
            return Math.Max(1, Mathf.FloorToInt(width / (m_CellSize.x + m_Spacing.x)));
        }
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);

        // Fills rows left to right, top to bottom.
        void Place(int axis)
        {
            int cols = Columns();
            for (int i = 0; i < rectChildren.Count; i++)
            {
                int index = axis == 0 ? i % cols : i / cols;
                float start = axis == 0 ? m_Padding.left : m_Padding.top;
                SetChildAlongAxis(rectChildren[i], axis, start + index * (m_CellSize[axis] + m_Spacing[axis]), m_CellSize[axis]);
            }
            int count = axis == 0 ? Math.Min(cols, rectChildren.Count) : (rectChildren.Count + cols - 1) / cols;
            m_TotalPreferredSize[axis] = (axis == 0 ? m_Padding.horizontal : m_Padding.vertical) + count * m_CellSize[axis] + Math.Max(0, count - 1) * m_Spacing[axis];
        }
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>
        /// Setting these does not mark the layout for rebuild. Unity's LayoutElement rebuilds its
        /// parent's layout whenever one of them changes.
        /// </summary>
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit, m_VerticalFit;

        void Fit(int axis)
        {
            FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            var group = GetComponent<LayoutGroup>();
            // MinSize is handled the same as PreferredSize here, while Unity sizes to the minimum
            // size in that mode. Without a LayoutGroup, this reads only a LayoutElement or the
            // current size.
            float size = group != null ? (axis == 0 ? group.preferredWidth : group.preferredHeight) : LayoutGroup.PreferredSize(rt, axis);
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);
        protected override void OnEnable() { base.OnEnable(); LayoutRebuilder.MarkLayoutForRebuild((RectTransform)transform); }
    }

    // Layout is rebuilt at once (the engine waits for the canvas update): inner groups first, then their parents.
    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            RectTransform root = rect;
            for (var t = rect.parent as RectTransform; t != null && (t.GetComponent<ILayoutGroup>() != null); t = t.parent as RectTransform) root = t;
            Rebuild(root);
        }
        static void Rebuild(RectTransform rect)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            // Unity runs the horizontal pass over the whole tree before the vertical one, and it
            // sets parents before children and self controllers before groups. Here each rect is
            // finished, both axes together, after its children.
            foreach (Transform child in rect) Rebuild(child as RectTransform);
            foreach (var c in rect.GetComponents<Component>())
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                else if (c is ILayoutElement e) { e.CalculateLayoutInputHorizontal(); e.CalculateLayoutInputVertical(); }
            // Groups place their children and find their size, fitters take it, then groups place again in the new size.
            Control<ILayoutGroup>(rect);
            if (Control<ILayoutSelfController>(rect)) Control<ILayoutGroup>(rect);
        }
        static bool Control<T>(RectTransform rect) where T : ILayoutController
        {
            bool any = false;
            foreach (var c in rect.GetComponents<Component>())
                if (c is T lc && (!(c is Behaviour b) || b.isActiveAndEnabled)) { lc.SetLayoutHorizontal(); lc.SetLayoutVertical(); any = true; }
            return any;
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        /// <summary>
        /// These values are only stored. Unity's CanvasScaler sets Canvas.scaleFactor from them,
        /// which never happens here, so scaleFactor stays at whatever is set on the Canvas.
        /// </summary>
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }
}
