// Stand-in for the cakeslice Outline Effect asset: the camera component that keeps the Outline components (src/cakeslice/Outline.cs) it draws (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

namespace cakeslice
{
    /// <summary>Sits on a camera; Outline components register with it while enabled (kept as MonoBehaviour, since Outline lives in src/).</summary>
    public class OutlineEffect : MonoBehaviour
    {
        public float lineIntensity = 0.5f;
        public float fillAmount = 0.2f;
        readonly List<MonoBehaviour> outlines = new List<MonoBehaviour>();

        public IReadOnlyList<MonoBehaviour> Outlines => outlines;

        public void AddOutline(MonoBehaviour outline)
        {
            if (!outlines.Contains(outline)) outlines.Add(outline);
        }

        public void RemoveOutline(MonoBehaviour outline) => outlines.Remove(outline);
    }
}
